/*
 * Star mode. Setup spawns effect objects under the player and gathers its default-shader
 * materials. Show switches them to the additive shader and enables the effect renderers; Hide
 * restores white and the default shader. StartEffect plays the particles, makes the collider a
 * trigger and sets hasStarMode, and EndEffect undoes these. RunEffect takes the remaining time
 * each frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StarModePowerUpEffect : PowerUpEffect
{
	public GameObject fxPrefab;
	private GameObject fxObj;
	private ParticleSystem[] fxParticles;
	private Renderer[] fxRenderers;
	private List<Material> materials;

	public StarModePowerUpEffect(GameObject prefab)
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
		this.fxParticles = this.fxObj.GetComponentsInChildren<ParticleSystem>();
		this.fxRenderers = this.fxObj.GetComponentsInChildren<Renderer>();
		
		// Find all materials that belong to the player using the proper shader
		Renderer[] renderers = this.player.GetComponentsInChildren<Renderer>();
		this.materials = new List<Material>();
		for(int i = 0; i < renderers.Length; i++)
		{
			if(renderers[i].material.shader.name == this.player.DefaultShader.name)
				this.materials.Add(renderers[i].material);
		}
	}
	
	public override void Show()
	{
		foreach(Material material in this.materials)
		{
			material.shader = this.player.AdditiveShader;
		}
		
		foreach(Renderer renderer in this.fxRenderers)
		{
			renderer.enabled = true;
		}
	}
	
	public override void Hide()
	{
		foreach(Material material in this.materials)
		{
			// This clears the green tint left by RunEffect's pulse before the default shader comes
			// back.
			material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			material.shader = this.player.DefaultShader;
		}
		
		foreach(Renderer renderer in this.fxRenderers)
		{
			renderer.enabled = false;
		}
	}
	
	public override void StartEffect()
	{
		foreach(ParticleSystem particle in this.fxParticles)
		{
			particle.Play();
		}

		this.player.collider.isTrigger = true;
		this.player.hasStarMode = true;
	}
	
	public override void RunEffect(float timer)
	{
		// This pins the car at top speed on every frame the effect runs.
		this.player.Car.currSpeed = this.player.Car.topSpeed;
		
		// Colour pulse
		float t = Mathf.Sin(timer * 10) / 2.0f + 0.5f;
		foreach(Material material in this.materials)
		{
			// Here t = sin(10*timer)/2 + 0.5 stays in 0..1 (0.5 at timer 0), so the green channel
			// cycles about every 0.63 s.
			material.color = new Color(1.0f, t, 1.0f, 1.0f);
		}
	}
	
	public override void EndEffect()
	{
		foreach(ParticleSystem particle in this.fxParticles)
		{
			particle.Stop();
		}
		this.player.collider.isTrigger = false;
		this.player.hasStarMode = false;
	}
}
