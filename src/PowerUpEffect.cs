/*
 * Base for power-up effects: Setup caches the controller found on the Player-tagged object, and
 * subclasses then use it.
 */
using UnityEngine;

public abstract class PowerUpEffect 
{
	internal PlayerCarController player;

	public abstract void Show();
	public abstract void Hide();
	
	public abstract void StartEffect();
	public abstract void RunEffect(float timer);
	public abstract void EndEffect();
	
	public virtual void Setup()
	{
		this.player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerCarController>();
	}
}
