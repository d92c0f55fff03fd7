using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Schedules the configured local notifications when the app pauses and clears them on resume, if
/// the player has them enabled.
/// </summary>
public static class PushNotifier
{
	private static bool enabled = true;
	public static bool Enabled { get { return enabled; } }

	//push notification id, push notification content
	private static Dictionary<int, string> pushNotifications;

	public static void Initialize()
	{
		if(!PlayerPrefs.HasKey("PushNotificationEnabled"))
		{
			// First run defaults to enabled.
			PlayerPrefs.SetInt("PushNotificationEnabled", 1);
		}

		enabled = PlayerPrefs.GetInt("PushNotificationEnabled") > 0;

		// Initialize must run once only; each call subscribes the handlers again.
		AppEventManager.Instance.OnPause += OnPause;
		AppEventManager.Instance.OnUnpause += OnUnpause;
	}

	public static void Enable()
	{
		enabled = true;
		PlayerPrefs.SetInt("PushNotificationEnabled", 1);
	}
	
	public static void Disable()
	{
		enabled = false;
		PlayerPrefs.SetInt("PushNotificationEnabled", 0);

		// Disabling also cancels anything already scheduled.
		CrossPlatformManager.Instance.ClearAllLocalNotifications();
	}
	
	private static void LoadNotifications()
	{
		// Loaded once per session; later calls reuse the dictionary even if server constants
		// change.
		if(pushNotifications == null)
		{
			//create new push notification dictionary
			pushNotifications = new Dictionary<int, string>();
			
			//load push notification from server (if logged in)
			if(StormApi.Instance.HasLoggedIn && AppConstants.Get("pushNotifications") != null)
			{
				//parse json
				JSONNode constantsJSON = AppConstants.Get("pushNotifications");
				
				//iterate through each notification id
				foreach(string id in constantsJSON.AsObject.Keys)
				{
					// Keys must be numeric text, or Convert.ToInt32 throws; a repeated id makes
					// Add throw.
					pushNotifications.Add(Convert.ToInt32(id), constantsJSON[id].Value);
				}

				// The server list is saved so later sessions without login use the latest copy.
				PlayerPrefs.SetString("PushNotificationsJSON", constantsJSON.ToString());
			}
			//load push notification from autosaved prefs or default
			else
			{
				//get json object
				JSONNode json;
				
				//if key exists, grab the saved push notifications
				if(PlayerPrefs.HasKey("PushNotificationsJSON"))
				{
					json = JSON.Parse(PlayerPrefs.GetString("PushNotificationsJSON"));
				}
				
				//no key saved, use default push notifications
				else
				{
					// Requires the DefaultPushNotifications text asset under Resources, or the
					// cast gives null and .text throws.
					string source = (Resources.Load("JSON/DefaultPushNotifications") as TextAsset).text;
					json = JSON.Parse(source);
					PlayerPrefs.SetString("PushNotificationsJSON", source);
				}
				
				//iterate through json and add to push notification list
				foreach(string id in json.AsObject.Keys)
				{
					pushNotifications.Add(Convert.ToInt32(id), json[id].Value);
				}
			}
		}
	}
	
	private static void SchedulePushNotifications()
	{
		// Load the relevant push notifications
		LoadNotifications();

		// Remove any existing push notifications
		CrossPlatformManager.Instance.ClearAllLocalNotifications();
		
		// Schedule push notifications in order starting at 'now'
		foreach(KeyValuePair<int, string> pn in pushNotifications)
		{
			CrossPlatformManager.Instance.ScheduleLocalNotification(pn.Key, pn.Value);
		}
	}

	private static void OnPause() { if(enabled) SchedulePushNotifications(); }
	private static void OnUnpause() { if(enabled) CrossPlatformManager.Instance.ClearAllLocalNotifications(); }
}
