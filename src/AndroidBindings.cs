/*
 * Implements the platform bindings on Android. Ad-ID calls and notification calls are forwarded to
 * a Java helper object built around the current Unity activity, while IDFV, IDFA and MAC address
 * return null and the badge call does nothing. Notification IDs are counted in PlayerPrefs: each
 * scheduled notification takes the next ID, and clearing cancels every ID below the count, then
 * resets it to 0.
 */
using UnityEngine;

public class AndroidBindings : CrossPlatformBindings {
	private AndroidJavaObject androidHelper;

	public AndroidBindings() {
		AndroidJNIHelper.debug = true;
		//find android unity player
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		// The helper is constructed with the activity read from UnityPlayer's static
		// currentActivity field, and every later Call goes through this one object.
		androidHelper = new AndroidJavaObject("com.brarora.laneracer.UnityAndroidHelper", currentActivity);
	}

	public override string GetIDFV() {
		//not supported
		return null;
	}

	public override string GetIDFA() {
		//not supported
		return null;
	}

	public override string GetADID() {
		return androidHelper.Call<string>("getADID");
	}

	public override string GetASID() {
		return androidHelper.Call<string>("getASID");
	}

	public override string GetMacAddress() {
		//not supported
		return null;
	}

	public override string GetOSName() {
		return "Android";
	}

	public override string GetOSVersion() {
		//OS name ends with OS version
		var versionMatch = System.Text.RegularExpressions.Regex.Match(UnityEngine.SystemInfo.operatingSystem, @"\d+(\.\d+)+");
		if(versionMatch.Success) {
			return versionMatch.Groups[0].Value;
		}
		else {
			return UnityEngine.SystemInfo.operatingSystem;
		}
	}

	public override void ScheduleLocalNotification(int hour, string message) {
		int notificationId = PlayerPrefs.GetInt("androidNotificationCount");
		// The hour is multiplied by 60 before it reaches the helper, so hour 3 is passed as 180.
		androidHelper.Call("scheduleNotification", notificationId, hour * 60, AppConfig.AppName, message);
		PlayerPrefs.SetInt("androidNotificationCount", notificationId + 1);
	}

	public override void ClearAllLocalNotifications() {
		string debugMessage = "ClearAllLocalNotifications:\n";
		// The bound is reread from PlayerPrefs on each pass; a stored count of 3 cancels IDs 0, 1
		// and 2.
		for(int i = 0; i < PlayerPrefs.GetInt("androidNotificationCount"); i++) {
			androidHelper.Call("cancelNotification", i);
			debugMessage += string.Format("Cancel notification id:{0}\n", i);
		}
		PlayerPrefs.SetInt("androidNotificationCount", 0);
	}

	public override void SetApplicationIconBadgeNumber(int number) {

	}
}
