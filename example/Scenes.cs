// The engine's part of the start program: the scenes, prefab assets and layers the game's scripts look up,
// with only the objects, components and inspector values they read. Art is blank placeholders.
using TouchScript.Gestures;
using UnityEngine;

/// <summary>
/// Builds every scene as a callback registered by name. The prefab assets are made once, in
/// Register, and all scenes share them.
/// </summary>
public static class Scenes {
	/// <summary>
	/// Same port as the server program's default, 8419.
	/// </summary>
	public static string bundleServer = "http://127.0.0.1:8419/";
	static readonly string[] soundNames = { "BombExplosion", "CarCollision", "CarExplosion", "CoinCollect", "CountdownCount",
		"CountdownFinal", "GarageUpgrade", "InGameBannerMessage", "Jump", "PowerupCollect", "ResultsTally", "MachineGunFire" };
	/// <summary>
	/// The number Register gives the layer name "Coin" must equal the layer set on the coin asset.
	/// </summary>
	const int coinLayer = 8;

	static GameObject shadow, explosion, bullet, missile, bomb, coin, starPowerup, invisiblePowerup, magnetPowerup, checkpoint;
	static GameObject randomCar, crashSwitchCar, pingpongCar, tutorialCar, ground1, ground2;
	static GameObject starFx, invisibleFx, magnetFx, crashFx, coinFx, upgradeFx;
	static GameObject hud, pause, results, settings, terms, countdown, tutorial;

	public static void Register() {
		EngineHost.SetLayer("Coin", coinLayer);
		// The scene callbacks read the fields MakeAssets fills, so it must run before any scene is
		// loaded.
		MakeAssets();
		EngineHost.RegisterScene("Setup", () => {
			// Only the Setup and Loader scenes make the sound and music objects.
			SoundObjects();
			GameObject setup = new GameObject("Setup");
			setup.AddComponent<SetFPS>();
			setup.AddComponent<SetGravity>();
			setup.AddComponent<SetupController>();
		});
		EngineHost.RegisterScene("MainMenu", () => {
			Camera();
			GameObject background = new GameObject("Background");
			background.AddComponent<GUITexture>();
			background.AddComponent<FullScreenGUITexture>();
			background.AddComponent<Move>().speed = 0.05f;
			GameObject menu = new GameObject("MainMenu");
			// The settings copy starts hidden and is handed the menu as the object to make active
			// again.
			GameObject settingsObj = Object.Instantiate(settings) as GameObject;
			settingsObj.SetActive(false);
			settingsObj.GetComponent<SettingsGUIController>().objectToRestoreActive = menu;
			menu.AddComponent<MainMenuGUIController>().settingsGUI = settingsObj;
		});
		EngineHost.RegisterScene("Garage", () => {
			GameObject cam = Camera();
			cam.AddComponent<FlickGesture>();
			GameObject cars = new GameObject("Cars");
			GameObject gc = new GameObject("GameController");
			// Tagged so scripts can find the controller by tag. The Main scene tags its controller
			// the same way.
			gc.tag = "GameController";
			gc.AddComponent<GarageGameController>().carsTransform = cars.transform;
			GarageGUIController g = gc.AddComponent<GarageGUIController>();
			g.upgradeFXPrefab = upgradeFx;
			g.coinTexture = Texture("coin");
			g.switchLeftButtonStyle = Style("PREV", 80, 80);
			g.switchRightButtonStyle = Style("NEXT", 80, 80);
			g.startButtonStyle = Style("GO", 200, 100);
			g.titleStyle = Style("title", 400, 100);
			g.lockedLabelStyle = Style("locked", 300, 100);
			g.lockedIconStyle = Style("lockIcon", 64, 64);
		});
		EngineHost.RegisterScene("Preloader", () => {
			new GameObject("Preloader").AddComponent<GamePreloader>();
		});
		EngineHost.RegisterScene("Main", MainScene);
		EngineHost.RegisterScene("Warning", () => {
			new GameObject("Warning").AddComponent<WarningGUIController>();
		});
		EngineHost.RegisterScene("LoginFail", () => {
			new GameObject("LoginFail").AddComponent<LoginFailGUIController>();
		});
		EngineHost.RegisterScene("Loader", () => {
			SoundObjects();
			LoadScene l = new GameObject("Loader").AddComponent<LoadScene>();
			l.baseURL = bundleServer;
			l.bundleURL = "bundles/main.unity3d";
			l.bundleVersionURL = "bundles/version.txt";
		});
	}

