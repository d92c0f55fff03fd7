/*
 * Makes the player see-through and non-solid. Setup spawns an effect object under the player and
 * gathers the player's materials that use its default shader. Show and Hide swap those materials
 * between the alpha and default shaders and toggle the effect renderer. StartEffect and EndEffect
 * start and stop the particles and flip the collider's trigger flag. Setup must run before the
 * other calls, because they use what it caches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InvisiblePowerUpEffect : PowerUpEffect
{
	public GameObject fxPrefab;
	private GameObject fxObj;
	private ParticleSystem fxParticles;
	private Renderer fxRenderer;
	private List<Material> materials;

	public InvisiblePowerUpEffect(GameObject prefab)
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
		this.fxParticles = this.fxObj.GetComponentInChildren<ParticleSystem>();
		this.fxRenderer = this.fxObj.GetComponentInChildren<Renderer>();
		
		// Find all materials that belong to the player using the proper shader
		Renderer[] renderers = this.player.GetComponentsInChildren<Renderer>();
		this.materials = new List<Material>();
		for(int i = 0; i < renderers.Length; i++)
		{
			// Reading renderer.material gives a per-renderer copy, so shader swaps only affect
			// this player.
			if(renderers[i].material.shader.name == this.player.DefaultShader.name)
				this.materials.Add(renderers[i].material);
		}
	}
	
	public override void Show()
	{
		foreach(Material material in this.materials)
		{
			material.shader = this.player.AlphaShader;
			// White at alpha 0.25 leaves the car about a quarter opaque.
			material.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
		}
		
		this.fxRenderer.enabled = true;
	}
	
	public override void Hide()
	{
		foreach(Material material in this.materials)
		{
			material.shader = this.player.DefaultShader;
		}
	
		this.fxRenderer.enabled = false;
	}
	
	public override void StartEffect()
	{
		this.fxParticles.Play();
		// As a trigger, the collider no longer blocks physically.
		this.player.collider.isTrigger = true;
	}
	
	public override void RunEffect(float timer)
	{
	}
	
	public override void EndEffect()
	{
		this.fxParticles.Stop();
		this.player.collider.isTrigger = false;
	}
}
