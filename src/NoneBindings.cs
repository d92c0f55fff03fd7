/*
 * Fallback bindings for platforms other than iOS and Android. Every identifier getter returns
 * Unity's device unique identifier, and notification and badge calls do nothing. The OS string is
 * split at spaces into a name and a version.
 */
using System;
using UnityEngine;

public class NoneBindings : CrossPlatformBindings {
	public override string GetIDFV() {
		return SystemInfo.deviceUniqueIdentifier;
	}

	public override string GetIDFA() {
		return SystemInfo.deviceUniqueIdentifier;
	}

	public override string GetADID() {
		return SystemInfo.deviceUniqueIdentifier;
	}

	public override string GetASID() {
		return SystemInfo.deviceUniqueIdentifier;
	}

	public override string GetMacAddress() {
		return SystemInfo.deviceUniqueIdentifier;
	}

	public override string GetOSName() {
		string operatingSystem = "";
		// The name is every word but the last, rejoined with single spaces. "Windows 7 Service
		// Pack 1" gives the name "Windows 7 Service Pack" and the version "1", and a one-word
		// string gives an empty name.
		string[] s = SystemInfo.operatingSystem.Split(' ');
		for(int i = 0; i < s.Length - 1; i++) {
			operatingSystem += s[i];
			if(i < s.Length - 2) {//add space but not after last one
				operatingSystem += " ";
			}
		}
		return operatingSystem;
	}

	public override string GetOSVersion() {
		string[] s = SystemInfo.operatingSystem.Split(' ');
		if(s.Length > 0) {
			return s[s.Length - 1];
		}
		return null;
	}

	public override void ScheduleLocalNotification(int hour, string message) {

	}
	
	public override void ClearAllLocalNotifications() {
		
	}

	public override void SetApplicationIconBadgeNumber(int number) {

	}
}
