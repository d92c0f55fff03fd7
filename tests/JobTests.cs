/*
 * Tests each job of the game from the outside: every test starts a fresh GameRun, launches the
 * game with text commands such as click, tap, flick, wait, pause and resume, and checks the screen
 * line returned after each. Other printed lines such as "sounds: ..." and "device: ..." are read
 * through Mark and Since, so only output after a chosen point counts. Saved state is seeded with
 * WritePrefs as tab-separated key, type and value lines and read back after the game quits. What
 * reached the server is checked by counting lines in its output, often after a second start that
 * logs in and sends what was queued.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// One test per job of the game, through the start program and the API server stand-in.
public class JobTests {
	/// <summary>
	/// With this saved, PLAY leads to the garage; with no prefs it leads straight to the Main
	/// scene, as MainMenu shows.
	/// </summary>
	const string Done = "TutorialProgress\ti\t100";

	static string Profile(int coins, int best, string upgrades = "") {
		// upgrades is the inside of carUpgrades, e.g. "\"MachineGunCar\":3".
		return "PlayerJSON\ts\t{\"data\":{\"coins\":" + coins + ",\"bestDistance\":" + best + ",\"carUpgrades\":{" + upgrades + "}}}";
	}

	static string[] Sounds(string output) {
		// "sounds: a, b" gives "a" and "b"; Substring(8) drops the "sounds: " prefix.
		return output.Split('\n').Where(l => l.StartsWith("sounds: ")).SelectMany(l => l.Substring(8).Split(", ")).ToArray();
	}

	static int Figure(string screen, string label) {
		// Expects the label, two spaces and digits with commas: "COINS  1,234" gives 1234.
		Match m = Regex.Match(screen, label + "  ([0-9,]+)");
		Assert.True(m.Success, label + " in " + screen);
		return int.Parse(m.Groups[1].Value.Replace(",", ""));
	}

	// From the main menu through the garage (each step given) and the preloader to the race, after the countdown.
	static Game Race(GameRun run, params string[] garage) {
		Game g = run.Start("--unpaced", "--prefs", run.prefs);
		g.Send("click PLAY");
		// Each garage step is followed by 1.2 s, the wait the Garage test shows a car switch needs
		// before it appears.
		foreach(string c in garage) { g.Send(c); g.Send("wait 1.2"); }
		g.Send("click GO");
		// The PAUSE button appears once the countdown is over; up to 30 half-second rounds are
		// allowed.
		Assert.Contains("[PAUSE]", g.Until("wait 0.5", "[PAUSE]", 30));
		return g;
	}

	// Plays on (paced) until the server has printed the text.
	static void Served(GameRun run, Game g, string text) {
		// Up to 40 waits of 0.25 s, so the game keeps running and sending while the server output
		// is polled.
		for(int i = 0; i < 40 && run.Count(text) == 0; i++) g.Send("wait 0.25");
		Assert.True(run.Count(text) > 0, run.ServerOutput);
	}

	static string ToResults(Game g, string commands = "wait 0.5") {
		// Up to 800 rounds, since a run lasts until the car stops.
		string screen = g.Until(commands, "RESULTS", 800);
		Assert.Contains("RESULTS", screen);
		return screen;
	}

	[Fact]
	public void StartUp() {
		using GameRun run = new GameRun();
		Game g = run.Start("--prefs", run.prefs);
		// With empty prefs the high score is 0 and the first screen is the menu.
		Assert.Equal("== MainMenu == [PLAY]  [SETTINGS]  HIGH SCORE  0", g.Send("wait 0.5"));
		Served(run, g, "login: {");
		Assert.StartsWith("sounds: BackgroundMusic\n", g.Quit());
		// After login the notifications setting is saved as on and the app constants are saved
		// too.
		Assert.Equal("1", run.Prefs("PushNotificationEnabled"));
		Assert.NotNull(run.Prefs("AppConstantsJSON"));
	}

	[Fact]
	public void LoginFailure() {
		using GameRun run = new GameRun();
		// With the server stopped, the proxy port refuses connections and the game shows
		// LoginFail.
		run.StopServer();
		Game g = run.Start();
		Assert.Equal("== LoginFail == Connection Error  Login failed. Please check your internet connection and try again.  [RETRY]  [START]",
			g.Until("wait 0.5", "LoginFail", 10));
		// The restarted server takes the same port, so RETRY in the running game reaches it.
		run.StartServer();
		g.Send("click RETRY");
		Served(run, g, "login: {");
		Assert.StartsWith("== Garage == GARAGE  LEVEL 1", g.Send("click START"));
		// A listener that never accepts leaves connections unanswered; the game must still move on
		// to Main within 6 s without showing LoginFail.
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		g = run.StartVia(((IPEndPoint)silent.LocalEndpoint).Port);
		g.Send("click PLAY");
		Assert.StartsWith("== Main ==", g.Send("wait 6"));
		Assert.DoesNotContain("LoginFail", g.Quit());
		silent.Stop();
	}

	[Fact]
	public void MandatoryNotice() {
		using(GameRun run = new GameRun("--notice", "Road works tonight")) {
			Game g = run.Start();
			Assert.Equal("== Warning == NOTICE  Road works tonight  [OK]", g.Until("wait 0.5", "Warning", 10));
			Assert.StartsWith("== MainMenu == [PLAY]", g.Send("click OK"));
		}
		using(GameRun run = new GameRun("--fail", "maintenance")) {
			Game g = run.Start();
			g.Until("wait 0.5", "Warning", 10);
			// With a maintenance failure the notice has no OK button and stays after 2 s.
			Assert.Equal("== Warning == NOTICE  The game is down for maintenance. Please come back later.", g.Send("wait 2"));
			Assert.DoesNotContain("LoginFail", g.Quit());
			Assert.True(run.WaitServer("login failed: maintenance"));
		}
	}

	[Fact]
	public void MainMenu() {
		using GameRun run = new GameRun();
		// Best distance 1234 is shown with a thousands separator.
		run.WritePrefs(Done, Profile(0, 1234));
		Game g = run.Start("--unpaced", "--prefs", run.prefs);
		Assert.Contains("HIGH SCORE  1,234", g.Send("wait 0.5"));
		Assert.StartsWith("== Garage ==", g.Send("click PLAY"));
		g.Quit();
		// Without prefs the tutorial is not done, so PLAY goes to Main instead of the garage.
		File.Delete(run.prefs);
		g = run.Start("--unpaced", "--prefs", run.prefs);
		Assert.Contains("HIGH SCORE  0", g.Send("wait 0.5"));
		Assert.StartsWith("== Main ==", g.Send("click PLAY"));
	}

	[Fact]
	public void Settings() {
		using GameRun run = new GameRun();
		Game g = run.Start("--unpaced", "--prefs", run.prefs);
		g.Send("wait 0.5");
		Assert.Equal("== MainMenu == SETTINGS  [TERMS OF SERVICE]  [NOTIFICATIONS : ON]  [SOUNDS : ON]  [MUSIC : ON]  [CLOSE]", g.Send("click SETTINGS"));
		Assert.Contains("[NOTIFICATIONS : OFF]", g.Send("click NOTIFICATIONS : ON"));
		Assert.Contains("[SOUNDS : OFF]", g.Send("click SOUNDS : ON"));
		Assert.Contains("[MUSIC : OFF]", g.Send("click MUSIC : ON"));
		string terms = g.Send("click TERMS OF SERVICE");
		Assert.Contains("TERMS OF SERVICE (placeholder)", terms);
		Assert.DoesNotContain("[MUSIC", terms);
		Assert.StartsWith("== MainMenu == SETTINGS", g.Send("click CLOSE"));
		Assert.StartsWith("== MainMenu == [PLAY]", g.Send("click CLOSE"));
		g.Quit();
		// A second start reads the toggles saved by the first, so all three stay off.
		g = run.Start("--unpaced", "--prefs", run.prefs);
		g.Send("wait 0.5");
		Assert.Contains("[NOTIFICATIONS : OFF]  [SOUNDS : OFF]  [MUSIC : OFF]", g.Send("click SETTINGS"));
	}

	[Fact]
	public void Garage() {
		using GameRun run = new GameRun();
		run.WritePrefs(Done, Profile(1000, 600));
		Game g = run.Start("--unpaced", "--prefs", run.prefs);
		// 1000 coins and best 600: the first car is GUNNER at level 1 with a 200 upgrade.
		Assert.Equal("== Garage == GARAGE  LEVEL 1  SPEED  ACCEL  HANDLING  MILEAGE  LIVES  WEAPON  [200 UPGRADE]  [PREV]  GUNNER  [NEXT]  [GO]  1,000",
			g.Send("click PLAY"));
		g.Send("click NEXT");
		Assert.Contains("[300 UPGRADE]  [PREV]  ROCKETEER  [NEXT]  [GO]", g.Send("wait 1.2"));
		g.Send("flick left");
		string locked = g.Send("wait 1.2");
		// BOMBER needs 1500 m against a best of 600, so it shows LOCKED and no GO button.
		Assert.Contains("LOCKED  [PREV]  BOMBER  [NEXT]  1,000  UNLOCK AT 1500m", locked);
		Assert.DoesNotContain("[GO]", locked);
		g.Send("flick right");
		Assert.Contains("ROCKETEER", g.Send("wait 1.2"));
		g.Send("click PREV");
		Assert.Contains("GUNNER", g.Send("wait 1.2"));
		int mark = g.Mark;
		// Paying 200 leaves 800 coins, level 2 and a next cost of 500.
		Assert.Contains("LEVEL 2  SPEED  ACCEL  HANDLING  MILEAGE  LIVES  WEAPON  [500 UPGRADE]  [PREV]  GUNNER  [NEXT]  [GO]  800", g.Send("click 200 UPGRADE"));
		g.Send("click GO");
		Assert.Contains("sounds: GarageUpgrade", g.Since(mark));
		Assert.StartsWith("== Preloader ==", g.Until("wait 0.5", "Preloader", 10));
		g.Quit();
		Assert.Contains("\"coins\":800", run.Prefs("PlayerJSON"));
		// A new start logs in and sends the upgrade queued by the first game.
		Served(run, run.Start("--prefs", run.prefs), ": bi MachineGunCar_1,200");
	}

	[Fact]
	public void Preloader() {
		using GameRun run = new GameRun();
		run.WritePrefs(Done);
		Game g = run.Start("--unpaced", "--prefs", run.prefs);
		g.Send("click PLAY");
		g.Send("click GO");
		string hint = g.Until("wait 0.1", "Preloader", 40);
		// The hint must be one of those in the AppConstants.json copied next to the test binaries.
		JsonArray hints = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "JSON", "AppConstants.json")))["hintMessages"].AsArray();
		Assert.Contains(hints, h => hint == "== Preloader == " + h["title"] + "  " + h["body"] + "  Loading . . .");
		// The preloader stays for at least 1.5 s more and gives way to Main by 0.7 s after that.
		Assert.StartsWith("== Preloader ==", g.Send("wait 1.5"));
		Assert.StartsWith("== Main ==", g.Send("wait 0.7"));
	}

	[Fact]
	public void GameRunToResults() {
		using GameRun run = new GameRun();
		run.WritePrefs(Done, Profile(0, 0));
		Game g = Race(run);
		// Three count sounds and one final sound make up the countdown.
		Assert.Equal(new[] { "CountdownCount", "CountdownCount", "CountdownCount", "CountdownFinal" }, Sounds(g.Output).Where(s => s.StartsWith("Countdown")));
		Assert.Matches("== Main == 50.00 FPS  (\\d+ m|0)  \\d+  BEST  \\d+  MPH  \\d+  \\[LEFT\\]  \\[RIGHT\\]  \\[JUMP\\]  \\[FIRE\\]  \\[PAUSE\\]", g.Send("tap left"));
		g.Send("wait 0.5");
		g.Send("tap right");
		int mark = g.Mark;
		g.Send("tap jump");
		g.Send("wait 0.1");
		Assert.Contains("sounds: Jump", g.Since(mark));
		mark = g.Mark;
		Assert.Contains("CHECKPOINT!", g.Until("wait 0.5", "CHECKPOINT!", 400));
		g.Send("wait 0.1");
		Assert.Contains("InGameBannerMessage", g.Since(mark));
		// The checkpoint banner is gone 2.5 s later.
		Assert.DoesNotContain("CHECKPOINT!", g.Send("wait 2.5"));
		ToResults(g);
		string results = g.Send("wait 1.5");
		Assert.Contains("[GARAGE]  [REPLAY]", results);
		// Coins started at 0, so the saved total equals the coins shown on the results.
		Assert.Contains("\"coins\":" + Figure(results, "COINS") + ",", run.Prefs("PlayerJSON"));
		Assert.DoesNotContain("\"bestDistance\":0,", run.Prefs("PlayerJSON"));
		Assert.StartsWith("== Garage ==", g.Send("click GARAGE"));
		g.Quit();
		// The next start's login sends the finished run as a "fgce" event for the first car.
		Served(run, run.Start("--prefs", run.prefs), ": fgce MachineGunCar_0,");
	}

	[Fact]
	public void Pause() {
		using GameRun run = new GameRun();
		run.WritePrefs(Done);
		Game g = Race(run);
		const string paused = "== Main == 50.00 FPS  PAUSED  [RESUME]  [RESTART]  [SETTINGS]  [LOBBY]  [CLOSE]";
		// The paused screen is unchanged after a second, so nothing moves while paused.
		Assert.Equal(paused, g.Send("tap pause"));
		Assert.Equal(paused, g.Send("wait 1"));
		Assert.Contains("SETTINGS  [TERMS OF SERVICE]", g.Send("click SETTINGS"));
		Assert.Equal(paused, g.Send("click CLOSE"));
		Assert.Contains("[PAUSE]", g.Send("click CLOSE"));
		g.Send("tap pause");
		Assert.Contains("[PAUSE]", g.Send("click RESUME"));
		g.Send("tap pause");
		int mark = g.Mark;
		// RESTART shows an empty Main screen, then the countdown again.
		Assert.Equal("== Main == ", g.Send("click RESTART"));
		Assert.Contains("[PAUSE]", g.Until("wait 0.5", "[PAUSE]", 20));
		Assert.Contains("CountdownCount", g.Since(mark));
		g.Send("tap pause");
		Assert.StartsWith("== MainMenu == [PLAY]", g.Send("click LOBBY"));
	}

	[Fact]
	public void Results() {
		using GameRun run = new GameRun();
		run.WritePrefs(Done, Profile(0, 499));
		Game g = Race(run);
		int mark = g.Mark;
		ToResults(g);
		string first = g.Send("wait 0.02");
		string results = g.Send("wait 1.5");
		Assert.Contains("ResultsTally", g.Since(mark));
		int distance = Figure(results, "DISTANCE");
		// The distance counts up during the tally, so the first results screen shows less than the
		// one 1.5 s later.
		Assert.True(Figure(first, "DISTANCE") < distance, first + "\n" + results);
		// A best of 499 means a run past 499 unlocks the car at 500 m.
		Assert.EndsWith(distance > 499 ? "[GARAGE]  [REPLAY]  NEW CAR UNLOCKED!" : "[GARAGE]  [REPLAY]  NEXT UNLOCK AT 500m", results);
		mark = g.Mark;
		Assert.Equal("== Main == ", g.Send("click REPLAY"));
		Assert.Contains("[PAUSE]", g.Until("wait 0.5", "[PAUSE]", 20));
		Assert.Contains("CountdownFinal", g.Since(mark));
	}

	[Fact]
	public void Weapons() {
		using GameRun run = new GameRun();
		// A best of 2000 unlocks every car, so NEXT can reach the second and third.
		run.WritePrefs(Done, Profile(0, 2000));
		Game g = Race(run);
		int mark = g.Mark;
		g.Send("tap fire");
		g.Send("wait 0.2");
		Assert.Contains("MachineGunFire", g.Since(mark));
		g.Send("tap pause");
		g.Send("click LOBBY");
		g.Send("click PLAY");
		g.Send("click NEXT");
		g.Send("wait 1.2");
		g.Send("click GO");
		g.Until("wait 0.5", "[PAUSE]", 30);
		mark = g.Mark;
		// The second car fires on every round until results, and must destroy at least one car.
		string results = ToResults(g, "tap fire;wait 0.5");
		Assert.True(Figure(g.Send("wait 1.5"), "CARS DESTROYED") > 0, results);
		Assert.Contains("CarExplosion", g.Since(mark));
		g.Send("click GARAGE");
		g.Send("click NEXT");
		Assert.Contains("BOMBER", g.Send("wait 1.2"));
		g.Send("click GO");
		g.Until("wait 0.5", "[PAUSE]", 30);
		mark = g.Mark;
		g.Send("tap fire");
		g.Send("wait 2");
		Assert.Contains("BombExplosion", g.Since(mark));
	}

	[Fact]
	public void PowerUps() {
		using GameRun run = new GameRun();
		// Tutorial progress 3 makes PLAY start at the power-ups section.
		run.WritePrefs("TutorialProgress\ti\t3");
		Game g = run.Start("--unpaced", "--prefs", run.prefs);
		g.Send("click PLAY");
		Assert.Contains("POWER-UPS!", g.Until("wait 0.5", "POWER-UPS!", 10));
		g.Until("wait 0.5", "Watch your FUEL!", 30);
		string sounds = g.Output;
		Assert.Contains("PowerupCollect", sounds);
		Assert.Contains("CarExplosion", sounds);
		// Traffic is expected to explode rather than collide during this section.
		Assert.DoesNotContain("CarCollision", sounds);
	}

	[Fact]
	public void Traffic() {
		using GameRun run = new GameRun();
		// Level 3 of the first car; firing all run long still runs into traffic.
		run.WritePrefs(Done, Profile(0, 0, "\"MachineGunCar\":3"));
		Game g = Race(run);
		ToResults(g, "tap fire;wait 1");
		Assert.Contains("CarCollision", g.Output);
		Assert.Contains("CarExplosion", g.Output);
	}

	[Fact]
	public void Tutorial() {
		using GameRun run = new GameRun();
		Game g = run.Start("--unpaced", "--prefs", run.prefs);
		g.Send("click PLAY");
		Assert.Contains("WELCOME, RACER!", g.Until("wait 0.2", "WELCOME", 10));
		Assert.Contains("CAR AHEAD!", g.Until("wait 0.5", "CAR AHEAD!", 20));
		// The first section is saved as progress 0 once it is passed.
		Assert.Equal("0", run.Prefs("TutorialProgress"));
		int mark = g.Mark;
		g.Until("wait 0.5", "CarCollision", 20);
		string again = g.Until("wait 0.5", "CAR AHEAD!", 20);
		Assert.Contains("sounds: CarCollision", g.Since(mark));
		// After a crash the same section starts again, with no distance and only LEFT, RIGHT and
		// PAUSE shown.
		Assert.Contains("== Main == 50.00 FPS  0  0  BEST  0  [LEFT]  [RIGHT]  [PAUSE]  CAR AHEAD!", again);
		g.Send("tap left");
		Assert.Contains("Tap JUMP", g.Until("wait 0.5", "Tap JUMP", 30));
		Assert.Equal("1", run.Prefs("TutorialProgress"));
		g.Until("wait 0.5", "Watch your FUEL!", 80);
		Assert.Matches("== Main == 50.00 FPS  \\d+ m  ", g.Until("wait 0.5", " m  ", 40));
		// The end of the last section saves 100, and the distance display appears.
		Assert.Equal("100", run.Prefs("TutorialProgress"));
		g.Send("wait 1");
		mark = g.Mark;
		// Ten more seconds of normal play must show FIRE and none of the tutorial messages.
		for(int i = 0; i < 10; i++) g.Send("wait 1");
		string after = g.Since(mark);
		Assert.Contains("[FIRE]", after);
		foreach(string message in new[] { "WELCOME", "CAR AHEAD", "Tap JUMP", "Tap FIRE", "POWER-UPS", "Watch your FUEL" })
			Assert.DoesNotContain(message, after);
	}

	[Fact]
	public void ChangeEvents() {
		using GameRun run = new GameRun();
		run.WritePrefs("ChangeEvents\ts\t5,1700000000,tce,1,0");
		// A saved queued event is sent at login as event 1, whatever id it was saved with.
		Served(run, run.Start("--prefs", run.prefs), "change event 1: tce 1,0");
		run.WritePrefs(Done, Profile(500, 0));
		// A proxy port where nothing listens makes login fail, so START plays offline and the
		// upgrade stays queued.
		Game g = run.StartVia(GameRun.FreePort(), "--prefs", run.prefs);
		g.Until("wait 0.5", "LoginFail", 10);
		g.Send("click START");
		g.Send("click 200 UPGRADE");
		g.Quit();
		// The saved queue is renumbered from 1 and holds the upgrade; the next successful login
		// sends it as event 2.
		Assert.StartsWith("1,", run.Prefs("ChangeEvents"));
		Assert.Contains(",bi,MachineGunCar_1,200", run.Prefs("ChangeEvents"));
		Served(run, run.Start("--prefs", run.prefs), "change event 2: bi MachineGunCar_1,200");
	}

	[Fact]
	public void PushNotifications() {
		using GameRun run = new GameRun();
		Game g = run.Start("--platform", "Android", "--prefs", run.prefs);
		g.Send("wait 0.5");
		int mark = g.Mark;
		g.Send("pause");
		// Pausing on Android schedules two reminders, ids 0 and 1, one and three days ahead.
		Assert.Contains("device: scheduleNotification id=0 in 1440 min: Speed Racing: Your car is fueled up and waiting. Hit the road!\ndevice: scheduleNotification id=1 in 4320 min", g.Since(mark));
		mark = g.Mark;
		g.Send("resume");
		// Resuming cancels both and prints no other device lines.
		Assert.Equal("device: cancelNotification id=0\ndevice: cancelNotification id=1", string.Join("\n", g.Since(mark).Split('\n').Where(l => l.StartsWith("device:"))));
		g.Send("pause");
		g.Send("click SETTINGS");
		mark = g.Mark;
		g.Send("click NOTIFICATIONS : ON");
		// Turning notifications off cancels id 1 at once; after that, pause and resume print no
		// device lines.
		Assert.Contains("device: cancelNotification id=1", g.Since(mark));
		mark = g.Mark;
		g.Send("resume");
		g.Send("pause");
		Assert.DoesNotContain("device:", g.Since(mark));
	}

	[Fact]
	public void DeviceInfoForLogin() {
		using GameRun run = new GameRun();
		Served(run, run.Start("--platform", "Android"), "login: ");
		Game g = run.Start();
		for(int i = 0; i < 40 && run.Count("login: ") < 2; i++) g.Send("wait 0.25");
		string[] logins = run.ServerOutput.Split('\n').Where(l => l.StartsWith("login: ")).ToArray();
		// The first login came from the Android start and carries device ids and a "1.2g" client
		// version.
		Assert.Matches("\"osName\":\"Android\".*\"idfv\":\"\".*\"asid\":\"[0-9a-f]+\",\"adid\":\"[0-9a-f-]+\".*\"clientVersion\":\"1.2g\"", logins[0]);
		// The default platform reports the host OS and the plain "1.2" version.
		Assert.Matches("\"osName\":\"Linux\",\"osVersion\":\"[0-9.]+\".*\"clientVersion\":\"1.2\"", logins[1]);
	}

	[Fact]
	public void BundleLoader() {
		using GameRun run = new GameRun("--bundle-version", "3");
		string url = "http://127.0.0.1:" + run.port + "/";
		Game g = run.Start("--scene", "Loader", "--bundle-server", url);
		// The first screen of a Loader start is the loader itself.
		Assert.StartsWith("== Loader ==", g.Output.Split('\n').First(l => l.StartsWith("== ")));
		Assert.StartsWith("== Main ==", g.Until("wait 0.5", "== Main ==", 20));
		Assert.True(run.WaitServer("bundle: /bundles/main.unity3d"));
		// The server was started with bundle version 3 and reports serving it.
		Assert.Contains("bundle version: /bundles/version.txt -> 3", run.ServerOutput);
		run.StopServer();
		// With the server stopped the loader never reaches Main.
		string shown = run.Play("wait 1\nwait 2", "--scene", "Loader", "--bundle-server", url);
		Assert.Contains("== Loader ==", shown);
		Assert.DoesNotContain("== Main ==", shown);
	}

	[Fact]
	public void Sound() {
		using GameRun run = new GameRun();
		run.WritePrefs(Done);
		Game g = run.Start("--unpaced", "--prefs", run.prefs);
		g.Send("wait 9");
		// Nine seconds on the menu print BackgroundMusic twice.
		Assert.Equal(2, Sounds(g.Output).Count(s => s == "BackgroundMusic"));
		g.Send("click SETTINGS");
		g.Send("click SOUNDS : ON");
		g.Send("click CLOSE");
		int mark = g.Mark;
		g.Send("click PLAY");
		g.Send("click GO");
		g.Until("wait 0.5", "[PAUSE]", 30);
		g.Send("tap jump");
		// With sounds off, neither the countdown nor a jump plays a sound.
		Assert.DoesNotMatch("sounds: .*(Countdown|Jump)", g.Since(mark));
		g.Send("tap pause");
		g.Send("click SETTINGS");
		g.Send("click MUSIC : ON");
		g.Send("click CLOSE");
		g.Send("click CLOSE");
		mark = g.Mark;
		for(int i = 0; i < 8; i++) g.Send("wait 5");
		// With music off too, forty seconds pass with no sounds at all.
		Assert.DoesNotContain("sounds:", g.Since(mark));
	}

	[Fact]
	public void HelperComponents() {
		using GameRun run = new GameRun();
		run.WritePrefs(Done, Profile(0, 2000, "\"BombCar\":3"));
		Game g = Race(run, "click NEXT", "click NEXT");
		ToResults(g, "tap fire;wait 1;tap left;wait 1;tap right");
		g.Quit();
		Assert.Contains("BombExplosion", g.Output);
		// The game's error stream must hold no exception and no stack-trace line.
		Assert.DoesNotContain("Exception", g.Errors);
		Assert.DoesNotMatch("\\n\\s+at ", g.Errors);
	}

	[Fact]
	public async Task AppConfigHostAndVersion() {
		TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
		proxy.Start();
		// The listener stands in for the proxy: it reads the first request line and closes without
		// replying.
		Task<string> request = Task.Run(() => {
			using TcpClient c = proxy.AcceptTcpClient();
			return new StreamReader(c.GetStream()).ReadLine();
		});
		using(Game g = new Game(((IPEndPoint)proxy.LocalEndpoint).Port, new string[0])) {
			// The request must arrive within 10 s.
			Assert.Same(request, await Task.WhenAny(request, Task.Delay(10000)));
			Assert.StartsWith("POST http://laneracer.gamebrand.example/api.php?method=login&cv=1.2&", await request);
			// The closed connection leaves the game on LoginFail.
			Assert.StartsWith("== LoginFail ==", g.Until("wait 0.5", "LoginFail", 20));
		}
		proxy.Stop();
	}
}
