using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static InProcess;

public class RuleTests {
	const string Gun = "MachineGunCar";
	static readonly (string, object) TutorialDone = ("TutorialProgress", 100);

	static (string, object) Profile(int coins, int best, int gunLevel) {
		// Saves all three car upgrade levels, only the first set by the caller.
		return ("PlayerJSON", "{\"data\":{\"coins\":" + coins + ",\"bestDistance\":" + best +
			",\"carUpgrades\":{\"MachineGunCar\":" + gunLevel + ",\"MissileCar\":0,\"BombCar\":0}}}");
	}

	static string[] Event(ChangeEvent e) {
		// Type first, then the arguments, so whole events compare as one array.
		return new[] { e.type }.Concat(e.args).ToArray();
	}

	[Fact]
	public void AppConstantsFallBackForMissingKeysAndOverrideOnlyWhatIsPresent() {
		Reset();
		// 250 comes from the bundled constants, before anything is loaded.
		Assert.Equal(250f, AppConstants.GetFloat("checkpointDist"));
		AppConstants.LoadAppConstants("{\"name\":\"racer\",\"rate\":2.5,\"count\":7}");
		// Clearing the cached json makes the getters load again, so the values below must come
		// from what LoadAppConstants stored.
		Set(typeof(AppConstants), "json", null);
		Assert.Equal(("racer", 2.5f, 7), (AppConstants.GetString("name"), AppConstants.GetFloat("rate"), AppConstants.GetInt("count")));
		Assert.Equal((null, 0f, 0), (AppConstants.GetString("missing"), AppConstants.GetFloat("missing"), AppConstants.GetInt("missing")));
		int i = 3;
		float f = 1.5f;
		// Missing keys leave the variables as they were; present keys overwrite them.
		AppConstants.SetIfExists("missing", ref i);
		AppConstants.SetIfExists("missing", ref f);
		Assert.Equal((3, 1.5f), (i, f));
		AppConstants.SetIfExists("count", ref i);
		AppConstants.SetIfExists("rate", ref f);
		Assert.Equal((7, 2.5f), (i, f));
	}

	[Fact]
	public void AnUpgradeIsRefusedShortOfCoinsAndOtherwisePaidLevelledQueuedAndSaved() {
		Reset();
		PlayerProfile p = PlayerProfile.Instance;
		// Level 0 costs 200 and gives top speed 24.
		Assert.Equal((0, 200, 24f), (p.GetPlayerUpgradeLevel(Gun), p.GetPlayerUpgradeCost(Gun), p.GetPlayerUpgradeValue(Gun, "topSpeed")));
		p.AddCoins(199);
		// 199 coins is one short: nothing changes and nothing is queued.
		p.BuyCarUpgrade(Gun);
		Assert.Equal((0, 199), (p.GetPlayerUpgradeLevel(Gun), p.Coins));
		Assert.Empty(Events());
		p.AddCoins(1);
		p.BuyCarUpgrade(Gun);
		// Paying 200 leaves 0 coins, level 1, a next cost of 500 and top speed 25.
		Assert.Equal((1, 0, 500, 25f), (p.GetPlayerUpgradeLevel(Gun), p.Coins, p.GetPlayerUpgradeCost(Gun), p.GetPlayerUpgradeValue(Gun, "topSpeed")));
		Assert.Equal(new[] { "bi", "MachineGunCar_1", "200" }, Event(Assert.Single(Events())));
		JSONNode saved = JSON.Parse(PlayerPrefs.GetString("PlayerJSON"))["data"];
		Assert.Equal((0, 1), (saved["coins"].AsInt, saved["carUpgrades"][Gun].AsInt));
	}

	[Fact]
	public void AnUpgradeAtTheLastLevelCostsNothingAndIsRefused() {
		// Level 3 is the last: its cost is 0 and a purchase takes no coins.
		Reset(Profile(5000, 0, 3));
		PlayerProfile p = PlayerProfile.Instance;
		Assert.Equal((0, 27f), (p.GetPlayerUpgradeCost(Gun), p.GetPlayerUpgradeValue(Gun, "topSpeed")));
		p.BuyCarUpgrade(Gun);
		Assert.Equal((3, 5000), (p.GetPlayerUpgradeLevel(Gun), p.Coins));
		Assert.Empty(Events());
	}

