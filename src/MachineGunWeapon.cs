/*
 * While active, spawns a Bullet every shotInterval seconds, cycling through the launch offsets
 * with random jitter and adding the shooter's forward speed. A multiplier of 100 or more marks max
 * level: the active duration becomes the multiplier minus 100, the interval shrinks, and extra
 * offsets on each side fire angled shots. Below 100 the multiplier itself is the duration. The
 * fire sound starts with the burst and stops when it ends.
 */
using UnityEngine;

public class MachineGunWeapon : Weapon {
	public GameObject bulletPrefab;

	public float shotSpeed;
	public float shotLifeTime;
	public float shotInterval;

	public Vector3[] startPositionOffsets;
	public float shotPositionVariance;

	public string fireAudio;
	
	private Vector3 bulletSpeed;
	private float shotIntervalTimer;

	private int launchIndex;

	private float spreadAngleForMaxLevel = 15.0f;
	private int additionalSpreadsForMaxLevel = 6;

	// Use this for initialization
	internal override void Start () {
		base.Start();
		if(multiplier >= 100.0f) {
			activeDuration = multiplier - 100.0f;
			// With 3 offsets and 6 extras, the interval is divided by (6+3)/3 = 3, so 0.3 becomes
			// 0.1. A full cycle through 9 offsets then still takes 0.9 seconds.
			shotInterval = shotInterval / ((float)(additionalSpreadsForMaxLevel + startPositionOffsets.Length) / startPositionOffsets.Length);

			Vector3[] startPosOffsets = new Vector3[startPositionOffsets.Length + additionalSpreadsForMaxLevel];
			// For offsets [L,C,R] the result is [L,L,L,L,C,R,R,R,R]. The loop puts three copies of
			// the first offset at the front and three of the last at the back, and the array copy
			// places the originals in the middle.
			for(var i = 0; i < additionalSpreadsForMaxLevel/2; i++) {
				startPosOffsets[i] = startPositionOffsets[0];
				startPosOffsets[startPosOffsets.Length - 1 - i] = startPositionOffsets[startPositionOffsets.Length - 1];
			}
			startPosOffsets[startPosOffsets.Length - 1] = startPositionOffsets[startPositionOffsets.Length - 1];
			System.Array.Copy(startPositionOffsets, 0, startPosOffsets, additionalSpreadsForMaxLevel / 2, startPositionOffsets.Length);

			startPositionOffsets = startPosOffsets;
		}
		else {
			activeDuration = multiplier;
		}
	}
	
	// Update is called once per frame
	internal override void Update () {
		base.Update();
	}

	internal override void StartFire() {
		SoundFXManager.Instance.Play(fireAudio);
	}

	internal override void FireUpdate() {
		if(shotIntervalTimer <= 0) {
			shotIntervalTimer = shotInterval;
			var bullet = ((GameObject)Instantiate(bulletPrefab)).GetComponent<Bullet>();

			bullet.SetLifeTime(shotLifeTime);

			Vector2 posOffset = UnityEngine.Random.insideUnitCircle * shotPositionVariance;
			bullet.transform.position = transform.position + startPositionOffsets[launchIndex] + new Vector3(posOffset.x, posOffset.y, 0);
			// Straight shots take only the shooter's z speed plus shotSpeed; the angled branches
			// below overwrite this velocity.
			bullet.rigidbody.velocity = new Vector3(0, 0, rigidbody.velocity.z + shotSpeed);

			if(multiplier >= 100.0f) {
				if(launchIndex < additionalSpreadsForMaxLevel/2) {
					// For indices 0, 1 and 2 the angle is -15*(1 - i/3), which gives -15, -10 and
					// -5 degrees. The velocity becomes the rotated shot plus the shooter's full
					// velocity.
					float spreadAngle = -spreadAngleForMaxLevel * (1.0f - launchIndex / (float)(additionalSpreadsForMaxLevel/2));
					bullet.transform.eulerAngles = new Vector3(0, spreadAngle, 0);
					bullet.rigidbody.velocity = bullet.transform.rotation * new Vector3(0, 0, shotSpeed) + rigidbody.velocity;
				}
				else {
					if(launchIndex > startPositionOffsets.Length - 1 - additionalSpreadsForMaxLevel/2) {
						// With 9 offsets this branch covers indices 6, 7 and 8, giving 15, 10 and
						// 5 degrees. Indices 3 to 5 keep the straight shot.
						float spreadAngle = spreadAngleForMaxLevel * (1.0f - (launchIndex - (startPositionOffsets.Length - additionalSpreadsForMaxLevel/2))/ (float)(additionalSpreadsForMaxLevel/2));
						bullet.transform.eulerAngles = new Vector3(0, spreadAngle, 0);
						bullet.rigidbody.velocity = bullet.transform.rotation * new Vector3(0, 0, shotSpeed) + rigidbody.velocity;
					}
				}
			}

			launchIndex = (launchIndex + 1) % startPositionOffsets.Length;
		}
		else {
			shotIntervalTimer -= Time.deltaTime;
		}
	}

	internal override void FinishFire() {
		SoundFXManager.Instance.Stop(fireAudio);
	}
}
