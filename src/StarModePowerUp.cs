/*
 * Collecting it activates the collector's "StarMode" effect for duration seconds.
 */
using UnityEngine;

public class StarModePowerUp : Collectible 
{
	public float duration = 8.0f;
	public float speedMultiplier = 1.5f;
	
	public override void OnCollect(GameObject other)
	{
		other.GetComponent<PowerUpEffectManager>().Activate("StarMode", duration);
	}
}
