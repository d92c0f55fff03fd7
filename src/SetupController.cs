using UnityEngine;

public class SetupController : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{
        // On a failed login while the main menu shows, show the LoginFail screen, unless the answer sent the game to Warning
        StormApi.OnLoginFail += () => { if(Application.loadedLevelName == "MainMenu" && !PlayerPrefs.HasKey("mandatoryNoticeJSON")) Application.LoadLevel("LoginFail"); };

        // Perform login
        StormApi.Instance.PerformLogin();

        // Initialize subsystems
        PushNotifier.Initialize();
        AppSoundManager.Initialize();

        // Reset badge number
        CrossPlatformManager.Instance.SetApplicationIconBadgeNumber(0);

        // Advance level
        Application.LoadLevel("MainMenu");
	}
}
