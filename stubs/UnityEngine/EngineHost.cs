// Stand-in for the Unity engine (UnityEngine): EngineHost, the API through which the start program and the tests
// play the engine's part (scenes, prefab assets, resources, layers, frames, input, screen, sounds, device log, app events).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class EngineHost {
		internal static List<string> sounds = new List<string>(), deviceLog = new List<string>();

		public static void RegisterScene(string name, Action build) { Engine.scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void LoadScene(string name) { Engine.LoadScene(Engine.SceneIndex(name)); }

		// A prefab asset root: out of the scene, no messages, not found by Find, kept across loads.
		public static GameObject CreateAsset(string name) { return new GameObject(name) { asset = true }; }
		public static void RegisterResource(string path, Object asset) { Resources.assets[path] = asset; }
		public static void SetLayer(string name, int layer) { LayerMask.layers[name] = layer; }

		public static void Frame() { Engine.Frame(); }

		// Setting it (even to null) replaces the prefs in memory with that file's content.
		public static string PlayerPrefsPath {
			get { return PlayerPrefs.path; }
			set { PlayerPrefs.path = value; PlayerPrefs.Load(); }
		}

		public static int screenWidth = 1136, screenHeight = 640;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool touching;
		public static Vector2 touchPosition;

		public static void Click(string label) { GUI.pendingClick = label; }
		public static List<ScreenItem> screen = new List<ScreenItem>();

		public static List<string> TakeSounds() { var s = sounds; sounds = new List<string>(); return s; }
		public static List<string> TakeDeviceLog() { var s = deviceLog; deviceLog = new List<string>(); return s; }

		public static void ApplicationPause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
		public static void ApplicationQuit() { Engine.Broadcast("OnApplicationQuit"); }
	}
}
