using UnityEngine;

/// <summary>
/// Destroys this object once it is behind ObstacleManager's cleanup point. If no GameController
/// object exists, it never cleans up.
/// </summary>
public class ObstacleCleanup : MonoBehaviour {

	private ObstacleManager obstacleManager;

	// Use this for initialization
	void Start () {
		GameObject gcObj = GameObject.Find("GameController");
		if (gcObj != null) {
			obstacleManager = gcObj.GetComponent<ObstacleManager>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (obstacleManager != null) {
			if (transform.position.z < obstacleManager.cleanupTransform.position.z) {
				Destroy(gameObject);
			}
		}
	}
}
