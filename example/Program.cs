// The start program: does the engine's part (scenes, frames, input) and prints the screen after each typed command.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program {
	/// <summary>
	/// One frame is 0.02 seconds, 50 frames a second, used both for pacing and for turning a wait
	/// into a frame count.
	/// </summary>
	const float frameSeconds = 0.02f;
	static bool paced = true;
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double nextFrameAt;
	static readonly List<string> sounds = new List<string>();

	public static int Main(string[] args) {
		string scene = "Setup";
		for(int i = 0; i < args.Length; i++) {
			switch(args[i]) {
				case "--scene": scene = args[++i]; break;
				case "--prefs": EngineHost.PlayerPrefsPath = args[++i]; break;
				case "--platform": EngineHost.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i], true); break;
				case "--bundle-server": Scenes.bundleServer = args[++i]; break;
				case "--unpaced": paced = false; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		Scenes.Register();
		EngineHost.LoadScene(scene);
		Run(2);
		Print();
		string line;
		while((line = Console.ReadLine()) != null) {
			// At most two pieces, the verb and the rest kept whole, so "tap 10 20" gives "tap" and
			// "10 20".
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0) continue;
			string rest = words.Length > 1 ? words[1] : "";
			if(words[0] == "quit") break;
			// An unknown or malformed command prints the command list, and the screen is still
			// printed after it.
			if(!Command(words[0], rest)) Console.WriteLine("commands: wait S | click LABEL | tap left|right|jump|fire|pause | tap X Y | flick left|right | pause | resume | quit");
			Print();
		}
		EngineHost.ApplicationQuit();
		Console.WriteLine("quit");
		return 0;
	}

	static bool Command(string verb, string rest) {
		switch(verb) {
			case "wait":
				float seconds;
				if(!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) return false;
				// Seconds become frames, never fewer than one: "wait 0.5" runs 25 frames, and
				// "wait 0" runs 1.
				Run(Math.Max(1, (int)Math.Round(seconds / frameSeconds)));
				return true;
			case "click":
				EngineHost.Click(rest);
				Run(2);
				return true;
			case "tap":
				Vector2? at = TapPosition(rest);
				// Returning true keeps the command list from printing, and no frame runs.
				if(at == null) { Console.WriteLine("nothing to tap at " + rest); return true; }
				EngineHost.touchPosition = at.Value;
				// The touch is held for one frame and released in the next, so the press and the
				// release each fall in a frame of their own.
				EngineHost.touching = true;
				Run(1);
				EngineHost.touching = false;
				Run(1);
				return true;
			case "flick":
				if(rest != "left" && rest != "right") return false;
				// From the screen centre the touch moves 40 pixels a frame over six frames, 200
				// pixels in all, and is released only after the last.
				Vector2 start = new Vector2(EngineHost.screenWidth / 2f, EngineHost.screenHeight / 2f);
				EngineHost.touching = true;
				for(int i = 0; i <= 5; i++) {
					EngineHost.touchPosition = start + new Vector2((rest == "left" ? -40f : 40f) * i, 0);
					Run(1);
				}
				EngineHost.touching = false;
				Run(2);
				return true;
			case "pause":
				EngineHost.ApplicationPause(true);
				Run(1);
				return true;
			case "resume":
				EngineHost.ApplicationPause(false);
				Run(1);
				return true;
		}
		return false;
	}

	//a named HUD button is tapped at its centre; X Y are pixels from the top left
	static Vector2? TapPosition(string where) {
		string[] xy = where.Split(' ');
		float x, y;
		// Typed Y counts from the top and touchPosition from the bottom: on a 600-high screen "tap
		// 100 50" touches (100, 550). Button centres are flipped the same way.
		if(xy.Length == 2 && float.TryParse(xy[0], out x) && float.TryParse(xy[1], out y)) return new Vector2(x, EngineHost.screenHeight - y);
		// Labels match the upper-cased button text, and a button with zero width is never tapped.
		string label = where.ToUpperInvariant();
		foreach(ScreenItem item in EngineHost.screen) {
			if(item.isButton && item.text == label && item.screenRect.width > 0)
				return new Vector2(item.screenRect.x + item.screenRect.width / 2f, EngineHost.screenHeight - (item.screenRect.y + item.screenRect.height / 2f));
		}
		return null;
	}

	static void Run(int frames) {
		for(int i = 0; i < frames; i++) {
			if(paced) {
				// When behind, the next deadline counts from now, so a slow frame is not made up
				// by running later frames with no pause.
				nextFrameAt = Math.Max(nextFrameAt, clock.Elapsed.TotalSeconds) + frameSeconds;
				double sleep = nextFrameAt - clock.Elapsed.TotalSeconds;
				if(sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
			}
			EngineHost.Frame();
			// Sounds gather over every frame until Print writes and clears them.
			sounds.AddRange(EngineHost.TakeSounds());
			foreach(string l in EngineHost.TakeDeviceLog()) Console.WriteLine("device: " + l);
		}
	}

	static void Print() {
		List<string> parts = new List<string>();
		foreach(ScreenItem item in EngineHost.screen) {
			string text = item.text.Replace("\n", " ");
			parts.Add(item.isButton ? "[" + text + "]" : text);
		}
		//the screen line comes last, so that it ends what one command printed
		if(sounds.Count > 0) Console.WriteLine("sounds: " + string.Join(", ", sounds));
		sounds.Clear();
		Console.WriteLine("== " + Application.loadedLevelName + " == " + string.Join("  ", parts));
	}
}
