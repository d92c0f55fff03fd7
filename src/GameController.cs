/*
 * Sets up and ends a run: Awake applies configured tuning, builds the player car and creates the
 * HUD, pause and settings screens under the scene's GUI object. Outside the tutorial, Start runs a
 * countdown that holds the car still and only then hooks Pause to the app pause event. GameOver
 * saves the run to the profile and opens the results screen with its totals.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour {
	public Transform playerTransform;
	public GUIText debugText;
	public GameObject hudPrefab, pausePrefab, resultsPrefab, settingsPrefab, countdownPrefab, tutorialPrefab;
	
	internal PauseGUIController pauseGUI;
	internal HUDGUIController hudGUI;
	internal SettingsGUIController settingsGUI;
	internal CountdownGUI countdownGUI;
	private TutorialManager tutorialManager;
	internal PlayerCarController player;

	private float currCheckpointZ;
	private float currCheckpointIncrement;
	private float startDistanceOffset;
	private bool gameOver = false;
	private bool paused = false;
	private bool passedHiScore = false;
	
	public bool IsGameOver {
		get { return gameOver; }
	}
	
	private void Awake() {
		// Runs first so the managers' fields hold configured values before any of their own Start
		// methods, which Unity calls only after every Awake.
		ApplyAppConstants();

		if(!PlayerProfile.Instance.TutorialComplete) {
			// During the tutorial the chosen car is replaced by the configured tutorial car; this
			// happens before the car is built below.
			GameVariables.selectedCarPrefabName = AppConstants.GetString("tutorialCarName");
		}
		
		var pcb = GetComponent<PlayerCarBuilder>();
		player = pcb.BuildPlayerCar();
		
		playerTransform.parent = player.transform;
		Destroy(pcb);
		
		var canvasGUI = GameObject.Find("GUI");
		
		//object for HUD	
		hudGUI = (Instantiate(hudPrefab) as GameObject).GetComponent<HUDGUIController>();
		hudGUI.transform.parent = canvasGUI.transform;
		
		//object for Pause screen
		pauseGUI = (Instantiate(pausePrefab) as GameObject).GetComponent<PauseGUIController>();
		pauseGUI.gameObject.SetActive(false);
		pauseGUI.transform.parent = canvasGUI.transform;

        //object for Settings
        settingsGUI = (Instantiate(settingsPrefab) as GameObject).GetComponent<SettingsGUIController>();
        settingsGUI.gameObject.SetActive(false);
		settingsGUI.transform.parent = canvasGUI.transform;
		// Closing settings reactivates the pause screen, and the pause screen's SETTINGS button
		// opens this one, so the two swap in place.
		settingsGUI.objectToRestoreActive = pauseGUI.gameObject;
        pauseGUI.settingsGUI = settingsGUI.gameObject;

        //object for Countdown
        countdownGUI = (Instantiate(countdownPrefab) as GameObject).GetComponent<CountdownGUI>();
        countdownGUI.gameObject.SetActive(false);

		//disable shoot if disabled multiplier
		if(player.Weapon.multiplier == 0) {
			hudGUI.disableShoot = true;
		}
		
		//load the tutorial controller instead of all this if the player is still in tutorial
		if(!PlayerProfile.Instance.TutorialComplete) {
			// A tutorial manager here makes Start skip the countdown and sends GameOver to the
			// tutorial instead.
			tutorialManager = (Instantiate(tutorialPrefab) as GameObject).GetComponent<TutorialManager>();
		}
		
		//apply gravity settings
		Physics.gravity = new Vector3(0, AppConstants.GetFloat("gravity"), 0);
		
		GameVariables.carsDestroyed = 0;
	}
	
	private void Start() {
		if(tutorialManager == null) {
			StartCoroutine(CountdownCoroutine());
		}
	}

    private void OnDestroy()
    {
		// Unhooks Pause so the app event stops calling this destroyed controller.
		AppEventManager.Instance.OnPause -= this.Pause;
    }

    public void Update()
    {
        // A BestDistance above zero skips the banner when there is no stored best yet, and
        // passedHiScore keeps it to one showing per run.
        if (!gameOver && !passedHiScore && PlayerProfile.Instance.BestDistance > 0 && player.DistanceTraveled > PlayerProfile.Instance.BestDistance)
        {
			SoundFXManager.Instance.Play("InGameBannerMessage");
            hudGUI.ShowBannerMessage("NEW HIGH SCORE!");
            passedHiScore = true;
        }
    }
	
	public void Pause() {
		if(gameOver || paused) return;
		
		paused = true;
		
		// A time scale of zero halts physics and scaled-time waits until Unpause sets it back to
		// 1.
		Time.timeScale = 0f;
		
		hudGUI.gameObject.SetActive(false);
		
		pauseGUI.gameObject.SetActive(true);
	}
	
	public void Unpause() {
		if(!paused) return;
		
		paused = false;
		
		Time.timeScale = 1f;
		pauseGUI.gameObject.SetActive(false);
		hudGUI.gameObject.SetActive(true);
		hudGUI.ResetBlinkFuelBar();
	}
	
	public void GameOver() {
		if(!gameOver) {
			gameOver = true;
			
			if (tutorialManager != null) {
				tutorialManager.GameOver();
				return;
			}
			
			// Stored before the profile's best is updated so the results screen can compare the
			// old best with this run to find a newly reached unlock.
			GameVariables.prevBestDistance = PlayerProfile.Instance.BestDistance;
			
			//update player profile and save it
			PlayerProfile.Instance.AddCoins(player.CoinsCollected);
			
			//set max distance in player profile
			PlayerProfile.Instance.AddBestDistance(player.DistanceTraveled);
			
			//persist from memory to disk
			PlayerProfile.Instance.SaveDown();
			
			//add event to storm
			StormApi.Instance.AddChangeEvent("fgce", new string[]{ 
				GameVariables.selectedCarPrefabName + "_" + PlayerProfile.Instance.GetPlayerUpgradeLevel(GameVariables.selectedCarPrefabName),
				player.DistanceTraveled.ToString(System.Globalization.CultureInfo.InvariantCulture), player.CoinsCollected.ToString(), GameVariables.carsDestroyed.ToString()
			});
			
			// Instantiate runs the results screen's Awake at once but its Start only later, so the
			// fields set below are in place when Start builds the unlock banner from
			// playerDistance.
			var resultsGUI = (Instantiate(resultsPrefab) as GameObject).GetComponent<ResultsGUIController>();
			resultsGUI.playerDistance = player.DistanceTraveled;
			resultsGUI.playerCoins = player.CoinsCollected;
			resultsGUI.playerCarsDestroyed = GameVariables.carsDestroyed;
			// Cleared after copying so the next run starts from zero.
			GameVariables.carsDestroyed = 0;
			
			hudGUI.gameObject.SetActive(false);
		}
	}

    private IEnumerator CountdownCoroutine()
    {
		// Removed first so Pause cannot fire during the countdown and the add at the end never
		// leaves it hooked twice.
		AppEventManager.Instance.OnPause -= this.Pause;

        hudGUI.gameObject.SetActive(false);
		
		Car playerCar = player.GetComponent<Car>();
		
		float origAccel = playerCar.acceleration;
		// Zero acceleration holds the car while the numbers count down; the original value is
		// restored on the final count.
		playerCar.acceleration = 0f;
		
		// Recentres the car on x and y and moves it back by four times its initial speed; for
		// example an initSpeed of 10 moves it back 40 units along z.
		player.transform.position = new Vector3(0, 0, player.transform.position.z - playerCar.initSpeed * 4f);
		
        yield return new WaitForSeconds(1f);
        countdownGUI.gameObject.SetActive(true);

        for (int i = 3; i >= 1; i--)
        {
            countdownGUI.AnimateCountdown(i, 0.5f, 0.5f);
			SoundFXManager.Instance.Play("CountdownCount");
            yield return new WaitForSeconds(1f);
        }

        countdownGUI.AnimateCountdown(0, 0.5f, 0.5f);
        SoundFXManager.Instance.Play("CountdownFinal");
        hudGUI.gameObject.SetActive(true);
		playerCar.acceleration = origAccel;

        yield return new WaitForSeconds(1f);
        countdownGUI.gameObject.SetActive(false);

		AppEventManager.Instance.OnPause += this.Pause;
    }
	
	private void ApplyAppConstants() {
		//obstacle stuffs
		ObstacleManager obsMan = GetComponent<ObstacleManager>();
		AppConstants.SetIfExists("spawnStart", ref obsMan.spawnStart);
		AppConstants.SetIfExists("obstacleSpawnSkipMax", ref obsMan.obstacleSpawnSkipMax);
		AppConstants.SetIfExists("obstacleSpawnSkipMin", ref obsMan.obstacleSpawnSkipMin);
		AppConstants.SetIfExists("pingpongInterval", ref obsMan.pingpongInterval);
		AppConstants.SetIfExists("pingpongOccurPeriod", ref obsMan.pingpongOccurPeriod);
		
		AppConstants.SetIfExists("coinSpawnSkipMax", ref obsMan.coinSpawnSkipMax);
		AppConstants.SetIfExists("coinSpawnSkipMin", ref obsMan.coinSpawnSkipMin);
		AppConstants.SetIfExists("coinStripMax", ref obsMan.coinStripMax);
		AppConstants.SetIfExists("coinStripMin", ref obsMan.coinStripMin);
		AppConstants.SetIfExists("coinsInAirProb", ref obsMan.coinsInAirProb);
		AppConstants.SetIfExists("coinsInAirHeight", ref obsMan.coinsInAirHeight);
		
		AppConstants.SetIfExists("powerupSpawnSkipMax", ref obsMan.powerupSpawnSkipMax);
		AppConstants.SetIfExists("powerupSpawnSkipMin", ref obsMan.powerupSpawnSkipMin);
		
		//ground stuffs
		GroundManager groundMan = GetComponent<GroundManager>();
		AppConstants.SetIfExists("groundSectionMax", ref groundMan.sectionMax);
		AppConstants.SetIfExists("groundSectionMin", ref groundMan.sectionMin);
	}
}
