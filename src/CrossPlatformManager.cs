/*
 * Picks the bindings for the running platform on first access (iOS, Android, or NoneBindings for
 * any other platform) and returns that same instance afterward.
 */
using UnityEngine;

public static class CrossPlatformManager {
	private static CrossPlatformBindings instance;

	public static CrossPlatformBindings Instance {
		get {
			if(instance == null) {
				//detect android or iOS
				if(Application.platform == RuntimePlatform.IPhonePlayer) {
					instance = new IOSBindings();
				}
				else if(Application.platform == RuntimePlatform.Android) {
					instance = new AndroidBindings();
				}
				else {
					instance = new NoneBindings();
				}
			}

			return instance;
		}
	}
}
