using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;

/// <summary>
/// Runs the tutorial as a stretch of road laid out before the normal start, one section per JSON
/// entry, with progress saved per section.
/// </summary>
public class TutorialManager : MonoBehaviour 
{
	/// <summary>
	/// Stored as TutorialProgress once done.
	/// </summary>
	public const int TUTORIAL_COMPLETE_MAGIC = 100;
	
	public GameObject[] carPrefabs;
	public GameObject coinPrefab;
	public GameObject starPowerupPrefab;
	public GameObject invisiblePowerupPrefab;
	public GameObject magnetPowerupPrefab;
	public Texture2D leftHilightTex;
	public Texture2D rightHilightTex;
	public Texture2D shootHilightTex;
	public Texture2D jumpHilightTex;
	public GUIStyle msgStyle;
	
	private GameController gc;
	private ObstacleManager obstacleManager;
	private HUDGUIController hudGUI;
	private PlayerCarController player;
	
	private float sw;
	private float sh;
	private Matrix4x4 guiMatrix;
	
	private JSONNode sectionsJSON;
	private float playerOrigAccel;
	private float playerOrigTopSpeed;
	private float playerOrigMileage;
	private float totalDistance;
	
	private int startSectionIdx;
	private int currSectionIdx;
	private float currSectionFinishDist;
	private bool currFailOnCrash;
	private JSONNode currBlinkUIJSON;
	private int currBlinkUIIdx;
	private float currSectionElapsedTime;
	
	// UI Blink variables
	private float blinkUIPeriod;
	
	// Variables corresponding to cars, with a list for each section
	private List<Car>[] sectionCars;
	
	// Hilight variables
	private bool hilightOn;
	private Rect leftButtonRect;
	private Rect rightButtonRect;
	private Rect shootButtonRect;
	private Rect jumpButtonRect;
	private Rect hilightRect;
	private Rect hilightUVRect = GUIUtils.UnitRect;
	private Texture2D hilightTex;
	
	// Message variables
	private string msgText;
	private float msgDelay;
	private float msgDuration;
	
	private bool ending;
	
	void Awake()
	{
		this.sectionsJSON = AppConstants.Get("tutorialSections");

		// Determine last tutorial section played
		this.startSectionIdx = PlayerProfile.Instance.TutorialProgress + 1;
		// Only unplayed sections count, e.g. remaining distances 50, 80 and 70 give totalDistance
		// 200.
		for(int i = this.startSectionIdx; i < this.sectionsJSON.Count; i++)
			this.totalDistance += this.sectionsJSON[i]["distance"].AsFloat;
		
		this.gc = GameObject.FindWithTag("GameController").GetComponent<GameController>();
		this.player = this.gc.player;
		this.hudGUI = this.gc.hudGUI;
		
		// Setup the player at offset location from start
		this.player.transform.position = new Vector3(this.player.transform.position.x, this.player.transform.position.y, this.player.transform.position.z - this.totalDistance);
		
		// Change player acceleration settings
		this.playerOrigTopSpeed = this.player.Car.topSpeed;
		this.playerOrigAccel = this.player.Car.acceleration;
		this.playerOrigMileage = this.player.secsPerFuel;
		this.player.Car.initSpeed = AppConstants.GetFloat("tutorialCarSpeed");
		this.player.Car.topSpeed = AppConstants.GetFloat("tutorialCarSpeed");
		this.player.Car.acceleration = AppConstants.GetFloat("tutorialCarAccel");
		// Infinite seconds per fuel unit means no fuel drain until a section turns it on.
		this.player.secsPerFuel = float.PositiveInfinity;
		
		// Reset ground offset; stop shuffling ground tiles
		this.gc.GetComponent<GroundManager>().initPosZ -= this.totalDistance;
		// Ground moves back by the same distance, and tiles stay fixed so placed obstacles line
		// up.
		this.gc.GetComponent<GroundManager>().Shuffle = false;
	}
	
