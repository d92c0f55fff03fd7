/*
 * Each frame pulls Coin-layer colliders within magnetRadius toward this object, with a step that
 * scales with the player's current speed.
 */
using UnityEngine;

public class CoinMagnet : MonoBehaviour 
{
	private PlayerCarController player;
	public float magnetRadius = 5.0f;
	public float pullSpeedFactor = 1.15f;
	private int coinLayerMask;
	
	void Awake()
	{
		player = GameObject.FindWithTag ("Player").GetComponent<PlayerCarController>();
		coinLayerMask = 1 << LayerMask.NameToLayer("Coin");
	}
	
	void Update()
	{
		// Pull every coin within the magnet radius towards the player
        Collider[] coinFields = Physics.OverlapSphere (transform.position, magnetRadius, coinLayerMask);
		// At speed 20 and 60 fps the step is 1.15*20/60 ≈ 0.38 units, and MoveTowards never
		// overshoots.
		foreach(Collider coinField in coinFields) 
			coinField.transform.position = Vector3.MoveTowards(coinField.transform.position, transform.position, pullSpeedFactor * player.Car.CurrentSpeed * Time.deltaTime);
	}
}
