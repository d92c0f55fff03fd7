/*
 * Base weapon with a fire-then-cooldown cycle. Fire, when the weapon is inactive and cooled down,
 * starts a coroutine that calls StartFire, then FireUpdate each frame until activeDuration
 * elapses, then FinishFire, and then starts the cooldown. Update counts the cooldown down only
 * while the weapon is inactive.
 */
using UnityEngine;
using System.Collections;

public class Weapon : MonoBehaviour {
	public float cooldownDuration;
	public float activeDuration;
	public float multiplier;

	private float cooldownTimer;
	private float activeTimer;
	private bool isActive;

	public float CooldownTimer {
		get {
			return cooldownTimer;
		}
	}

	public float ActiveTimer {
		get {
			return activeTimer;
		}
	}

	public bool IsActive {
		get {
			return isActive;
		}
	}

	public bool IsReady {
		get {
			return cooldownTimer <= 0;
		}
	}

	// Use this for initialization
	internal virtual void Start () {
	
	}
	
	// Update is called once per frame
	internal virtual void Update () {
		if(!isActive) {
			if(cooldownTimer > 0) {
				cooldownTimer -= Time.deltaTime;
			}
		}
	}

	public void Fire() {
		if(!isActive && cooldownTimer <= 0) {
			StartCoroutine(FireCoroutine());
		}
	}

	IEnumerator FireCoroutine() {
		isActive = true;
		activeTimer = activeDuration;

		StartFire();

		// The timer is decremented before FireUpdate runs, so subclasses see the remaining time
		// for this frame. With activeDuration 0 the loop is skipped and FinishFire follows at
		// once.
		while(activeTimer > 0) {
			activeTimer -= Time.deltaTime;
			FireUpdate();
			yield return null;
		}

		FinishFire();

		isActive = false;
		cooldownTimer = cooldownDuration;
	}

	internal virtual void StartFire() {}

	internal virtual void FireUpdate() {}

	internal virtual void FinishFire() {}
}
