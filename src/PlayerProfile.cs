using UnityEngine;
using SimpleJSON;

/// <summary>
/// Lazily created singleton. It keeps coins, best distance and per-car upgrade levels in one JSON
/// string under the PlayerPrefs key "PlayerJSON".
/// </summary>
public class PlayerProfile {

	private static PlayerProfile instance = null;

	private JSONNode json;
	private int coins;
	private float bestDistance;
	private JSONNode playerUpgradeLevels;
	private JSONNode carsDataJson;

	private PlayerProfile() {
		LoadUp();
		// Car data is read again after every successful login.
		StormApi.OnLoginSuccess += LoadCarUpgradesData;
	}

	public static PlayerProfile Instance {
		get {
			if (instance == null) {
				instance = new PlayerProfile();
			}
			return instance;
		}
	}

	void LoadCarUpgradesData() {
		carsDataJson = AppConstants.Get("carsData");
	}

	void LoadUp() {
		LoadCarUpgradesData();

		// if not previously saved, create new player profile using default
		if (!PlayerPrefs.HasKey("PlayerJSON")) {
			// load default json
			json = JSON.Parse( (Resources.Load("JSON/PlayerProfileDefault")as TextAsset).text);
			// initialize player upgrade levels to 0
			foreach (string carName in ((JSONClass)carsDataJson).Keys) {
				// Every car in carsData starts at level 0.
				json["data"]["carUpgrades"][carName].AsInt = 0;
			}

			// Saves first, so a new profile is read back below through the same path as a stored
			// one.
			SaveDown();
		}

		// loads from json
		json = JSON.Parse(PlayerPrefs.GetString("PlayerJSON"));		// saved json
		coins = json["data"]["coins"].AsInt;
		bestDistance = json["data"]["bestDistance"].AsFloat;
		playerUpgradeLevels = json["data"]["carUpgrades"];
	}

	public void SaveDown() {
		PlayerPrefs.SetString("PlayerJSON", json.ToString());
	}

	/***** player metrics *****/
	public int Coins {
		get {
			return coins;
		}
	}

	public void AddCoins(int c) {
		// Changes memory and the JSON only. It is persisted on the next SaveDown.
		coins += c;
		// update json
		json["data"]["coins"].AsInt = coins;
	}

	public float BestDistance {
		get {
			return bestDistance;
		}
	}

	public void AddBestDistance(float dist) {
		// Keeps the larger distance. Like AddCoins, it is not saved here.
		bestDistance = Mathf.Max(bestDistance, dist);
		// update json
		json["data"]["bestDistance"].AsFloat = bestDistance;
	}

	/***** upgrades *****/
	public int GetPlayerUpgradeLevel(string carName) {
		return playerUpgradeLevels[carName].AsInt;
	}

	// returns upgrade cost that will level the player up to level+1 from current
	public int GetPlayerUpgradeCost(string carName) {
		// Returns 0 when the car is already at its last level.
		return GetUpgradeCost(carName, GetPlayerUpgradeLevel(carName)+1);
	}

	public float GetPlayerUpgradeValue(string carName, string upgradeName) {
		// The stored level must exist in the car's levels list.
		return carsDataJson[carName]["levels"][playerUpgradeLevels[carName].AsInt][upgradeName].AsFloat;
	}

	public int GetUpgradeCost(string carName, int level) {
		JSONNode lvlsData = carsDataJson[carName]["levels"];
		if (level < lvlsData.Count)
			return lvlsData[level]["cost"].AsInt;
		// zero if trying to find on undefined level
		return 0;
	}

	public float GetUpgradeValue(string carName, int level, string upgradeName) {
		JSONNode lvlsData = carsDataJson[carName]["levels"];
		if (level < lvlsData.Count)
			return lvlsData[level][upgradeName].AsFloat;
		// zero if trying to find on undefined level
		return 0;
	}

	// upgrades player to next level if coins suffice
	public void BuyCarUpgrade(string carName) {
		// The last level is Count - 1. Four levels give 0 to 3.
		int currLevel = playerUpgradeLevels[carName].AsInt;
		// check if already reached max level
		if (currLevel >= carsDataJson[carName]["levels"].Count-1)
			return;
		
		int cost = carsDataJson[carName]["levels"][currLevel+1]["cost"].AsInt;
		// check if player can afford buying
		if (coins < cost)
			return;

		// upgrade success
		currLevel++;	// level up player's upgrade
		playerUpgradeLevels[carName].AsInt = currLevel;	// update json
		coins -= cost;	// pay for the upgrade

		// update json
		json["data"]["coins"].AsInt = coins;

		StormApi.Instance.AddChangeEvent("bi", new string[] {(carName + "_" + currLevel), cost.ToString()});

		// save modifications to player data
		SaveDown();
	}

	/***** Tutorial *****/
	public bool TutorialComplete {
		get {
			// -1 when never set. TUTORIAL_COMPLETE_MAGIC or more counts as complete.
			return PlayerPrefs.GetInt("TutorialProgress", -1) >= TutorialManager.TUTORIAL_COMPLETE_MAGIC;
		}
	}

	public int TutorialProgress {
		get {
			return PlayerPrefs.GetInt("TutorialProgress", -1);
		}
		set {
			PlayerPrefs.SetInt("TutorialProgress", value);
		}
	}
}
