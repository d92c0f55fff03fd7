/*
 * Collecting it activates the collector's "Invisible" effect for duration seconds.
 */
using UnityEngine;

public class InvisiblePowerUp : Collectible 
{
	public float duration = 8.0f;
	
	public override void OnCollect(GameObject other)
	{
		other.GetComponent<PowerUpEffectManager>().Activate("Invisible", duration);
	}
}
