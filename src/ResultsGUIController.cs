/*
 * Shows end-of-run totals, counting them up from zero over tallyDuration, with buttons to the
 * garage or a replay and a banner about car unlocks. The game controller sets the three totals
 * after instantiating it; Start then chooses the banner from carsData unlock scores, comparing the
 * best distance before the run with this run's distance, and Update refreshes the text that OnGUI
 * draws.
 */
using UnityEngine;

public class ResultsGUIController : MonoBehaviour {
	public Texture coinTexture;
	public Texture carIconTexture;
	public Texture garageTexture, replayTexture;
	public Texture2D machineGunCarIconTexture, missileCarIconTexture, bombCarIconTexture;
	public float tallyDuration = 1f;
	public float dialogWidth = 600, dialogHeight = 400;
	public float playerDistance = 99999f;
	public int playerCoins = 9999;
	public int playerCarsDestroyed = 999;
	public GUIStyle rowStyle;
	public GUIStyle rightLabelStyle, leftLableStyle, lastRightLabelStyle, lastLeftLabelStyle;
	public GUIStyle buttonStyle;
	public GUIStyle titleStyle;
	public GUIStyle carUnlockStyle, carUnlockIconStyle, carUnlockBurstStyle;
	
	private float tallyTimer = 0f;
	private string distanceText, coinsText, carsDestroyedText;
	private bool showCarUnlockBanner;
	private string carUnlockText;
	private bool carUnlockShowBurst;
	private float sw, sh;
	private Matrix4x4 guiMatrix;
	
	private void Start() {
		GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);
		SoundFXManager.Instance.Play("ResultsTally");
		
