/*
 * Fills the track with obstacle cars, powerups and coins in fixed z steps of spawnUnit, from
 * spawnStart up to the z of spawnTransform. Start fills that stretch up front, and Update catches
 * up on each frame where the spawn point has moved at least one step ahead. Each kind keeps its
 * own random skip countdown, so a slot holds an item only when that countdown has reached zero.
 * After a skip, coins come as a strip of several coins in one lane and at one height. Spawned
 * items are parented to trackTransform.
 */
using UnityEngine;

public class ObstacleManager : MonoBehaviour {

	public Transform trackTransform;
	public Transform spawnTransform;
	public Transform cleanupTransform;
	public float spawnStart;		// plane z position where the first spawn begins
	public float spawnUnit = 1;		// spawns once every certain number of z units the plane moves
	public int obstacleSpawnSkipMin = 2;
	public int obstacleSpawnSkipMax = 5;
	public float minSpeedCarSpawn = 10;
	public float carAccelRandomRange = 0.5f;	// [0, 1]
	public int pingpongOccurPeriod = 10;	// out of how many cars should pingpong appear
	public float pingpongInterval = 2;
	public GameObject[] obstaclePrefabs;
	public GameObject pingpongPrefab;
	public int coinSpawnSkipMin = 5;
	public int coinSpawnSkipMax = 10;
	public int coinStripMin = 2;
	public int coinStripMax = 5;
	public float coinsInAirProb = 0.25f;
	public float coinsInAirHeight = 0.75f;
	public GameObject coinPrefab;
	public int powerupSpawnSkipMin = 50;
	public int powerupSpawnSkipMax = 100;
	public GameObject[] powerupPrefabs;

	private float currSpawnZ;
	private int currObstacleSkip;
	private int currPowerupSkip;
	private int currCoinSkip;
	private int currCoinStrip;
	private float currCoinStripY;
	private int lastCoinPosX;
	/// <summary>
	/// Normal cars left before the next pingpong car; it starts at pingpongOccurPeriod.
	/// </summary>
	private int pingpongCarPeriodCount;
	private GameController gc;

