/*
 * Moves the object back and forth along direction as a sine wave of amplitude amp and frequency
 * freq, while still keeping any movement made by other scripts.
 */
using UnityEngine;

public class Oscillate : MonoBehaviour {
	public float	freq = 1;
	public float	amp = 1;
	public float	offset;
	public Vector3	direction	= new Vector3(0,1,0);
	private float	timer		= 0;
	private float	amount		= 0;
	private Vector3	truePos;
	
	// Update is called once per frame
	void Update (){
		timer += Time.deltaTime;
		// Subtracts last frame's displacement to recover the base position, so outside movement is
		// not overwritten.
		truePos = transform.position - amount * direction;
		amount = Mathf.Sin((timer * 360 * freq + offset) * Mathf.Deg2Rad) * amp;
		
		transform.position = truePos + amount * direction;
	}
}