	static void MainScene() {
		GameObject gameplay = new GameObject("Gameplay");
		Transform track = new GameObject("Track").transform;
		new GameObject("GUI");
		GameObject rig = new GameObject("PlayerRig");
		GameObject cam = Camera();
		// The camera, spawn point and cleanup point are children of the rig and move with it: the
		// camera sits 3 up and 6 back, spawns happen 80 ahead, and cleanup 10 behind.
		cam.transform.parent = rig.transform;
		cam.transform.localPosition = new Vector3(0, 3, -6);
		Transform spawn = Child(rig, "SpawnPoint", new Vector3(0, 0, 80)).transform;
		Transform cleanup = Child(rig, "CleanupPoint", new Vector3(0, 0, -10)).transform;
		GameObject fps = new GameObject("FPS");
		fps.AddComponent<GUIText>();
		fps.AddComponent<FPSDisplay>();

		GameObject gcObj = new GameObject("GameController");
		gcObj.tag = "GameController";
		GameController gc = gcObj.AddComponent<GameController>();
		gc.playerTransform = rig.transform;
		gc.debugText = fps.GetComponent<GUIText>();
		gc.hudPrefab = hud;
		gc.pausePrefab = pause;
		gc.resultsPrefab = results;
		gc.settingsPrefab = settings;
		gc.countdownPrefab = countdown;
		gc.tutorialPrefab = tutorial;
		PlayerCarBuilder b = gcObj.AddComponent<PlayerCarBuilder>();
		b.starmodeFxPrefab = starFx;
		b.invisibleFxPrefab = invisibleFx;
		b.magnetFxPrefab = magnetFx;
		b.crashFxPrefab = crashFx;
		b.coinCollectFxPrefab = coinFx;
		ObstacleManager om = gcObj.AddComponent<ObstacleManager>();
		om.trackTransform = track;
		om.spawnTransform = spawn;
		om.cleanupTransform = cleanup;
		// Only these two go in obstaclePrefabs. The ping-pong car is given separately, and the
		// tutorial car goes only to the tutorial.
		om.obstaclePrefabs = new GameObject[] { randomCar, crashSwitchCar };
		om.pingpongPrefab = pingpongCar;
		om.coinPrefab = coin;
		om.powerupPrefabs = new GameObject[] { starPowerup, invisiblePowerup, magnetPowerup };
		GroundManager gm = gcObj.AddComponent<GroundManager>();
		gm.trackTransform = track;
		gm.cleanupTransform = cleanup;
		// Six grounds of length 20 cover 120 units, so laid end to end from z -20 they reach z
		// 100, beyond the spawn point at 80.
		gm.groundsNum = 6;
		gm.initPosZ = -20;
		gm.groundPrefabs = new GameObject[] { ground1, ground2 };
		CheckpointManager cm = gcObj.AddComponent<CheckpointManager>();
		cm.trackTransform = track;
		cm.spawnTransform = spawn;
		cm.cleanupTransform = cleanup;
		cm.checkPointPrefab = checkpoint;
	}

	static void SoundObjects() {
		GameObject fx = new GameObject("SoundFXManager");
		fx.AddComponent<SoundFXManager>();
		// Each sound object is a child named after its sound. AudioSource.Play records the game
		// object's name, so these names are what the "sounds:" line shows.
		foreach(string s in soundNames) Child(fx, s, Vector3.zero).AddComponent<AudioSource>().clip = Clip(s, 1);
		GameObject music = new GameObject("BackgroundMusic");
		music.AddComponent<BackgroundMusic>();
		MusicChain chain = music.AddComponent<MusicChain>();
		chain.audioClips = new AudioClip[] { Clip("intro", 8), Clip("loopA", 30), Clip("loopB", 20) };
		chain.introSequence = "0";
		chain.mainSequence = "1,2,1.5";
	}