	// Use this for initialization
	void Start () {
		gc = GameObject.FindWithTag("GameController").GetComponent<GameController>();

		currSpawnZ = spawnStart;
		// Random.Range on ints excludes the max, hence the +1 on every range here.
		currObstacleSkip = Random.Range(obstacleSpawnSkipMin, obstacleSpawnSkipMax+1);
		currPowerupSkip = Random.Range(powerupSpawnSkipMin, powerupSpawnSkipMax+1);
		currCoinSkip = Random.Range(coinSpawnSkipMin, coinSpawnSkipMax+1);
		pingpongCarPeriodCount = pingpongOccurPeriod;
		// spawns till plane spawn position
		while (currSpawnZ < spawnTransform.position.z) {
			SpawnObstacle(currSpawnZ);
			SpawnPowerup(currSpawnZ);
			SpawnCoin(currSpawnZ);
			currSpawnZ += spawnUnit;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// spawn obstacles, powerups and coins
		if (spawnTransform.position.z - currSpawnZ >= spawnUnit) {
			float zOffset=spawnTransform.position.z - currSpawnZ;
			// Spawns at every pending step; with spawnUnit 1, currSpawnZ 10 and the spawn point at
			// 12.5, slots 10, 11 and 12 are filled and currSpawnZ ends at 13.
			while (zOffset>0) {
				// Below the speed threshold, obstacle slots pass without a spawn and without
				// advancing the obstacle countdown.
				if (gc.player.Car.CurrentSpeed > minSpeedCarSpawn) {
					SpawnObstacle(currSpawnZ);	// spawn many obstacles as long as high speed
				}
				SpawnPowerup(currSpawnZ);
				SpawnCoin(currSpawnZ);
				zOffset -= spawnUnit;
				currSpawnZ += spawnUnit;
			}
		}
	}

	void SpawnObstacle(float posZ) {

		if (currObstacleSkip > 0) {
			currObstacleSkip--;
		} else {
			// select randomly an obstacle prefab
			int obstacleIdx = UnityEngine.Random.Range(0, obstaclePrefabs.Length);
			// select randomly a lane
			int lane = UnityEngine.Random.Range(GameConstants.LaneMin, GameConstants.LaneMax+1);

			GameObject obstacle;
			// A period of 0 or less disables pingpong cars; with period 10 the first pingpong
			// comes after 10 normal cars, then every 10th car.
			if (pingpongOccurPeriod <= 0 || pingpongCarPeriodCount > 0) {
				// spawn obstacle
				obstacle = Instantiate(obstaclePrefabs[obstacleIdx], new Vector3(lane, 0.0f, posZ), Quaternion.identity)as GameObject;
				pingpongCarPeriodCount--;
			}
			else {
				// spawn pingpong
				obstacle = Instantiate(pingpongPrefab, new Vector3(lane, 0.0f, posZ), Quaternion.identity)as GameObject;
				PingpongCarController pingpong = obstacle.GetComponent<PingpongCarController>();
				pingpong.switchLaneInterval = pingpongInterval;
				pingpongCarPeriodCount = pingpongOccurPeriod - 1;
			}
			obstacle.transform.parent = trackTransform;

			Car carScript = obstacle.GetComponent<Car>();
			// Scales acceleration by a factor in [1 - r/2, 1 + r/2]; r = 0.5 gives 0.75 to 1.25.
			carScript.acceleration *= 1 + Random.value*carAccelRandomRange - carAccelRandomRange/2f;
			// Spawned cars start already at top speed.
			carScript.initSpeed = carScript.topSpeed;

			currObstacleSkip = Random.Range(obstacleSpawnSkipMin, obstacleSpawnSkipMax+1);
		}
	}

	void SpawnPowerup(float posZ) {

		if (currPowerupSkip > 0) {
			currPowerupSkip--;
		} else {
			// select randomly a powerup prefab
			int powerupIdx = UnityEngine.Random.Range(0, powerupPrefabs.Length);
			// select randomly a lane
			int lane = UnityEngine.Random.Range(GameConstants.LaneMin, GameConstants.LaneMax+1);
			GameObject powerup = Instantiate(powerupPrefabs[powerupIdx], new Vector3(lane, 0.0f, posZ), Quaternion.identity)as GameObject;

			powerup.transform.parent = trackTransform;

			currPowerupSkip = Random.Range(powerupSpawnSkipMin, powerupSpawnSkipMax+1);
		}
	}

	void SpawnCoin(float posZ) {

		// A strip of N coins is the first coin placed below plus N-1 more here, counting down from
		// N to 1; N = 3 gives three coins in consecutive slots.
		if (currCoinStrip > 1) {
			// spawn strip
			GameObject coin = Instantiate(coinPrefab, new Vector3(lastCoinPosX, currCoinStripY, posZ), Quaternion.identity)as GameObject;
			coin.transform.parent = trackTransform;
			// The shadow is moved to just above the ground under the coin, including for coins in
			// the air.
			coin.transform.FindChild("ShadowQuad").transform.position = new Vector3(lastCoinPosX, 0.01f, posZ);
			currCoinStrip--;
		} else if (currCoinSkip > 0) {
			// skip
			currCoinSkip--;
		} else {
			// decide next coin to appear in the air
			currCoinStripY = UnityEngine.Random.value > coinsInAirProb? 0f : coinsInAirHeight;

			// select randomly a lane
			lastCoinPosX = UnityEngine.Random.Range(GameConstants.LaneMin, GameConstants.LaneMax+1);
			GameObject coin = Instantiate(coinPrefab, new Vector3(lastCoinPosX, currCoinStripY, posZ), Quaternion.identity)as GameObject;
			coin.transform.parent = trackTransform;
			coin.transform.FindChild("ShadowQuad").transform.position = new Vector3(lastCoinPosX, 0.01f, posZ);

			currCoinStrip = UnityEngine.Random.Range(coinStripMin, coinStripMax+1);
			// The new skip starts counting only after the strip ends, since the strip branch is
			// checked first.
			currCoinSkip = UnityEngine.Random.Range(coinSpawnSkipMin, coinSpawnSkipMax+1);
		}
	}
}
