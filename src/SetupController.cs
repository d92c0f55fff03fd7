using UnityEngine;

public class SetupController : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{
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
