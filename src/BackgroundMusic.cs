using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BackgroundMusic : MonoBehaviour {
	private static BackgroundMusic instance;
	
	public static BackgroundMusic Instance
	{
		get {
			// Finds the object by name once and caches it. If no such object exists in the scene,
			// GetComponent is called on null and throws.
			if(instance == null) {
				instance = GameObject.Find("BackgroundMusic").GetComponent<BackgroundMusic>();
			}
			
			return instance;
		}
	}

	void Awake() {
		// Kept across scene loads so the music continues.
		DontDestroyOnLoad(gameObject);
	}

	public void Enable(bool enable) {
		//turn on/off gameObject
		gameObject.SetActive(enable);
		//play immediately if toggled on
		Play();
	}

	public void Play() {
		//don't play if the gameObject is deactivated
		if(!gameObject.activeSelf) {
			return;
		}

		audio.Play();
	}

	public void Stop() {
		//don't stop if the gameObject is deactivated
		if(!gameObject.activeSelf) {
			return;
		}

		audio.Stop();
	}
}
