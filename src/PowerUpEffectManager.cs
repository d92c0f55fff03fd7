using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs at most one power-up at a time, counting down its timer and blinking it during the last
/// blinkDuration seconds.
/// </summary>
public class PowerUpEffectManager : MonoBehaviour
{
	public float blinkPeriod = 0.2f;
	public float blinkDuration = 2.0f;
	private Dictionary<string, PowerUpEffect> powerupList;
	private PowerUpEffect currPowerUp;
	private float currTimer;

	void Awake()
	{
		this.powerupList = new Dictionary<string, PowerUpEffect>();
	}
	
	public void Register(string key, PowerUpEffect powerup)
	{
		// Add throws on a duplicate key, so each effect is registered once.
		this.powerupList.Add(key, powerup);
		powerup.Setup();
	}
	
	public void Activate(string key, float duration)
	{
		SoundFXManager.Instance.Play("PowerupCollect");

		// Throws if the key was never registered.
		PowerUpEffect newPowerup = this.powerupList[key];

		// Picking up the running power-up again only resets its timer; if it was blinking, Show is
		// called so it reappears.
		if(this.currPowerUp != null && newPowerup == this.currPowerUp)
		{
			if(this.currTimer < this.blinkDuration)
				this.currPowerUp.Show();

			this.currTimer = duration;
			return;
		}
		
		// A different power-up ends the current one before the new one starts.
		this.Clear();
		
		newPowerup.Show();
		newPowerup.StartEffect();
		
		this.currPowerUp = newPowerup;
		this.currTimer = duration;
		// Started by name so Clear can stop it with StopCoroutine by the same name.
		StartCoroutine("RunPowerUpCoroutine");
	}
	
	public void Clear()
	{
		if(this.currPowerUp != null)
		{
			StopCoroutine("RunPowerUpCoroutine");
			this.currPowerUp.EndEffect();	
			this.currPowerUp.Hide();
			this.currPowerUp = null;
			this.currTimer = 0.0f;
		}
	}

	IEnumerator RunPowerUpCoroutine()
	{
		float blinkPhase = 0.0f;

		while(this.currTimer > 0.0f)
		{
			this.currPowerUp.RunEffect(this.currTimer);

			if(this.currTimer < this.blinkDuration)
			{
				// Calculate the time, as a percentage of the blink duration, of this blink period
				// Multiply this period by the remaining time and clamp the step to one in case
				// currTimer is very close to zero, which would make the period tiny
				float periodScale = this.currTimer / this.blinkDuration;
				// The period shrinks as time runs out: with 2 s blink duration and 0.5 s left,
				// periodScale is 0.25 and each phase lasts 0.05 s, so blinking speeds up near the
				// end.
				blinkPhase += Mathf.Min(Time.deltaTime / (this.blinkPeriod * periodScale), 1.0f);
			
				// Show/hide by parity of phase number
				bool show = (Mathf.FloorToInt(blinkPhase) % 2) > 0;

				if(show)
					this.currPowerUp.Show();
				else
					this.currPowerUp.Hide();
			}

			// Timer is decremented after RunEffect, so effects see the time left at the start of
			// the frame.
			this.currTimer -= Time.deltaTime;
			yield return null;
		}
			
		// Natural expiry ends the effect like Clear, but currTimer is left at or below zero.
		this.currPowerUp.EndEffect();	
		this.currPowerUp.Hide();
		this.currPowerUp = null;
	}
}
