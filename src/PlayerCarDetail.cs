/*
 * Holds the prefab name the garage stores as the chosen car.
 */
using UnityEngine;

public class PlayerCarDetail : MonoBehaviour {

	public string carPrefabName;
}
