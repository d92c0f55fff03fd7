using UnityEngine;

public class Grow : MonoBehaviour {
	public Vector3	rate = new Vector3(1,1,1);
	
	// Update is called once per frame
	void Update () {
		// Rate is scale units per second, added with no cap.
		transform.localScale += rate * Time.deltaTime;
	}
}
