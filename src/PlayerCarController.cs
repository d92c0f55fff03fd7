/*
 * Drives the player's run state on top of Car and Weapon. It turns lane, jump and fire input into
 * car actions and tracks lives, coins and a fuel level between 0 and 1 that drains over time. Once
 * the car is no longer alive and has braked to a stop, it ends the game through the
 * GameController. A collision costs a life, clears powerups, slows the car and starts a blinking
 * period during which the collider is a trigger. Fuel can be topped up at once or refilled
 * gradually, and refilling keeps the car alive even at zero fuel.
 */
using UnityEngine;
using System.Collections;

public class PlayerCarController : MonoBehaviour {

	public int maxLives = 3;
	public float initFuel;
	public float secsPerFuel = 50f;
	public float blinkTime = 3f;
	public float blinkFreq = 0.1f;
	public float crashSlow = 0.75f;
	public GameObject coinCollectPrefab;
	public GameObject crashPrefab;

	internal CarStates.SwitchLaneDirection switchLaneInput;
	internal bool hasStarMode;

	private Car car;
	private Weapon weapon;
	private PowerUpEffectManager powerupManager;
	private ParticleSystem coinCollectFX;
	private ParticleSystem crashFX;
	private GameController gc;

	private int lives;
	private float fuel;
	private bool isRefueling;
	private int coinsCollected;

	private Renderer[] renderers;
	private Shader defaultShader, alphaShader, additiveShader;

	public float DistanceTraveled {
		get {
			return transform.position.z;
		}
	}

	public int CoinsCollected {
		get {
			return coinsCollected;
		}
	}

	public int Lives {
		get {
			return lives;
		}
	}

	public float Fuel {
		get {
			return fuel;
		}
	}

	public bool IsRefueling {
		get {
			return isRefueling;
		}
	}

	public bool IsAlive {
		get {
			// Alive needs at least one life and either fuel above 0 or a refill in progress.
			return (isRefueling || fuel > 0) && lives > 0;
		}
	}

	public Car Car {
		get {
			return car;
		}
	}

	public Weapon Weapon {
		get {
			return weapon;
		}
	}

	public Shader DefaultShader {
		get {
			return defaultShader;
		}
	}

	public Shader AlphaShader {
		get {
			return alphaShader;
		}
	}

	public Shader AdditiveShader {
		get {
			return additiveShader;
		}
	}

	void Awake() {
		car = GetComponent<Car>();
		weapon = GetComponent<Weapon>();
		defaultShader = Shader.Find("Custom/Mobile Unlit Color");
		alphaShader = Shader.Find("Custom/Mobile Unlit Alpha");
		additiveShader = Shader.Find("Custom/Mobile Unlit Additive");
	}

	// Use this for initialization
	void Start () {
		lives = maxLives;
		fuel = initFuel;
		gc = GameObject.FindWithTag("GameController").GetComponent<GameController>();

		powerupManager = GetComponent<PowerUpEffectManager>();

		Renderer[] rendList = GetComponentsInChildren<Renderer>();
		renderers = new Renderer[rendList.Length];
		int cnt = 0;
		for (int i = 0; i < rendList.Length; ++i) {
			// Renderers whose names start with Shadow are left out so blinking hides only the car
			// body; the array is then trimmed to the kept count.
			if (!rendList[i].name.StartsWith("Shadow")) {
				renderers[cnt++] = rendList[i];
			}
		}
		System.Array.Resize(ref renderers, cnt);

		GameObject fxObj = Instantiate(coinCollectPrefab, transform.position, transform.rotation)as GameObject;
		fxObj.transform.parent = transform;
		coinCollectFX = fxObj.GetComponentInChildren<ParticleSystem>();
		fxObj = Instantiate(crashPrefab, transform.position, transform.rotation)as GameObject;
		fxObj.transform.parent = transform;
		crashFX = fxObj.GetComponentInChildren<ParticleSystem>();
	}

