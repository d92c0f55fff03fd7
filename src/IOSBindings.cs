/*
 * Implements the platform bindings on iOS by calling native functions linked into the app through
 * DllImport of "__Internal". The Android advertising and app-set IDs return null. The OS version
 * is the last space-separated word of Unity's operating system string.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class IOSBindings : CrossPlatformBindings {
    /// <summary>
    /// Each extern name must match a native function exported into the iOS build.
    /// </summary>
    [DllImport("__Internal")] static extern string getIDFV();
    [DllImport("__Internal")] static extern string getIDFA();
    [DllImport("__Internal")] static extern string getMacAddress();
    [DllImport("__Internal")] static extern void scheduleLocalNotification(int hour, string message);
    [DllImport("__Internal")] static extern void clearAllLocalNotifications();
    [DllImport("__Internal")] static extern void setApplicationIconBadgeNumber(int number);

	public IOSBindings() {

	}

	public override string GetIDFV() {
		return getIDFV();
	}

	public override string GetIDFA() {
		return getIDFA();
	}

	public override string GetADID() {
		//not supported
		return null;
	}

	public override string GetASID() {
		//not supported
		return null;
	}

	public override string GetMacAddress() {
		return getMacAddress();
	}

	public override string GetOSName() {
		return "iOS";
	}

	public override string GetOSVersion() {
		//last part of the OS name is the version number
		var s = UnityEngine.SystemInfo.operatingSystem.Split(' ');
		if(s.Length > 0) {
			return s[s.Length - 1];
		}
		return null;
	}

	public override void ScheduleLocalNotification(int hour, string message) {
		scheduleLocalNotification(hour, message);
	}
	
	public override void ClearAllLocalNotifications() {
		clearAllLocalNotifications();
	}

	public override void SetApplicationIconBadgeNumber(int number) {
		setApplicationIconBadgeNumber(number);
	}
}
