/*
 * Runs checkpoints along z as two separate streams. One tracks the player's crossings and grants
 * rewards. The other spawns checkpoint objects as the spawn point moves ahead, and at each spawn
 * it updates the obstacle manager's difficulty from a JSON table keyed by checkpoint number. Both
 * streams start at 0 and multiply each gap by checkpointDistMult, so the gaps grow geometrically.
 * Progress reports the player's position within the current gap.
 */
using UnityEngine;
using SimpleJSON;

public class CheckpointManager : MonoBehaviour {
    public Transform trackTransform;
    public Transform spawnTransform;
    public Transform cleanupTransform;
    public GameObject checkPointPrefab;

    private float checkpointDist;
    private float checkpointDistMult;
    private int checkpointLivesAdded;
    private float checkpointTopSpeedAdded;
    private float checkpointFuelAdded;
    private float checkpointRefuelDuration;
    private GameController gc;
    private PlayerCarController player;
    private ObstacleManager obstacleManager;
    private JSONNode progressionJSON;

    // for checking out checkpoint crossing by player
    private int playerCurrCPNum;
    /// <summary>
    /// playerCurrCPDist is the distance of the next checkpoint to cross, and playerCPIncrement is
    /// the gap after it.
    /// </summary>
    private float playerCurrCPDist;
    private float playerCPIncrement;

    // spawning of checkpoints
    private int spawnCurrCPNum;
    private float spawnCurrCPDist;
    private float spawnCPIncrement;

    public float Progress {
        get {
            // Progress runs from 0 at the last checkpoint to 1 at the next.
            float spanLength = playerCPIncrement / checkpointDistMult;
            float spanStart = playerCurrCPDist - spanLength;
            return (player.DistanceTraveled - spanStart) / spanLength;
        }
    }

    void Awake() {
        gc = this.GetComponent<GameController>();
        obstacleManager = this.GetComponent<ObstacleManager>();
        // The table is loaded in Awake because SetCheckpointVars needs it, and checkpoint 0's
        // settings are applied as soon as the component wakes.
        progressionJSON = AppConstants.Get("checkpointProgression");
        SetCheckpointVars(0);
    }
    
    void Start() {
        player = GameObject.FindWithTag("Player").GetComponent<PlayerCarController>();
        checkpointDist = AppConstants.GetFloat("checkpointDist");
        checkpointDistMult = AppConstants.GetFloat("checkpointDistMult");
        checkpointLivesAdded = AppConstants.GetInt("checkpointLivesAdded");
        checkpointTopSpeedAdded = AppConstants.GetFloat("checkpointTopSpeedAdded");
        checkpointFuelAdded = AppConstants.GetFloat("checkpointFuelAdded");
        checkpointRefuelDuration = AppConstants.GetFloat("checkpointRefuelDuration");

        // Starting at −1 with the next checkpoint at 0 makes the first Update count checkpoint 0
        // at the start line.
        playerCurrCPNum = -1;
        playerCurrCPDist = 0f;
        playerCPIncrement = checkpointDist;

        spawnCurrCPNum = -1;
        spawnCurrCPDist = 0f;
        spawnCPIncrement = checkpointDist;
    }

    void Update() {
        CheckCheckpointCrossed();
        CheckSpawnCheckpoint();
    }

    private void CheckCheckpointCrossed() {
        // At most one checkpoint is counted per frame, and none after game over.
        bool checkpointCrossed = !gc.IsGameOver && player.DistanceTraveled >= playerCurrCPDist;
        if (checkpointCrossed) {
            CheckpointCrossed();
        }
    }

    private void CheckpointCrossed() {
        playerCurrCPNum++;
        playerCurrCPDist += playerCPIncrement;
        playerCPIncrement *= checkpointDistMult;

        // Checkpoint 0 only refuels, passing 1.0 and refuelDuration/checkpointFuelAdded. Later
        // checkpoints raise top speed, add lives and fuel, play a sound, and show a banner when
        // the HUD is active.
        if (playerCurrCPNum == 0) {
            player.AddFuel(1.0f, checkpointRefuelDuration / checkpointFuelAdded);
        } else {
            player.Car.topSpeed += checkpointTopSpeedAdded;
            player.AddLife(checkpointLivesAdded);
            player.AddFuel(checkpointFuelAdded, checkpointRefuelDuration);
            SoundFXManager.Instance.Play("InGameBannerMessage");
            if (gc.hudGUI.gameObject.activeSelf) {
                gc.hudGUI.ShowBannerMessage("CHECKPOINT!");
            }
        }
    }

    private void CheckSpawnCheckpoint() {
        // Difficulty changes when a checkpoint is spawned ahead, not when it is crossed. The first
        // spawn applies entry "0" again, because the counter goes from −1 to 0.
        if (spawnTransform.position.z > spawnCurrCPDist) {
            SpawnCheckpoint(spawnCurrCPDist);
            spawnCurrCPNum++;
            spawnCurrCPDist += spawnCPIncrement;
            spawnCPIncrement *= checkpointDistMult;
            SetCheckpointVars(spawnCurrCPNum);
        }
    }

    private void SpawnCheckpoint(float posZ) {
        GameObject checkPointObj = GameObject.Instantiate(
            checkPointPrefab, new Vector3(0f, 0f, posZ), Quaternion.identity) as GameObject;
        checkPointObj.transform.parent = trackTransform;
    }

    private void SetCheckpointVars(int cpNum) {
        JSONNode progJson = progressionJSON[cpNum.ToString()];
        // A missing entry or key keeps the previous value, so the table need only list what
        // changes.
        if (progJson == null) {
            return;
        }
        if (progJson["obstacleSpawnSkipMax"] != null) {
            obstacleManager.obstacleSpawnSkipMax = progJson["obstacleSpawnSkipMax"].AsInt;
        }
        if (progJson["obstacleSpawnSkipMin"] != null) {
            obstacleManager.obstacleSpawnSkipMin = progJson["obstacleSpawnSkipMin"].AsInt;
        }
        if (progJson["pingpongOccurPeriod"] != null) {
            obstacleManager.pingpongOccurPeriod = progJson["pingpongOccurPeriod"].AsInt;
        }
        if (progJson["pingpongInterval"] != null) {
            obstacleManager.pingpongInterval = progJson["pingpongInterval"].AsFloat;
        }
        if (progJson["coinSpawnSkipMax"] != null) {
            obstacleManager.coinSpawnSkipMax = progJson["coinSpawnSkipMax"].AsInt;
        }
        if (progJson["coinSpawnSkipMin"] != null) {
            obstacleManager.coinSpawnSkipMin = progJson["coinSpawnSkipMin"].AsInt;
        }
        if (progJson["coinStripMax"] != null) {
            obstacleManager.coinStripMax = progJson["coinStripMax"].AsInt;
        }
        if (progJson["coinStripMin"] != null) {
            obstacleManager.coinStripMin = progJson["coinStripMin"].AsInt;
        }
        if (progJson["coinsInAirProb"] != null) {
            obstacleManager.coinsInAirProb = progJson["coinsInAirProb"].AsFloat;
        }
        if (progJson["powerupSpawnSkipMax"] != null) {
            obstacleManager.powerupSpawnSkipMax = progJson["powerupSpawnSkipMax"].AsInt;
        }
        if (progJson["powerupSpawnSkipMin"] != null) {
            obstacleManager.powerupSpawnSkipMin = progJson["powerupSpawnSkipMin"].AsInt;
        }
    }
}