		SetupCarUnlockedBanner();
	}

    private void Update()
    {
        if (tallyTimer < tallyDuration)
        {
            // Fraction of the tally elapsed; with tallyDuration 1, 0.5 seconds in and a distance
            // of 1234.6, the text shows 617 m.
            float val = tallyTimer / tallyDuration;
            // The trailing 0 in the format keeps a zero value printed as 0 rather than as an empty
            // string.
            distanceText = ((int)(val * playerDistance)).ToString("#,###,##0") + " m";
            coinsText = ((int)(val * playerCoins)).ToString("#,##0");
			carsDestroyedText = ((int)(val * playerCarsDestroyed)).ToString("#,##0");

            tallyTimer += Time.deltaTime;
        }
        else
        {
            // Once the timer passes the duration the exact totals are shown, so the last partial
            // frame never leaves a rounded-down figure.
            distanceText = ((int)playerDistance).ToString("#,###,##0") + " m";
            coinsText = playerCoins.ToString("#,##0");
			carsDestroyedText = playerCarsDestroyed.ToString("#,##0");
        }
    }
	
	private void OnGUI() {
		GUI.matrix = guiMatrix;
		
		GUI.Label(new Rect(0, 0, titleStyle.fixedWidth, titleStyle.fixedHeight), "RESULTS", titleStyle);
		
		GUILayout.BeginArea(new Rect((sw - dialogWidth) / 2, (sh - dialogHeight) / 2, dialogWidth, dialogHeight));
		GUILayout.BeginHorizontal(rowStyle);
		GUILayout.Label("CARS DESTROYED", rightLabelStyle);
        GUILayout.Label(carsDestroyedText, leftLableStyle);
		GUILayout.Label(carIconTexture, GUILayout.Width(54), GUILayout.Height(54));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal(rowStyle);
		GUILayout.Label("COINS", rightLabelStyle);
        GUILayout.Label(coinsText, leftLableStyle);
		GUILayout.Label(coinTexture, GUILayout.Width(54), GUILayout.Height(54));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal(rowStyle);
		GUILayout.Label("DISTANCE", lastRightLabelStyle);
        GUILayout.Label(distanceText, lastLeftLabelStyle);
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
		
		if (GUI.Button(new Rect(0f, sh-buttonStyle.fixedHeight, buttonStyle.fixedWidth, buttonStyle.fixedHeight), garageTexture, buttonStyle)) {
			Application.LoadLevel("Garage");
		}

		if(GUI.Button(new Rect(sw - buttonStyle.fixedWidth, sh - buttonStyle.fixedHeight, buttonStyle.fixedWidth, buttonStyle.fixedHeight), replayTexture, buttonStyle)) {
			Application.LoadLevel(Application.loadedLevel);
		}
		
		// Drawn only on Repaint events, since the banner has no controls that need the layout or
		// input passes.
		if(showCarUnlockBanner && Event.current.type.Equals(EventType.Repaint)) {
			// Centres the banner horizontally and lifts it above the bottom edge by its height
			// plus bottom margin; the burst, label and icon share this rect.
			Rect newMargin = new Rect((sw - carUnlockStyle.fixedWidth) / 2, sh - carUnlockStyle.fixedHeight - carUnlockStyle.margin.bottom, carUnlockStyle.fixedWidth, carUnlockStyle.fixedHeight); 

			if(carUnlockShowBurst) GUIUtils.DrawTexture(carUnlockBurstStyle, newMargin, 0f, 0f);
			GUI.Label(newMargin, carUnlockText, carUnlockStyle);
			GUIUtils.DrawTexture(carUnlockIconStyle, newMargin, 0f, 0f);
		}
	}
	
	/// <summary>
	/// Returns the car with the highest unlock score not above score; scores of zero or less never
	/// win because the comparison starts at 0, so below every threshold the result is null.
	/// </summary>
	private string GetLastUnlockedCar(float score) {
		float lastUnlockScore = 0f;
		string lastUnlockCar = null;
		
		foreach(string carName in ((SimpleJSON.JSONClass)AppConstants.Get("carsData")).Keys) {
			float unlockScore = AppConstants.Get("carsData")[carName]["unlockScore"].AsFloat;

			if(score >= unlockScore && unlockScore > lastUnlockScore) {
				lastUnlockScore = unlockScore;
				lastUnlockCar = carName;
			}
		}
		
		return lastUnlockCar;
	}
	
	/// <summary>
	/// Returns the car with the lowest unlock score strictly above score, or null when every score
	/// is reached.
	/// </summary>
	private string GetNextUnlockedCar(float score) {
		float nextUnlockScore = float.PositiveInfinity;
		string nextUnlockCar = null;
		
		foreach(string carName in ((SimpleJSON.JSONClass)AppConstants.Get("carsData")).Keys) {
			float unlockScore = AppConstants.Get("carsData")[carName]["unlockScore"].AsFloat;

			if(score < unlockScore && unlockScore < nextUnlockScore) {
				nextUnlockScore = unlockScore;
				nextUnlockCar = carName;
			}
		}
		
		return nextUnlockCar;
	}
	
	/// <summary>
	/// Unknown names, including null, fall to the default and give no icon.
	/// </summary>
	private Texture2D GetCarIconTexture(string name) {
		switch (name) {
		case "MachineGunCar":
			return machineGunCarIconTexture;
		case "MissileCar":
			return missileCarIconTexture;
		case "BombCar":
			return bombCarIconTexture;
		default:
			return null;
		}
	}
	
	private void SetupCarUnlockedBanner() {
		showCarUnlockBanner = true;

		// Example: unlocks at 500 and 2000, a previous best of 400 and this run at 600 give last
		// null and current the 500 car, so the new-car banner with a burst is shown.
		if(playerDistance > GameVariables.prevBestDistance) {
			string last = GetLastUnlockedCar(GameVariables.prevBestDistance);
			string current = GetLastUnlockedCar(playerDistance);
			
			if(current != last) {
				carUnlockIconStyle.normal.background = GetCarIconTexture(current);
				carUnlockText = "NEW CAR\nUNLOCKED!";
				carUnlockShowBurst = true;
				return;
			}
		}
	
		// Otherwise the banner points at the next unlock beyond the profile's best, which the game
		// controller has already raised to include this run.
		string next = GetNextUnlockedCar(PlayerProfile.Instance.BestDistance);
		
		// When every car is already reached there is nothing to show, so the banner is hidden.
		if(next == null) {
			showCarUnlockBanner = false;
			return;
		}
		
		carUnlockIconStyle.normal.background = GetCarIconTexture(next);
		carUnlockText = "NEXT UNLOCK\nAT " + AppConstants.Get("carsData")[next]["unlockScore"].Value + "m";
		carUnlockShowBurst = false;
	}
}
