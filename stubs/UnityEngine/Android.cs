// Stand-in for the Unity engine (UnityEngine): the Android Java bridge, as a plain device stand-in that answers the
// Java classes the game names (the Unity player's activity and the game's helper) and logs what a phone would schedule.
using System;
using System.Text;

namespace UnityEngine {
	public static class AndroidJNIHelper {
		public static bool debug;
	}

	public class AndroidJavaObject {
		const string Player = "com.unity3d.player.UnityPlayer", Activity = "com.unity3d.player.UnityPlayerActivity",
			Helper = "com.brarora.laneracer.UnityAndroidHelper";
		readonly string className;

		public AndroidJavaObject(string className, params object[] args) {
			if (className != Player && className != Activity && className != Helper)
				throw new Exception("java.lang.ClassNotFoundException: " + className);
			this.className = className;
		}

		/// <summary>
		/// Only UnityPlayer.currentActivity is answered here; every other static field throws,
		/// where Unity would read the named field of the real Java class.
		/// </summary>
		public T GetStatic<T>(string fieldName) {
			if (className == Player && fieldName == "currentActivity") return (T)(object)new AndroidJavaObject(Activity);
			throw new Exception("java.lang.NoSuchFieldError: " + className + "." + fieldName);
		}

		public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }
		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

		object Invoke(string method, object[] args) {
			if (className == Helper)
				switch (method) {
					case "getADID": return new Guid(Hash("adid").AsSpan(0, 16)).ToString();
					case "getASID": return Convert.ToHexString(Hash("asid"), 0, 8).ToLowerInvariant();
					case "scheduleNotification":
						EngineHost.deviceLog.Add(string.Format("scheduleNotification id={0} in {1} min: {2}: {3}", args[0], args[1], args[2], args[3]));
						return null;
					case "cancelNotification":
						EngineHost.deviceLog.Add("cancelNotification id=" + args[0]);
						return null;
				}
			throw new Exception("java.lang.NoSuchMethodError: " + className + "." + method);
		}

		static byte[] Hash(string what) {
			return System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(what + ":" + SystemInfo.deviceUniqueIdentifier));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