	// Update is called once per frame
	void Update () {
		if (fuel > 0f) {
			// A full tank of 1 lasts secsPerFuel seconds; fuel may dip just below 0 for one frame
			// before the else branch clamps it.
			fuel -= Time.deltaTime / secsPerFuel;
		} else {
			fuel = 0f;
		}

		CheckIsAlive();
	}

	void OnCollisionEnter(Collision collision) {
		Crash();
	}

	void OnTriggerEnter(Collider collider) {
		if (collider.CompareTag("Coin")) {
			Destroy(collider.gameObject);
			CollectCoin();
		}
	}

	public void InputClear() {
		switchLaneInput = CarStates.SwitchLaneDirection.None;
	}

	public void InputLeft() {
		if (car.grounded && car.State != car.crashedState) {
			car.SwitchToState(car.switchLeftState);
			switchLaneInput = CarStates.SwitchLaneDirection.Left;
		}
	}

	public void InputRight() {
		if (car.grounded && car.State != car.crashedState) {
			car.SwitchToState(car.switchRightState);
			switchLaneInput = CarStates.SwitchLaneDirection.Right;
		}
	}

	public void InputJump() {
		if (car.grounded && car.State != car.crashedState) {
			car.Jump();
			SoundFXManager.Instance.Play("Jump");
		}
	}

	public void InputFire() {
		weapon.Fire();
	}

	void CollectCoin() {
		coinsCollected++;
		coinCollectFX.Play();
		SoundFXManager.Instance.Play("CoinCollect");
	}

	void CheckIsAlive() {
		if (IsAlive) {
			car.isBraking = false;
		} else {
			car.isBraking = true;

			// While not alive the car brakes, and the game ends once speed reaches 0 or less.
			if (car.currSpeed <= 0) {
				gc.GameOver();
			}
		}
	}

	public void Kill() {
		lives = 0;
	}

	public void AddLife(int add) {
		// Caps at maxLives; 2 lives plus 3 with a max of 3 gives 3.
		lives = (lives+add <= maxLives)? lives + add : maxLives;
	}

	public void AddFuel(float value) {
		// Fuel is capped at 1.
		fuel = Mathf.Min(fuel + value, 1);
	}

	public void AddFuel(float value, float duration) {
		StartCoroutine(AddFuelCoroutine(value, duration));
	}

	IEnumerator AddFuelCoroutine(float value, float duration) {
		isRefueling = true;
		float oldFuel = fuel;
		float newFuel = Mathf.Min(fuel + value, 1);
		float t = 0f;
		while (t < 1f) {
			// Overwrites fuel each frame, so the drain in Update has no lasting effect during the
			// refill; t advances by frame time over duration.
			fuel = Mathf.Lerp(oldFuel, newFuel, t);
			t += Time.deltaTime / duration;
			yield return null;
		}
		isRefueling = false;
	}

	void Crash() {
		lives--;
		// crash fx
		crashFX.Play();
		SoundFXManager.Instance.Play("CarCollision");
		powerupManager.Clear();
		// Only forward speed is scaled, e.g. crashSlow 0.75 turns 20 into 15 along z.
		rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, rigidbody.velocity.z*crashSlow);
		StartCoroutine(CrashCoroutine(blinkTime, blinkFreq));
	}

	IEnumerator CrashCoroutine(float duration, float freq) {
		// As a trigger, the collider raises no further OnCollisionEnter, so no extra crash happens
		// while blinking.
		collider.isTrigger = true;
		float endTime = Time.time + duration;
		// Each loop hides the body for freq seconds and then shows it for freq seconds; with 3
		// seconds and 0.1 that is about 15 blinks, and the last one may run past the end time.
		while (Time.time < endTime) {
			foreach (Renderer r in renderers) {
				r.enabled = false;
			}
			yield return new WaitForSeconds(freq);
			foreach (Renderer r in renderers) {
				r.enabled = true;
			}
			yield return new WaitForSeconds(freq);
		}
		collider.isTrigger = false;
	}
}
