/*
 * Holds a ground piece's length, used to place the next one.
 */
using UnityEngine;

public class Ground : MonoBehaviour {

	public float groundLength;

}