	static void MakeAssets() {
		shadow = Asset("Shadow");
		Look(shadow);
		shadow.transform.position = new Vector3(0, 0.01f, 0);

		explosion = Effect("Explosion");
		explosion.AddComponent<DestroyByTime>().lifeTime = 1f;
		explosion.AddComponent<Grow>().rate = new Vector3(2, 2, 2);

		bullet = Asset("Bullet");
		bullet.tag = "Weapon";
		bullet.AddComponent<Bullet>();
		Body(bullet, new Vector3(0.2f, 0.2f, 0.5f), true).useGravity = false;

		missile = Asset("Missile");
		missile.tag = "Weapon";
		Body(missile, new Vector3(0.3f, 0.3f, 0.8f), true).useGravity = false;
		missile.AddComponent<ConstantAcceleration>();
		missile.AddComponent<DestroyByTime>().lifeTime = 3f;
		missile.AddComponent<InstantiateOnDestroy>().prefab = explosion;

		GameObject bombBlast = Asset("BombExplosion");
		bombBlast.tag = "Weapon";
		Box(bombBlast, new Vector3(3, 2, 3), true);
		((BoxCollider)bombBlast.collider).center = Vector3.zero;
		// Lifetime and growth rate stay at the components' defaults, unlike the explosion's.
		bombBlast.AddComponent<DestroyByTime>();
		bombBlast.AddComponent<Grow>();
		GameObject bombParticles = Effect("BombParticles");
		bombParticles.AddComponent<DestroyByTime>().lifeTime = 1f;
		bomb = Asset("Bomb");
		bomb.tag = "Weapon";
		Body(bomb, new Vector3(0.4f, 0.4f, 0.4f), true);
		Bomb bo = bomb.AddComponent<Bomb>();
		bo.bombExplosionPrefab = bombBlast;
		bo.bombParticlesPrefab = bombParticles;
		bomb.AddComponent<DestroyByY>().yBound = 0f;

		coin = Asset("Coin");
		coin.tag = "Coin";
		coin.layer = coinLayer;
		Box(coin, new Vector3(0.6f, 0.6f, 0.6f), true);
		coin.AddComponent<Spin>().rotateSpeed = new Vector3(0, 180, 0);
		coin.AddComponent<ObstacleCleanup>();
		Look(Child(coin, "Model", Vector3.zero));
		Look(Child(coin, "ShadowQuad", new Vector3(0, 0.01f, 0)));

		// AddComponent returns the component, so .gameObject gives back the power-up object to
		// keep.
		starPowerup = PowerUp("StarPowerUp").AddComponent<StarModePowerUp>().gameObject;
		invisiblePowerup = PowerUp("InvisiblePowerUp").AddComponent<InvisiblePowerUp>().gameObject;
		magnetPowerup = PowerUp("MagnetPowerUp").AddComponent<MagnetPowerUp>().gameObject;

		checkpoint = Asset("Checkpoint");
		checkpoint.AddComponent<ObstacleCleanup>();
		Look(checkpoint);
		Look(Child(checkpoint, "Sign", new Vector3(0, 3, 0))).AddComponent<CameraFacing>();
		Look(Child(checkpoint, "Lights", new Vector3(0, 4, 0))).AddComponent<Blink>().period = 0.25f;

		randomCar = Traffic("RandomCar");
		randomCar.AddComponent<RandomCarController>();
		crashSwitchCar = Traffic("CrashSwitchCar");
		crashSwitchCar.AddComponent<CrashSwitchCarController>();
		pingpongCar = Traffic("PingpongCar");
		pingpongCar.AddComponent<PingpongCarController>();
		tutorialCar = Traffic("TutorialCar");
		ground1 = Ground("Road");
		ground2 = Ground("RoadMarked");

		starFx = Effect("StarFx");
		invisibleFx = Effect("InvisibleFx");
		magnetFx = Effect("MagnetFx");
		crashFx = Effect("CrashFx");
		coinFx = Effect("CoinFx");
		upgradeFx = Asset("UpgradeFx");
		Child(upgradeFx, "Sparks", Vector3.zero).AddComponent<ParticleSystem>();
		Child(upgradeFx, "Stars", Vector3.zero).AddComponent<ParticleSystem>();

		// Three muzzles sit 0.3 apart across the car, with a shot every 0.1 seconds. At speed 30
		// for 1.5 seconds, a bullet covers 45 units.
		MachineGunWeapon mg = PlayerCar("MachineGunCar").AddComponent<MachineGunWeapon>();
		mg.bulletPrefab = bullet;
		mg.shotSpeed = 30;
		mg.shotLifeTime = 1.5f;
		mg.shotInterval = 0.1f;
		mg.startPositionOffsets = new Vector3[] { new Vector3(-0.3f, 0.5f, 1), new Vector3(0, 0.5f, 1), new Vector3(0.3f, 0.5f, 1) };
		mg.shotPositionVariance = 0.05f;
		// The same name as the MachineGunFire sound object that SoundObjects makes.
		mg.fireAudio = "MachineGunFire";
		MissileWeapon mw = PlayerCar("MissileCar").AddComponent<MissileWeapon>();
		mw.missilePrefab = missile;
		mw.activeDuration = 1f;
		BombWeapon bw = PlayerCar("BombCar").AddComponent<BombWeapon>();
		bw.bombPrefab = bomb;
		bw.activeDuration = 0.2f;

		terms = Asset("Terms");
		terms.AddComponent<TermsGUIController>().closeButtonStyle = Style("CLOSE", 80, 80);
		settings = Asset("Settings");
		SettingsGUIController s = settings.AddComponent<SettingsGUIController>();
		s.tosPrefab = terms;
		s.closeButtonStyle = Style("CLOSE", 80, 80);
		pause = Asset("Pause");
		pause.AddComponent<PauseGUIController>().closeButtonStyle = Style("CLOSE", 80, 80);
		results = Asset("Results");
		ResultsGUIController r = results.AddComponent<ResultsGUIController>();
		r.garageTexture = Texture("GARAGE");
		r.replayTexture = Texture("REPLAY");
		r.coinTexture = Texture("coin");
		r.carIconTexture = Texture("carIcon");
		r.machineGunCarIconTexture = Texture("MachineGunCarIcon");
		r.missileCarIconTexture = Texture("MissileCarIcon");
		r.bombCarIconTexture = Texture("BombCarIcon");
		r.buttonStyle = Style("button", 200, 100);
		r.carUnlockStyle = Style("carUnlock", 400, 120);
		countdown = Asset("Countdown");
		// Index 0 is GO, and index n is the number n.
		countdown.AddComponent<CountdownGUI>().countdownStyles = new GUIStyle[] {
			Style("GO", 300, 150), Style("1", 150, 150), Style("2", 150, 150), Style("3", 150, 150) };
		hud = Asset("HUD");
		HUDGUIController h = hud.AddComponent<HUDGUIController>();
		h.leftButtonStyle = Style("LEFT", 120, 120);
		h.rightButtonStyle = Style("RIGHT", 120, 120);
		h.upButtonStyle = Style("JUMP", 120, 120);
		h.shootButtonStyle = Style("FIRE", 120, 120);
		h.pauseButtonStyle = Style("PAUSE", 80, 80);
		h.statsBGStyle = Style("stats", 300, 100);
		h.hiscoreStyle = Style("hiscore", 150, 50);
		h.mphStyle = Style("mph", 60, 40);
		h.speedStyle = Style("speed", 100, 60);
		h.fuelBarBgStyle = Style("fuelBarBg", 400, 40);
		h.fuelBarStyle = Style("fuelBar", 380, 20);
		// The 380-wide bar with a margin of 10 on each side fills the 400-wide background: 10 +
		// 380 + 10.
		h.fuelBarStyle.margin = new RectOffset(10, 10, 10, 10);
		h.fuelProgStyle = Style("fuelProg", 20, 30);
		h.checkpointMsgStyle = Style("banner", 500, 100);
		tutorial = Asset("Tutorial");
		TutorialManager t = tutorial.AddComponent<TutorialManager>();
		t.carPrefabs = new GameObject[] { tutorialCar };
		t.coinPrefab = coin;
		t.starPowerupPrefab = starPowerup;
		t.invisiblePowerupPrefab = invisiblePowerup;
		t.magnetPowerupPrefab = magnetPowerup;
		t.leftHilightTex = Texture("leftHilight");
		t.rightHilightTex = Texture("rightHilight");
		t.shootHilightTex = Texture("shootHilight");
		t.jumpHilightTex = Texture("jumpHilight");
	}

