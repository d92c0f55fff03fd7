/*
 * Keeps three audio switches (global, sounds and music), persisted together as one JSON string in
 * PlayerPrefs. It applies them to the listener volume, SoundFXManager and BackgroundMusic.
 * Initialize must run first, because it loads or builds the JSON node that SaveSettings later
 * writes into. Each Enable method sets its flag, applies it and saves, and each Toggle flips its
 * flag through Enable and returns the new value.
 */
using UnityEngine;
using SimpleJSON;

public static class AppSoundManager {
	private static bool initialized = false;
	private static JSONNode json;
	private static bool globalEnabled = true, soundsEnabled = true, musicEnabled = true;

	public static void Initialize() {
		if(initialized) {
			return;
		}

		// With no saved key every switch defaults to true, and these defaults reach PlayerPrefs
		// only when a later Enable call saves.
		if(!PlayerPrefs.HasKey("AppSoundManagerJSON")) {
			json = new JSONClass();
			json.Add("globalEnabled", new JSONData(true));
			json.Add("soundsEnabled", new JSONData(true));
			json.Add("musicEnabled", new JSONData(true));
		}
		else {
			json = JSON.Parse(PlayerPrefs.GetString("AppSoundManagerJSON"));
		}

		globalEnabled = json["globalEnabled"].AsBool;
		soundsEnabled = json["soundsEnabled"].AsBool;
		musicEnabled = json["musicEnabled"].AsBool;

		//initialize sound/music managers with settings
		AudioListener.volume = (globalEnabled ? 1.0f : 0.0f);
		SoundFXManager.Instance.Enable(soundsEnabled);
		BackgroundMusic.Instance.Enable(musicEnabled);
		initialized = true;
	}

	static void SaveSettings() {
		json["globalEnabled"].AsBool = globalEnabled;
		json["soundsEnabled"].AsBool = soundsEnabled;
		json["musicEnabled"].AsBool = musicEnabled;
		PlayerPrefs.SetString("AppSoundManagerJSON", json.ToString());
	}

	public static bool Enabled {
		get {
			return globalEnabled;
		}
	}

	public static void Enable(bool enable) {
		globalEnabled = enable;
		// The global switch mutes through listener volume instead of deactivating the sound and
		// music objects, so the other two flags keep their own values.
		AudioListener.volume = (globalEnabled ? 1.0f : 0.0f);
		SaveSettings();
	}

	public static bool Toggle() {
		Enable(!globalEnabled);
		return globalEnabled;
	}

	public static bool SoundsEnabled {
		get {
			return soundsEnabled;
		}
	}

	public static void EnableSounds(bool enable) {
		soundsEnabled = enable;
		SoundFXManager.Instance.Enable(enable);
		SaveSettings();
	}

	public static bool ToggleSounds() {
		EnableSounds(!soundsEnabled);
		return soundsEnabled;
	}

	public static bool MusicEnabled {
		get {
			return musicEnabled;
		}
	}

	public static void EnableMusic(bool enable) {
		musicEnabled = enable;
		BackgroundMusic.Instance.Enable(musicEnabled);
		SaveSettings();
	}

	public static bool ToggleMusic() {
		EnableMusic(!musicEnabled);
		return musicEnabled;
	}
}