	// Use this for initialization
	void Start ()
	{
		GUIUtils.GetAutoResizeVariables(ref this.sw, ref this.sh, ref this.guiMatrix);
		
		// Sized for all sections though only those from startSectionIdx are filled; earlier slots
		// stay null.
		this.sectionCars = new List<Car>[this.sectionsJSON.Count];
		
		float zOffset = -this.totalDistance;
		
		// Iterate through each section, instantiate obstacles at the physical location
		for(int i = this.startSectionIdx; i < this.sectionsJSON.Count; i++)
		{
			this.sectionCars[i] = new List<Car>();
			
			// Instantiate obstacles
			for(int j = 0; j < this.sectionsJSON[i]["obstacles"].Count; j++)
			{
				// Cars are created disabled and only start when their section begins.
				this.sectionCars[i].Add(this.InstantiateCar(this.sectionsJSON[i]["obstacles"][j], zOffset));
			}
			
			// Instantiate coins
			for(int j = 0; j < this.sectionsJSON[i]["coins"].Count; j++)
			{
				this.InstantiateCoin(this.sectionsJSON[i]["coins"][j], zOffset);
			}
			
			// Instantiate powerups
			for(int j = 0; j < this.sectionsJSON[i]["powerups"].Count; j++)
			{
				this.InstantiatePowerup(this.sectionsJSON[i]["powerups"][j], zOffset);
			}
			
			// zOffset advances by each section's length, so section item positions are relative to
			// that section's start.
			zOffset += this.sectionsJSON[i]["distance"].AsFloat;
		}
		
		// The first finish distance is the tutorial start, so the first Update begins the first
		// section.
		this.currSectionFinishDist = -this.totalDistance;
		// One before the first section so the increment in Update lands on it.
		this.currSectionIdx = this.startSectionIdx - 1;

		// Store the UI hilight blink period
		this.blinkUIPeriod = AppConstants.GetFloat("tutorialUIBlinkPeriod");
		
		this.leftButtonRect = new Rect(
			0.0f,
			this.sh - this.hudGUI.leftButtonStyle.fixedHeight,
			this.hudGUI.leftButtonStyle.fixedWidth,
			this.hudGUI.leftButtonStyle.fixedHeight);
		this.rightButtonRect = new Rect(
			this.sw - this.hudGUI.rightButtonStyle.fixedWidth,
			this.sh - this.hudGUI.rightButtonStyle.fixedHeight, 
			this.hudGUI.rightButtonStyle.fixedWidth, 
			this.hudGUI.rightButtonStyle.fixedHeight);
		this.shootButtonRect = new Rect(
			0.0f,
			this.sh - this.hudGUI.leftButtonStyle.fixedHeight - this.hudGUI.shootButtonStyle.fixedHeight,
			this.hudGUI.shootButtonStyle.fixedWidth,
			this.hudGUI.shootButtonStyle.fixedHeight);
		this.jumpButtonRect = new Rect(
			this.sw - this.hudGUI.upButtonStyle.fixedWidth,
			this.sh - this.hudGUI.rightButtonStyle.fixedHeight - this.hudGUI.upButtonStyle.fixedHeight,
			this.hudGUI.upButtonStyle.fixedWidth,
			this.hudGUI.upButtonStyle.fixedHeight);
	}
	
	// Update is called once per frame
	void Update()
	{
		// Check completion of tutorial sections based on passing distance
		if(this.player.DistanceTraveled > this.currSectionFinishDist)
		{
			// Unless tutorial just started, which is treated as a section already finished
			if(this.currSectionIdx >= this.startSectionIdx)
				this.EndSection(this.currSectionIdx);
			
			// Only one section boundary is handled per frame, even if the player passes several.
			this.currSectionIdx++;
			
			// If not past last section
			if(this.currSectionIdx < this.sectionsJSON.Count)
				this.StartSection(this.currSectionIdx);
			else
				this.FinishTutorial();
		}
		
		// Check whether player has crashed (if on crash failure enabled for this section)
		if(this.currFailOnCrash && this.player.Car.currState == this.player.Car.crashedState)
		{
			// ending keeps this from repeating every frame while the car stays crashed.
			this.FailTutorial(this.currSectionIdx);
		}

		// Update the message timer
		if(this.msgDelay > 0.0f)
		{
			this.msgDelay -= Time.deltaTime;
		}
		else if(this.msgDuration > 0.0f)
		{
			this.msgDuration -= Time.deltaTime;
		}
		
		// Blink UI elements that need it
		this.currSectionElapsedTime += Time.deltaTime;
		if(this.currBlinkUIJSON != null && this.currBlinkUIIdx < this.currBlinkUIJSON.Count &&
			this.currSectionElapsedTime > this.currBlinkUIJSON[this.currBlinkUIIdx]["start"].AsFloat)
		{
			// Each blink entry fires once when its start time passes; entries should be sorted by
			// start, since a later one blocks those after it.
			this.StartCoroutine(this.BlinkUICoroutine(this.currBlinkUIJSON[this.currBlinkUIIdx]["name"].Value,
				this.currBlinkUIJSON[this.currBlinkUIIdx]["duration"].AsFloat));
			this.currBlinkUIIdx++;
		}
	}
	