	static GameObject PlayerCar(string name) {
		GameObject car = Asset(name);
		car.AddComponent<PlayerCarDetail>().carPrefabName = name;
		Body(car, new Vector3(0.8f, 0.6f, 1.6f), false).useGravity = false;
		car.collider.enabled = false;
		Look(car);
		Look(Child(car, "ShadowCar", new Vector3(0, 0.01f, 0)));
		// Registered under Prefabs/Player/ with the same name stored in carPrefabName, so that
		// name also gives the resource path.
		EngineHost.RegisterResource("Prefabs/Player/" + name, car);
		return car;
	}

	/// <summary>
	/// Traffic cars are tagged Obstacle and collide as solid bodies with gravity. Pickups and
	/// weapons are triggers instead.
	/// </summary>
	static GameObject Traffic(string name) {
		GameObject car = Asset(name);
		car.tag = "Obstacle";
		Body(car, new Vector3(0.8f, 0.6f, 1.6f), false);
		Car c = car.AddComponent<Car>();
		c.topSpeed = 8f;
		c.acceleration = 1f;
		car.AddComponent<ObstacleCleanup>();
		Look(car);
		Look(Child(car, "Blinker", new Vector3(0.4f, 0.3f, -0.8f))).AddComponent<CarBlinker>();
		return car;
	}

