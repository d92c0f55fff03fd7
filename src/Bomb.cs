/*
 * When a bomb is destroyed, it plays an explosion sound and spawns particles and a damaging
 * explosion at its spot.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
	public GameObject bombExplosionPrefab;
	public GameObject bombParticlesPrefab;
	public float bombLifeTime;

	void OnDestroy()
	{
		SoundFXManager.Instance.Play("BombExplosion");
		//bomb explosion prefab (basically explosion with damage on collision)
		Instantiate(this.bombParticlesPrefab, this.transform.position, this.transform.rotation);
		GameObject explosionInstance = Instantiate(this.bombExplosionPrefab, this.transform.position, this.transform.rotation) as GameObject;
		// The explosion prefab must carry DestroyByTime, and it lives for the bomb's bombLifeTime.
		explosionInstance.GetComponent<DestroyByTime>().lifeTime = this.bombLifeTime;
	}
}