	void OnGUI()
	{
		GUI.matrix = this.guiMatrix;
		
		// Draw the appropriate message for this tutorial section
		if(this.msgDelay <= 0.0f && this.msgDuration > 0.0f)
		{
			GUILayout.BeginArea(new Rect(0, 0, this.sw, this.sh));
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(this.msgText, this.msgStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndArea();
		}
		
		// Draw the appropriate UI hilight near the end of the repaint cycle so it stands out
		if(this.hilightOn && Event.current.type.Equals(EventType.Repaint))
			GUI.DrawTextureWithTexCoords(this.hilightRect, this.hilightTex, this.hilightUVRect);
	}
	
	private void EndSection(int sectionId)
	{
		// Custom event will capture the successful previous section
		StormApi.Instance.AddChangeEvent("tce", new string[] { "1", sectionId.ToString() });
		
		// Update player's tutorial progress
		PlayerProfile.Instance.TutorialProgress = sectionId;
	}
	
	private void StartSection(int sectionId)
	{
		JSONNode sectionJSON = this.sectionsJSON[sectionId];
		this.currSectionFinishDist += sectionJSON["distance"].AsFloat;
		this.currFailOnCrash = sectionJSON["failOnCrash"].AsBool;
		
		// Depending on conditions, disable certain UI elements
		this.hudGUI.disableArrows = false;
		this.hudGUI.disableJump = false;
		this.hudGUI.disableShoot = false;
		this.hudGUI.disableFuel = false;
		
		for(int i = 0; i < sectionJSON["disabledUIs"].Count; i++)
		{
			string uiName = sectionJSON["disabledUIs"][i];
			switch(uiName) 
			{
				case "arrows":
					this.hudGUI.disableArrows = true;
					break;
				case "jump":
					this.hudGUI.disableJump = true;
					break;
				case "shoot":
					this.hudGUI.disableShoot = true;
					break;
				case "fuel":
					this.hudGUI.disableFuel = true;
					break;
				default:
					break;
			}
		}
		
		// Refuel at each section start, so fuel drain is measured per section.
		this.player.AddFuel(1.0f);
		if(this.hudGUI.disableFuel)
		{
			this.player.secsPerFuel = float.PositiveInfinity;
		}
		else
		{
			this.player.secsPerFuel = AppConstants.GetFloat("tutorialCarMileage");
		}
		
		this.msgText = sectionJSON["message"].Value;
		this.msgDelay = sectionJSON["messageDelay"].AsFloat;
		this.msgDuration = sectionJSON["messageDuration"].AsFloat;
		this.currBlinkUIJSON = sectionJSON["blinkUIs"];
		this.currBlinkUIIdx = 0;
		this.currSectionElapsedTime = 0.0f;
		
		foreach(Car car in this.sectionCars[sectionId])
			car.enabled = true;
	}
	
	private void FinishTutorial()
	{
		// ending stops finish or failure from running twice.
		if(this.ending) return;
		this.ending = true;
		
		// Change player settings back
		this.player.Car.acceleration = this.playerOrigAccel;
		this.player.Car.topSpeed = this.playerOrigTopSpeed;
		this.player.secsPerFuel = this.playerOrigMileage;
		
		// Enable only the UI elements we require
		this.hudGUI.disableArrows = false;
		this.hudGUI.disableJump = false;
		this.hudGUI.disableShoot = false;
		this.hudGUI.disableFuel = false;
		// Shooting stays off for a player with a zero weapon multiplier.
		if(this.player.Weapon.multiplier == 0.0f)
			this.hudGUI.disableShoot = true;
		
		// Mark player as complete tutorial
		PlayerProfile.Instance.TutorialProgress = TUTORIAL_COMPLETE_MAGIC;
		
		// Custom event indicating successful tutorial completion
		StormApi.Instance.AddChangeEvent("tce", new string[] { "1", TUTORIAL_COMPLETE_MAGIC.ToString() });
		
		// Restart the game in regular play mode
		AppEventManager.Instance.OnPause += gc.Pause;
		this.gc.GetComponent<GroundManager>().Shuffle = true;
		// Destroying the manager ends tutorial control; the game carries on in the same scene.
		Destroy(this.gameObject);
	}
	
	private void FailTutorial(int sectionId)
	{
		if(this.ending) return;
		this.ending = true;
		
		// Custom event indicating failure of this section
		StormApi.Instance.AddChangeEvent("tce", new string[] { "0", sectionId.ToString() });
		
		// Kill the player
		this.player.Kill();
	}
	
	public void GameOver()
	{
		// Reloading the scene restarts from the saved TutorialProgress.
		Application.LoadLevel(Application.loadedLevel);
	}
	
	
	private Car InstantiateCar(JSONNode obstacleJSON, float originZ) 
	{
		// Instantiate the car 
		GameObject g = Instantiate(carPrefabs[Random.Range(0, carPrefabs.Length)]) as GameObject;
		
		// Set the position of the car
		Vector3 pos = Vector3.zero;
		// Missing coordinates default to zero; y is always zero.
		pos.x = obstacleJSON["position"]["x"] == null ? 0.0f : obstacleJSON["position"]["x"].AsFloat;
		pos.z = (obstacleJSON["position"]["z"] == null ? 0.0f : obstacleJSON["position"]["z"].AsFloat) + originZ;
		g.transform.position = pos;
		
		// Setup the obstacle car's parameters
		Car car = g.GetComponent<Car>();
		car.initSpeed = obstacleJSON["speed"].AsFloat;
		car.acceleration = 0.0f;
		// Zero acceleration with a low top speed keeps obstacle cars near their configured initial
		// speed.
		car.topSpeed = 1.0f;
		car.enabled = false;
		return car;
	}
	
	private GameObject InstantiateCoin(JSONNode posJSON, float originZ)
	{
		// Instantiate the coin
		GameObject g = Instantiate(this.coinPrefab) as GameObject;
		
		// Set the position of the coin
		Vector3 pos = Vector3.zero;
		pos.x = posJSON["x"] == null ? 0.0f : posJSON["x"].AsFloat;
		pos.z = (posJSON["z"] == null ? 0.0f : posJSON["z"].AsFloat) + originZ;
		g.transform.position = pos;
		
		return g;
	}
	
	private GameObject InstantiatePowerup(JSONNode powerupJSON, float originZ)
	{
		// Determine the powerup prefab
		GameObject prefab = null;
		// An unknown type leaves prefab null and Instantiate fails.
		switch((string)powerupJSON["type"])
		{
			case "star":
				prefab = this.starPowerupPrefab;
				break;
			case "invisible":
				prefab = this.invisiblePowerupPrefab;
				break;
			case "magnet":
				prefab = this.magnetPowerupPrefab;
				break;
			default:
				break;
		}
		
		// Instantiate the powerup
		GameObject g = Instantiate(prefab) as GameObject;
		
		// Set the position of the powerup
		Vector3 pos = Vector3.zero;
		pos.x = powerupJSON["position"]["x"] == null ? 0.0f : powerupJSON["position"]["x"].AsFloat;
		pos.z = (powerupJSON["position"]["z"] == null ? 0.0f : powerupJSON["position"]["z"].AsFloat) + originZ;
		g.transform.position = pos;
		
		return g;		
	}
	
	private IEnumerator BlinkUICoroutine(string name, float duration)
	{
		// First determine which UI element to hilight
		switch(name) 
		{
			case "left":
				this.hilightRect = this.leftButtonRect;
				this.hilightTex = this.leftHilightTex;
				break;
			case "right":
				this.hilightRect = this.rightButtonRect;
				this.hilightTex = this.rightHilightTex;
				break;
			case "jump":
				this.hilightRect = this.jumpButtonRect;
				this.hilightTex = this.jumpHilightTex;
				break;
			case "shoot":
				this.hilightRect = this.shootButtonRect;
				this.hilightTex = this.shootHilightTex;
				break;
		}
		
		// Toggle the hilight every blink period until the duration runs out
		while(duration > 0.0f)
		{
			duration -= Time.deltaTime;
			// Flips between on and off every blinkUIPeriod; a new blink overwrites the rectangle
			// and texture of any still running.
			this.hilightOn = (Mathf.FloorToInt(duration / this.blinkUIPeriod) % 2) > 0;
			yield return null;
		}
	}
}
