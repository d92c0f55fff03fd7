/*
 * Lazily creates one persistent AppEventManager object and relays Unity's pause, resume and quit
 * callbacks to subscribers of its events. Once quit has begun, Instance no longer creates an
 * object and can return null.
 */
using UnityEngine;
using static Utils;

public class AppEventManager : MonoBehaviour {
	private static AppEventManager instance;
	public event CallBack OnPause;
	public event CallBack OnUnpause;
	public event CallBack OnQuit;
	private static bool shuttingDown = false;
	
	public static AppEventManager Instance {
		get {
			if(instance == null && !shuttingDown) {
				GameObject g = new GameObject();
				DontDestroyOnLoad(g);
				g.name = "AppEventManager";
				instance = g.AddComponent<AppEventManager>();
			}

			return instance;
		}
	}
	
	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus) {
			if(OnPause != null) OnPause();
		}
		else {
			if(OnUnpause != null) OnUnpause();
		}
	}
	
	void OnApplicationQuit() {
		shuttingDown = true;
		if(OnQuit != null) OnQuit();
	}
}
