/*
 * Lays ground pieces end to end along z under trackTransform, keeping a fixed count alive. Each
 * frame, once the oldest piece lies fully behind cleanupTransform, it is destroyed and a new one
 * is appended at the far end. With shuffle on, prefabs come in runs of sectionMin to sectionMax
 * copies; with it off, prefab 0 repeats.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroundManager : MonoBehaviour {

	public Transform trackTransform;
	public Transform cleanupTransform;
	public int groundsNum = 5;
	public float initPosZ;
	public int sectionMin = 5;
	public int sectionMax = 10;
	public GameObject[] groundPrefabs;

	private Vector3 currSpawn = Vector3.zero;
	private int currPrefabIdx = -1;
	private int currSectionCount;
	private LinkedList<Ground> groundList;
	private bool shuffle = true;

	public bool Shuffle {
		get {
			return shuffle;
		}
		set {
			shuffle = value;
			if (!shuffle) {
				currPrefabIdx = 0;
			}
		}
	}

	// Use this for initialization
	void Start () {		

		currSpawn = new Vector3(0f, 0f, initPosZ);
		groundList = new LinkedList<Ground>();

		for (int i = 0; i < groundsNum; ++i) {
			InstantiateNextGround();
		}
	}

	// Update is called once per frame
	void Update () {		
		Ground first = groundList.First.Value;		
		if (first.transform.position.z + first.groundLength < cleanupTransform.position.z) {
			Destroy(first.gameObject);
			groundList.RemoveFirst();
			InstantiateNextGround();
		}
	}

	void InstantiateNextGround() {

		if (shuffle) {
			if (currSectionCount > 1) {
				// continue spawning
				currSectionCount--;
			} else {
				// select new ground to spawn
				int idx = UnityEngine.Random.Range(0, groundPrefabs.Length);
				if (idx == currPrefabIdx) {
					// choose another if same as last ground
					idx = (idx+1)%groundPrefabs.Length;
				}
				currPrefabIdx = idx;
				// randomize next spawn length
				currSectionCount = UnityEngine.Random.Range(sectionMin, sectionMax+1);
			}
		}
			
		Ground ground = (Instantiate(groundPrefabs[currPrefabIdx]) as GameObject).GetComponent<Ground>();
		ground.transform.parent = trackTransform;
		ground.transform.position = currSpawn;

		currSpawn.z += ground.groundLength;
		groundList.AddLast(ground);
	}
}
