/*
 * Collecting it activates the collector's "Magnet" effect for duration seconds.
 */
using UnityEngine;

public class MagnetPowerUp : Collectible
{
	public float duration = 8.0f;
	
	public override void OnCollect(GameObject other)
	{
		other.GetComponent<PowerUpEffectManager>().Activate("Magnet", duration);
	}
}
