/*
 * Assembles the player car at run time by loading the saved car prefab and adding the driving,
 * control and powerup components. It fills their settings from shared constants and from the car's
 * current upgrade level in the player profile. It then enables the car at the origin under the
 * Gameplay object and returns its controller.
 */
using UnityEngine;

public class PlayerCarBuilder : MonoBehaviour {

	public GameObject starmodeFxPrefab;
	public GameObject invisibleFxPrefab;
	public GameObject magnetFxPrefab;
	public GameObject crashFxPrefab;
	public GameObject coinCollectFxPrefab;

	public PlayerCarController BuildPlayerCar() {

		// loads, instantiates player car prefab
		Object carPrefab = Resources.Load("Prefabs/Player/" + GameVariables.selectedCarPrefabName);
		// check if there is a previous car saved
		if (carPrefab == null) {
			// new player starts off with MachineGun car
			carPrefab = Resources.Load("Prefabs/Player/MachineGunCar");
			// update profile with new selection
			GameVariables.selectedCarPrefabName = "MachineGunCar";
		}
		GameObject player = Instantiate(carPrefab)as GameObject;
		player.tag = "Player";
		// Car is added before PlayerCarController because the controller's Awake, run during
		// AddComponent, looks up Car; Weapon must already be on the prefab.
		Car carScript = player.AddComponent<Car>();
		PlayerCarController playerController = player.AddComponent<PlayerCarController>();
		playerController.crashPrefab = crashFxPrefab;
		playerController.coinCollectPrefab = coinCollectFxPrefab;

		PowerUpEffectManager puManager = player.AddComponent<PowerUpEffectManager>();
		puManager.Register("StarMode", new StarModePowerUpEffect(starmodeFxPrefab));
		puManager.Register("Invisible", new InvisiblePowerUpEffect(invisibleFxPrefab));
		puManager.Register("Magnet", new MagnetPowerUpEffect(magnetFxPrefab));

		carScript.jumpHeight = AppConstants.GetFloat("jumpHeight");
		carScript.initSpeed = AppConstants.GetFloat("initSpeed");
		carScript.deceleration = AppConstants.GetFloat("deceleration");
		playerController.blinkTime = AppConstants.GetFloat("crashBlinkDuration");
		playerController.crashSlow = AppConstants.GetFloat("crashSlow");
			
		// Upgrade values are read at the car's current level from the cars data; the controller's
		// Start reads maxLives and initFuel after these assignments.
		carScript.topSpeed = PlayerProfile.Instance.GetPlayerUpgradeValue(GameVariables.selectedCarPrefabName, "topSpeed");
		carScript.acceleration = PlayerProfile.Instance.GetPlayerUpgradeValue(GameVariables.selectedCarPrefabName, "acceleration");
		carScript.switchSpeed = PlayerProfile.Instance.GetPlayerUpgradeValue(GameVariables.selectedCarPrefabName, "turnSpeed");
		playerController.secsPerFuel = PlayerProfile.Instance.GetPlayerUpgradeValue(GameVariables.selectedCarPrefabName, "secsPerFuel");
		playerController.maxLives = (int)PlayerProfile.Instance.GetPlayerUpgradeValue(GameVariables.selectedCarPrefabName, "lives");

		Weapon weaponScript = player.GetComponent<Weapon>();
		weaponScript.multiplier = PlayerProfile.Instance.GetPlayerUpgradeValue(GameVariables.selectedCarPrefabName, "weaponValue");
		weaponScript.cooldownDuration = PlayerProfile.Instance.GetPlayerUpgradeValue(GameVariables.selectedCarPrefabName, "weaponCooldown");

		// Gives six seconds of fuel: the controller drains 1/secsPerFuel per second, so
		// secsPerFuel 50 yields initFuel 0.12 drained at 0.02 per second.
		playerController.initFuel = 6 / playerController.secsPerFuel;

		// enable physics
		player.collider.enabled = true;
		carScript.enabled = true;
		playerController.enabled = true;
		player.transform.position = Vector3.zero;
		player.transform.rotation = Quaternion.identity;
		player.transform.parent = GameObject.Find("Gameplay").transform;

		return playerController;
	}
}