	/// <summary>
	/// Power-ups are triggers without a Rigidbody. The model floats 0.5 up with an oscillation
	/// amplitude of 0.2.
	/// </summary>
	static GameObject PowerUp(string name) {
		GameObject p = Asset(name);
		Box(p, new Vector3(0.8f, 0.8f, 0.8f), true);
		p.AddComponent<Spin>().rotateSpeed = new Vector3(0, 90, 0);
		p.AddComponent<ObstacleCleanup>();
		p.AddComponent<SimpleQuadShadow>().shadowPrefab = shadow;
		Look(Child(p, "Model", new Vector3(0, 0.5f, 0))).AddComponent<Oscillate>().amp = 0.2f;
		return p;
	}

	static GameObject Ground(string name) {
		GameObject g = Asset(name);
		g.AddComponent<Ground>().groundLength = 20f;
		Look(g);
		return g;
	}

	/// <summary>
	/// An effect is an empty root with a rendered Particles child that holds its ParticleSystem.
	/// </summary>
	static GameObject Effect(string name) {
		GameObject e = Asset(name);
		Look(Child(e, "Particles", Vector3.zero)).AddComponent<ParticleSystem>();
		return e;
	}

	static GameObject Camera() {
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		// Camera.main looks for this tag, so a scene whose camera lacks it has no main camera.
		cam.AddComponent<Camera>();
		return cam;
	}

	static GameObject Asset(string name) {
		return EngineHost.CreateAsset(name);
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition) {
		GameObject c = new GameObject(name);
		c.transform.parent = parent.transform;
		c.transform.localPosition = localPosition;
		return c;
	}

	static GameObject Look(GameObject g) {
		// Each renderer set up here gets its own material, built from the one shader name.
		g.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Custom/Mobile Unlit Color"));
		return g;
	}

	static Rigidbody Body(GameObject g, Vector3 size, bool trigger) {
		Box(g, size, trigger);
		return g.AddComponent<Rigidbody>();
	}

	static void Box(GameObject g, Vector3 size, bool trigger) {
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = size;
		// Raises the box by half its height so its bottom sits at the object's origin: a 0.6-high
		// box spans y 0 to 0.6.
		box.center = new Vector3(0, size.y / 2f, 0);
		box.isTrigger = trigger;
	}

	static GUIStyle Style(string name, float width, float height) {
		GUIStyle s = new GUIStyle();
		s.name = name;
		s.fixedWidth = width;
		s.fixedHeight = height;
		return s;
	}

	static Texture2D Texture(string name) {
		// A 1 by 1 texture, so only its name tells textures apart.
		Texture2D t = new Texture2D(1, 1);
		t.name = name;
		return t;
	}

	static AudioClip Clip(string name, float length) {
		return new AudioClip(name, length);
	}
}
