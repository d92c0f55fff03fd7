using UnityEngine;
using SimpleJSON;

public static class AppConstants {
	private static JSONNode json;

	//load app constants from a json string
	public static void LoadAppConstants(string s) {
		// The stored string replaces the bundled defaults on later launches, because the resource
		// is only read when nothing is stored.
		json = JSON.Parse(s);
		PlayerPrefs.SetString("AppConstantsJSON", s);
	}
	
	//load app constants from the text asset loaded at runtime
	private static void LoadAppConstants() {
		if(!PlayerPrefs.HasKey("AppConstantsJSON")) {
			// The resource JSON/AppConstants must exist under Resources.
			PlayerPrefs.SetString("AppConstantsJSON", ((TextAsset)Resources.Load("JSON/AppConstants")).text);
		}
		json = JSON.Parse(PlayerPrefs.GetString("AppConstantsJSON"));
	}
	
	//get JSONNode corresponding to key
	public static JSONNode Get(string key) {
		// Loaded lazily on the first lookup.
		if(json == null) {
			LoadAppConstants();
		}
		
		if(json != null) {
			return json[key];
		}
		
		return null;
	}
	
	//get string value corresponding to key
	//wrapper function for Get string
	public static string GetString(string key) {
		if(Get(key) != null) {
			return json[key].Value;
		}
		
		return null;
	}
	
	//wrapper function for Get float
	public static float GetFloat(string key) {
		if(Get(key) != null) {
			return json[key].AsFloat;
		}
		
		// Returns 0 when no constants could be loaded.
		return 0.0f;
	}
	
	//wrapper function for Get int
	public static int GetInt(string key) {
		if(Get(key) != null) {
			return json[key].AsInt;
		}
		
		return 0;
	}
	
	//set the variable provided to the app constant value only if it's not null
	public static void SetIfExists(string key, ref int variable) {
		JSONNode j = Get(key);
		if(j != null) {
			variable = j.AsInt;
		}
	}
	
	public static void SetIfExists(string key, ref float variable) {
		JSONNode j = Get(key);
		if(j != null) {
			variable = j.AsFloat;
		}
	}
}
