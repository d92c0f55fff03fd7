/*
 * Spawns a shadow from a prefab that follows this object's x and z position and its y rotation,
 * and destroys it together with this object.
 */
using UnityEngine;

public class SimpleQuadShadow : MonoBehaviour {
	public GameObject shadowPrefab;
	private GameObject shadow;
	
	private GameObject Shadow{
		get{	return shadow;	}
	}
	
	void Start(){
		shadow = Instantiate(shadowPrefab) as GameObject;
		shadow.name = "ShadowQuad_" + transform.name;
		LinkPosition	sPosCont = shadow.AddComponent<LinkPosition>();
		sPosCont.target = transform;
		// With y zeroed, the shadow stays at its starting height, because LinkPosition adds the
		// shadow's Start position as an offset.
		sPosCont.axes = new Vector3(1, 0, 1);
		LinkRotation	sRotCont = shadow.AddComponent<LinkRotation>();
		sRotCont.target = transform;
		sRotCont.axes = new Vector3(0, 1, 0);
	}
	
	void OnDestroy(){
		Destroy(shadow);
	}
}