	[Fact]
	public void ChangeEventsSavedOnPauseComeBackAsTheyWere() {
		Reset();
		StormApi.Instance.AddChangeEvent("bi", "MachineGunCar_1", "200");
		StormApi.Instance.AddChangeEvent("tce", "1", "0");
		StormApi.Instance.AddChangeEvent("x");
		EngineHost.Frame();
		// The queue is saved on pause, numbered from 1.
		EngineHost.ApplicationPause(true);
		Assert.StartsWith("1,", PlayerPrefs.GetString("ChangeEvents"));
		UnityEngine.Object.Destroy(StormApi.Instance.gameObject);
		// With the singleton cleared, Events builds a new StormApi, whose queue comes from the
		// saved string.
		Set(typeof(StormApi), "instance", null);
		var events = Events();
		Assert.Equal(new[] { 1, 2, 3 }, events.Select(e => e.id));
		Assert.Equal(new[] { "bi", "MachineGunCar_1", "200" }, Event(events[0]));
		Assert.Equal(new[] { "tce", "1", "0" }, Event(events[1]));
		// An event with no arguments comes back as just its type.
		Assert.Equal(new[] { "x" }, Event(events[2]));
	}

	[Fact]
	public void LoginRenumbersQueuedChangeEventsAfterTheServersLastId() {
		using GameRun run = new GameRun();
		IWebProxy proxy = HttpClient.DefaultProxy;
		try {
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + run.port);
			// Saved ids 7, 8 and 9 are sent as 1, 2 and 3, after the server's last id.
			Assert.Equal(new[] { "1: a x", "2: b x", "3: c x" }, SentAfterLogin(run, "7,100,a,x;8,100,b,x;9,100,c,x"));
			// The server's last id is now 3, so four events with gaps in their ids are sent as 4
			// to 7.
			Assert.Equal(new[] { "4: d x", "5: e x", "6: f x", "7: g x" }, SentAfterLogin(run, "4,100,d,x;5,100,e,x;9,100,f,x;12,100,g,x"));
		} finally {
			HttpClient.DefaultProxy = proxy;
		}
	}

	// The change events the server printed as applied after a login with these events saved.
	static string[] SentAfterLogin(GameRun run, string savedEvents) {
		int before = run.Count("change event ");
		// Reset leaves only the given saved events queued.
		Reset(("ChangeEvents", savedEvents));
		StormApi.Instance.PerformLogin();
		// Waits for login, an empty queue and one new server line per saved event, sleeping 10 ms
		// between frames so the HTTP work can progress.
		Until(() => StormApi.Instance.HasLoggedIn && Events().Count == 0 && run.Count("change event ") >= before + savedEvents.Split(';').Length, 1000, 10);
		// Substring(13) drops the "change event " prefix.
		return run.ServerOutput.Split('\n').Where(l => l.StartsWith("change event ")).Skip(before).Select(l => l.Substring(13)).ToArray();
	}

	[Fact]
	public void OsNameIsAllWordsButTheLastAndTheVersionIsTheLast() {
		string os = SystemInfo.operatingSystem;
		CrossPlatformBindings bindings = CrossPlatformManager.Instance;
		Assert.IsType<NoneBindings>(bindings);
		// The last space splits the OS string: "Name 6.1" gives "Name" and "6.1".
		Assert.Equal(os.Substring(0, os.LastIndexOf(' ')), bindings.GetOSName());
		Assert.Equal(os.Substring(os.LastIndexOf(' ') + 1), bindings.GetOSVersion());
	}

	[Fact]
	public void FiveLanesRunFromMinusTwoToTwoAndHoldingRightStopsAtTheLast() {
		Assert.Equal((5, -2, 2), (GameConstants.LaneCount, GameConstants.LaneMin, GameConstants.LaneMax));
		Reset(TutorialDone);
		PlayerCarController player = StartMain();
		Frames(5);
		float maxX = 0;
		// 150 frames, three seconds, of holding right must end at the last lane and never pass it.
		for(int i = 0; i < 150; i++) {
			player.InputRight();
			EngineHost.Frame();
			maxX = Math.Max(maxX, player.transform.position.x);
		}
		Assert.Equal(2, (int)Get(player.Car, "currLane"));
		Assert.InRange(maxX, 1.99f, 2.01f);
		Assert.Equal(2f, player.transform.position.x, 0.01f);
	}

	[Fact]
	public void CheckpointsLieAtZeroThenSpansGrowingByTheMultiplierAndEachSpawnTunesTheTraffic() {
		Reset(TutorialDone);
		PlayerCarController player = StartMain();
		CheckpointManager checkpoints = Controller().GetComponent<CheckpointManager>();
		ObstacleManager traffic = Controller().GetComponent<ObstacleManager>();
		// The first frame's checkpoint has already set these values, overriding the huge ones
		// StartMain set.
		Assert.Equal((14, 2.5f), (traffic.obstacleSpawnSkipMin, traffic.pingpongInterval));
		MoveTo(player, -1);
		Frames(2);
		// Just behind checkpoint 0 there is no refuelling; just past it there is.
		Assert.False(player.IsRefueling);
		MoveTo(player, 0.5f);
		EngineHost.Frame();
		Assert.True(player.IsRefueling);
		MoveTo(player, 125);
		// Halfway to 250 is progress 0.5, so the first span is 250.
		Assert.Equal(0.5f, checkpoints.Progress, 0.01f);
		float top = player.Car.topSpeed;
		// Each crossing raises top speed by 1 and tunes traffic: from 14 and 2.5, crossing 0 gives
		// 11 and 2.2, crossing 250 gives 9 and 2.
		foreach((float before, float after, int skipMin, float interval) in new[] { (249f, 251f, 11, 2.2f), (624f, 626f, 9, 2f) }) {
			MoveTo(player, before);
			Frames(2);
			Assert.Equal(top, player.Car.topSpeed);
			Assert.Equal((skipMin, interval), (traffic.obstacleSpawnSkipMin, traffic.pingpongInterval));
			MoveTo(player, after);
			EngineHost.Frame();
			Assert.Equal(++top, player.Car.topSpeed);
		}
		// The spans grow by 1.5: 250, then 375 to 625, then 562.5, so 625 plus half of 562.5 is
		// again progress 0.5.
		MoveTo(player, 625 + 562.5f / 2);
		Assert.Equal(0.5f, checkpoints.Progress, 0.01f);
	}

	[Fact]
	public void FuelDrainsAndRefillsToItsTargetWhileRefuellingAndLivesKeepTheCarAliveUntilItStops() {
		Reset(TutorialDone);
		PlayerCarController player = StartMain();
		// A traffic car placed on the player hits it at once and costs one life.
		Traffic(0, player.transform.position.x, player.transform.position.z);
		EngineHost.Frame();
		Assert.Equal(player.maxLives - 1, player.Lives);
		float fuel = player.Fuel;
		Frames(50);
		// 50 frames is one second, which drains 1/secsPerFuel.
		Assert.Equal(fuel - 1f / player.secsPerFuel, player.Fuel, 0.0001f);
		player.AddFuel(5);
		// Fuel is capped at 1.
		Assert.Equal(1f, player.Fuel);
		player.AddFuel(-2);
		EngineHost.Frame();
		Assert.False(player.IsAlive);
		// A car with no fuel is dead; this call brings it back alive at 0 fuel and refuelling, and
		// refuelling ends near 0.5.
		player.AddFuel(0.5f, 1f);
		Assert.True(player.IsAlive && player.Fuel == 0);
		Until(() => !player.IsRefueling, 100);
		Assert.Equal(0.5f, player.Fuel, 0.002f);
		player.AddLife(1);
		Assert.Equal(player.maxLives, player.Lives);
		player.Kill();
		Assert.False(player.IsAlive);
		int frames = Until(() => Controller().IsGameOver, 300);
		// Game over comes more than 10 frames after the kill, once the car has stopped.
		Assert.True(frames > 10 && player.Car.CurrentSpeed <= 0);
	}

	[Fact]
	public void TheWeaponIgnoresFireWhileActiveOrCoolingAndIsReadyAfterTheCooldown() {
		Reset(TutorialDone);
		Weapon weapon = StartMain().Weapon;
		Assert.Equal((2f, 8f), (weapon.activeDuration, weapon.cooldownDuration));
		weapon.Fire();
		Frames(50);
		// One second into the two-second burst.
		float left = weapon.ActiveTimer;
		weapon.Fire();
		// Firing while active changes neither the state nor the timer.
		Assert.Equal((true, left), (weapon.IsActive, weapon.ActiveTimer));
		Until(() => !weapon.IsActive, 60);
		weapon.Fire();
		// Firing during the cooldown does nothing.
		Assert.False(weapon.IsActive || weapon.IsReady);
		// The 8 s cooldown is about 400 frames.
		Assert.InRange(Until(() => weapon.IsReady, 450), 395, 405);
		weapon.Fire();
		Assert.True(weapon.IsActive);
	}

	[Fact]
	public void TheTopLevelMachineGunFiresForTheMultiplierAboveHundredFromNineSlots() {
		Reset(TutorialDone, Profile(0, 0, 3));
		var gun = (MachineGunWeapon)StartMain().Weapon;
		// At level 3 the multiplier is 105, the burst 5 s and there are nine start offsets.
		Assert.Equal((105f, 5f, 9), (gun.multiplier, gun.activeDuration, gun.startPositionOffsets.Length));
	}

	[Fact]
	public void APowerUpTakenAgainRestartsItsTimerBlinksOutAtTheEndAndGivesWayToAnother() {
		Reset(TutorialDone);
		PlayerCarController player = StartMain();
		var powerUps = player.GetComponent<PowerUpEffectManager>();
		Func<bool> shown = () => player.renderer.sharedMaterial.shader == player.AdditiveShader;
		powerUps.Activate("StarMode", 4);
		Frames(75);
		// Taking it again 1.5 s in restarts the 4 s timer.
		powerUps.Activate("StarMode", 4);
		int flips = 0;
		bool was = true;
		for(int i = 0; i < 205; i++) {
			EngineHost.Frame();
			bool now = shown();
			// For 95 frames after the restart the effect stays shown; later it must blink at least
			// four times before it ends.
			if(i < 95) Assert.True(now);
			else if(now != was) flips++;
			was = now;
		}
		Assert.True(flips >= 4);
		// At the end the effect, its flag and the trigger collider are all gone.
		Assert.False(shown() || (bool)Get(player, "hasStarMode") || player.collider.isTrigger);
		powerUps.Activate("StarMode", 4);
		EngineHost.Frame();
		powerUps.Activate("Magnet", 4);
		Assert.False(shown() || (bool)Get(player, "hasStarMode"));
		// A Magnet taken during StarMode replaces it at once.
		Assert.IsType<MagnetPowerUpEffect>(Get(powerUps, "currPowerUp"));
	}

	[Fact]
	public void UnderACommaDecimalCultureTheMusicWaitsOutItsPauseAnUnloopedChainEndsOnItsLastClipAndTheDistanceStaysOneField() {
		Reset(TutorialDone);
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			// German culture writes decimals with a comma, which would clash with comma-separated
			// values.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			PlayerCarController player = StartMain();
			GameObject music = new GameObject("Music");
			music.AddComponent<AudioSource>();
			MusicChain chain = music.AddComponent<MusicChain>();
			chain.audioClips = new[] { new AudioClip("a", 1), new AudioClip("b", 1) };
			chain.introSequence = "";
			chain.mainSequence = "0,1.5,1";
			chain.doesSequenceLoop = false;
			EngineHost.TakeSounds();
			Frames(150);
			// Three seconds in, the chain is still playing after its pause.
			Assert.True(music.audio.isPlaying);
			Frames(350);
			// After ten seconds the two clips have played once each and the unlooped chain has
			// stopped.
			Assert.Equal(2, EngineHost.TakeSounds().Count(s => s == "Music"));
			MoveTo(player, 400.5f);
			Frames(5);
			player.Kill();
			Until(() => Controller().IsGameOver, 300);
			ChangeEvent run = Events().Last(e => e.type == "fgce");
			// The run's event must survive a CSV round trip with the same fields, and its distance
			// must parse with the invariant culture.
			Assert.Equal(run.args, new ChangeEvent(run.ToCSV()).args);
			Assert.Equal(player.DistanceTraveled, float.Parse(run.args[1], CultureInfo.InvariantCulture));
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	static Car Traffic(int prefab, float lane, float z) {
		// Spawns traffic prefab number prefab at x = lane and the given z.
		GameObject car = (GameObject)UnityEngine.Object.Instantiate(Controller().GetComponent<ObstacleManager>().obstaclePrefabs[prefab], new Vector3(lane, 0, z), Quaternion.identity);
		return car.GetComponent<Car>();
	}

	[Fact]
	public void ABombBlastReachesTheCarBesideItHoweverTheBombTumbled() {
		Reset(TutorialDone);
		GameVariables.selectedCarPrefabName = "BombCar";
		PlayerCarController player = StartMain();
		Car car = Traffic(0, 0, player.transform.position.z + 40);
		EngineHost.Frame();
		GameObject bomb = ((BombWeapon)player.Weapon).bombPrefab;
		// The bomb lies upside down 1.5 to the side and is destroyed at once; the car must still
		// be exploded within two frames.
		UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(bomb, car.transform.position + new Vector3(1.5f, 0, 0), Quaternion.Euler(180, 0, 0)));
		Frames(2);
		Assert.Same(Get(car, "explodedState"), car.State);
	}

	[Fact]
	public void ACrashSwitchCarRunIntoASlowerCarIsPushedBackAndSwervesOnceItsCrashIsOver() {
		Reset(TutorialDone);
		float z = StartMain().transform.position.z + 40;
		Car stopped = Traffic(0, 0, z + 3), crashSwitch = Traffic(1, 0, z);
		// The front car stands still while the one 3 behind drives at 8.
		stopped.topSpeed = stopped.initSpeed = 0;
		crashSwitch.initSpeed = 8;
		Until(() => crashSwitch.State == Get(crashSwitch, "crashedState"), 50);
		// After the crash it moves with the stopped car and ends at least 1.6 behind it.
		Assert.Equal(stopped.rigidbody.velocity.z, crashSwitch.rigidbody.velocity.z, 0.01f);
		Assert.True(crashSwitch.transform.position.z + 1.6f <= stopped.transform.position.z + 0.01f);
		// Once the crash is over it changes lane within 100 frames.
		Until(() => (int)Get(crashSwitch, "currLane") != 0, 100);
	}

	[Theory]
	[InlineData(400, 600, "NEW CAR\nUNLOCKED!")]
	[InlineData(600, 700, "NEXT UNLOCK\nAT 1500m")]
	[InlineData(1600, 1700, null)]
	public void TheResultsNameTheCarThisRunUnlockedOrTheNextToUnlock(int best, int reached, string banner) {
		Reset(TutorialDone, Profile(0, best, 0));
		PlayerCarController player = StartMain();
		MoveTo(player, reached);
		Frames(5);
		player.Kill();
		Until(() => Controller().IsGameOver, 300);
		// Two more frames let the results screen draw.
		Frames(2);
		Assert.Contains("RESULTS", Texts());
		if(banner == null) Assert.DoesNotContain(Texts(), t => t.Contains("UNLOCK"));
		else Assert.Contains(banner, Texts());
	}

	[Fact]
	public void TheTutorialRunsSectionsInOrderSavesEachAndFailsOnACrashWhereThatIsTheRule() {
		Reset();
		PlayerCarController player = StartMain();
		var hud = (HUDGUIController)Get(Controller(), "hudGUI");
		// The tutorial starts 468 behind zero.
		Assert.Equal(-468f, player.DistanceTraveled, 1f);
		Frames(20);
		Assert.True(hud.disableArrows);
		Assert.Contains("WELCOME, RACER!\nDrive over coins to collect them.", Texts());
		// The welcome section ends near -420 and is saved as progress 0; arrows are then allowed
		// but jump is not.
		Until(() => PlayerProfile.Instance.TutorialProgress == 0, 300);
		Assert.InRange(player.DistanceTraveled, -420f, -419f);
		Assert.False(hud.disableArrows);
		Assert.True(hud.disableJump);
		// Crashing until no lives are left keeps progress at 0 and queues a failure event after
		// the section's event.
		Until(() => player.Lives == 0, 600);
		Assert.Equal(0, PlayerProfile.Instance.TutorialProgress);
		Assert.Equal(new[] { new[] { "tce", "1", "0" }, new[] { "tce", "0", "1" } }, Events().Select(Event));
		// Waits for a new player car, placed back near -420.
		Until(() => !ReferenceEquals(GameObject.FindWithTag("Player").GetComponent<PlayerCarController>(), player), 300);
		Assert.Equal(-420f, GameObject.FindWithTag("Player").transform.position.z, 1f);
	}

	[Fact]
	public void FinishingTheLastTutorialSectionMarksItCompleteAndRestoresTheCar() {
		Reset(("TutorialProgress", 4));
		PlayerCarController player = StartMain();
		// In the last section the top speed is held at 15.
		Assert.Equal(15f, player.Car.topSpeed);
		Until(() => PlayerProfile.Instance.TutorialComplete, 400);
		Assert.Equal(100, PlayerProfile.Instance.TutorialProgress);
		// On completion the top speed and fuel rate return to 24 and 25, and progress is saved as
		// 100.
		Assert.Equal((24f, 25f), (player.Car.topSpeed, player.secsPerFuel));
		Assert.Equal(new[] { new[] { "tce", "1", "5" }, new[] { "tce", "1", "100" } }, Events().Select(Event));
	}
}
