/*
 * Turns the object every frame so that it faces along the main camera's view, like a billboard.
 * The chosen axis, rotated by the camera's rotation, serves as its up direction. reverseFace flips
 * which way it faces.
 */
using UnityEngine;

public class CameraFacing : MonoBehaviour {
	private Camera		referenceCamera;
	public bool			reverseFace = false;
	public enum Axis	{	up, down, left, right, forward, back	};
	public Axis			axis		= Axis.up;
	
	public Vector3 GetAxis (Axis refAxis){
		switch(refAxis){
		case Axis.down:
			return Vector3.down;
		case Axis.forward:
			return Vector3.forward;
		case Axis.back:
			return Vector3.back;
		case Axis.left:
			return Vector3.left;
		case Axis.right:
			return Vector3.right;
		}
		
		// Axis.up, and any value not listed above, falls through to Vector3.up.
		return Vector3.up;
	}
	
	void Awake (){
		if(!referenceCamera)
			referenceCamera = Camera.main;
	}
	
	void Update (){
		// Aims at a point one unit along the camera's back direction, or its forward direction
		// when reverseFace is set. This makes the object's forward parallel to the camera's view
		// rather than pointing at the camera's position.
		Vector3	targetPos	= transform.position + referenceCamera.transform.rotation * (reverseFace ? Vector3.forward : Vector3.back);
		Vector3 targetOrientation = referenceCamera.transform.rotation * GetAxis(axis);
		transform.LookAt(targetPos, targetOrientation);
	}
}
