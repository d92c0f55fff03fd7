/*
 * Runs the coin magnet. Setup spawns an effect object and a hidden CoinMagnet child under the
 * player. StartEffect and EndEffect play or stop the particles and switch the magnet on or off.
 * Show and Hide only toggle the effect renderer, so blinking never stops coins being pulled.
 */
using UnityEngine;
using System;

public class MagnetPowerUpEffect : PowerUpEffect
{
	public GameObject fxPrefab;
	private GameObject fxObj;
	private ParticleSystem fxParticle;
	private Renderer fxRenderer;
	private CoinMagnet coinMagnet;
	
	public MagnetPowerUpEffect(GameObject prefab)
	{
		this.fxPrefab = prefab;
	}

	public override void Setup()
	{
		// Find player gameobject
		base.Setup();
		
		// Create effect object
		this.fxObj = UnityEngine.Object.Instantiate(this.fxPrefab) as GameObject;
		this.fxObj.transform.parent = this.player.transform;
		
		// Cache components
		this.fxParticle = this.fxObj.GetComponentInChildren<ParticleSystem>();
		this.fxRenderer = this.fxObj.GetComponentInChildren<Renderer>();
		
		GameObject coinMagnetObject = new GameObject();
		this.coinMagnet = coinMagnetObject.AddComponent<CoinMagnet>();
		// Naming the component renames its GameObject.
		this.coinMagnet.name = "CoinMagnet";
		this.coinMagnet.transform.parent = this.player.transform;
		// It starts inactive, so coins are pulled only between StartEffect and EndEffect.
		this.coinMagnet.gameObject.SetActive(false);
	}
	
	public override void Show()
	{
		this.fxRenderer.enabled = true;
	}
	
	public override void Hide()
	{
		this.fxRenderer.enabled = false;
	}
	
	public override void StartEffect()
	{
		this.fxParticle.Play();
		this.coinMagnet.gameObject.SetActive(true);
	}
	
	public override void RunEffect(float timer)
	{
	}
	
	public override void EndEffect()
	{
		this.fxParticle.Stop();
		this.coinMagnet.gameObject.SetActive(false);
	}
}
