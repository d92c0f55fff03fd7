/*
 * Scene-persistent sound-effect player, located by the object name SoundFXManager. At Start it
 * maps each child AudioSource's object name to that source, and it plays or stops sounds by name.
 * Once deactivated, Play and Stop do nothing, and unknown names are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundFXManager : MonoBehaviour {
	private Dictionary<string, AudioSource> sounds;
	private static SoundFXManager instance;
	
	public static SoundFXManager Instance
	{
		get {
			if(instance == null) {
				instance = GameObject.Find("SoundFXManager").GetComponent<SoundFXManager>();
			}
			
			return instance;
		}
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start () {
		AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();

		sounds = new Dictionary<string, AudioSource>();

		foreach(AudioSource source in audioSources) {
			// Dictionary.Add throws on a repeated key, so child names must be unique.
			sounds.Add(source.name, source);
		}
	}

	public void Enable(bool enable) {
		//turn on/off gameObject
		gameObject.SetActive(enable);
	}

	public void Play(string name) {
		//don't play if the gameObject is deactivated
		if(!gameObject.activeSelf || !sounds.ContainsKey(name)) {
			return;
		}

		sounds[name].Play();
	}

	public void Stop(string name) {
		//don't stop if the gameObject is deactivated
		if(!gameObject.activeSelf || !sounds.ContainsKey(name)) {
			return;
		}

		sounds[name].Stop();
	}
}
