// Runs the game in the test process: the scenes as example/ builds them, fresh game statics per test, frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class InProcess {
	/// <summary>
	/// Lets Get and Set reach private and static fields alike.
	/// </summary>
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
	/// <summary>
	/// Scene registration and the SoundFXManager object survive between tests in this process, so
	/// they are set up once.
	/// </summary>
	static bool registered;

	public static void Reset(params (string key, object value)[] prefs) {
		if(!registered) {
			registered = true;
			Scenes.Register();
			new GameObject("SoundFXManager").AddComponent<SoundFXManager>();
		}
		EngineHost.PlayerPrefsPath = null;
		foreach(var p in prefs) {
			// Int values are saved as ints; any other value is cast to string and saved as a
			// string.
			if(p.value is int i) PlayerPrefs.SetInt(p.key, i);
			else PlayerPrefs.SetString(p.key, (string)p.value);
		}
		// The StormApi object is destroyed and the singleton fields cleared so the next access
		// builds fresh ones from the prefs just written.
		if(Get(typeof(StormApi), "instance") is StormApi api) UnityEngine.Object.Destroy(api.gameObject);
		Set(typeof(StormApi), "instance", null);
		Set(typeof(PlayerProfile), "instance", null);
		Set(typeof(AppConstants), "json", null);
		GameVariables.selectedCarPrefabName = null;
		GameVariables.prevBestDistance = 0;
		// Put back to normal speed in case an earlier test left the game paused or slowed.
		Time.timeScale = 1;
	}

	// The Main scene with no traffic or power-ups spawned by the ObstacleManager, after its first frame.
	public static PlayerCarController StartMain() {
		EngineHost.LoadScene("Main");
		ObstacleManager om = GameObject.FindWithTag("GameController").GetComponent<ObstacleManager>();
		// The skip values must be raised before the first frame, or that frame could already spawn
		// traffic or power-ups.
		om.obstacleSpawnSkipMin = om.obstacleSpawnSkipMax = om.powerupSpawnSkipMin = om.powerupSpawnSkipMax = 1000000;
		EngineHost.Frame();
		return GameObject.FindWithTag("Player").GetComponent<PlayerCarController>();
	}

	public static GameController Controller() {
		return GameObject.FindWithTag("GameController").GetComponent<GameController>();
	}

	public static void Frames(int n) {
		for(int i = 0; i < n; i++) EngineHost.Frame();
	}

	// Frames until done() holds; returns the frames run, or throws after max frames.
	public static int Until(Func<bool> done, int max, int sleepMs = 0) {
		// done is checked before each frame, so a condition already true returns 0; with max 300
		// it is checked up to 301 times. sleepMs gives background work such as HTTP replies time
		// between frames.
		for(int n = 0; n <= max; n++) {
			if(done()) return n;
			if(sleepMs > 0) Thread.Sleep(sleepMs);
			EngineHost.Frame();
		}
		throw new TimeoutException("condition not met in " + max + " frames");
	}

	public static void MoveTo(PlayerCarController player, float z) {
		Vector3 p = player.transform.position;
		player.transform.position = new Vector3(p.x, p.y, z);
	}

	public static List<string> Texts() {
		return EngineHost.screen.Select(s => s.text).ToList();
	}

	public static List<ChangeEvent> Events() {
		return ((Queue<ChangeEvent>)Get(StormApi.Instance, "changeEventQueue")).ToList();
	}

	public static object Get(object o, string name) {
		// A Type argument means a static field, read with a null target; any other object means
		// one of its instance fields.
		Type t = o as Type ?? o.GetType();
		return t.GetField(name, Any).GetValue(o is Type ? null : o);
	}

	public static void Set(Type t, string name, object value) {
		t.GetField(name, Any).SetValue(null, value);
	}
}
