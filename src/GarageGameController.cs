/*
 * Builds the garage scene: one car per entry in the cars data is loaded from resources and lined
 * up along negative x under carsTransform. The entry matching the saved index is left spinning at
 * full brightness, while the rest are dimmed and still. MoveSelection slides the whole row one
 * slot and cross-fades brightness between the old and new car. ConfirmCar turns the chosen car
 * forward, drives it out, saves the choice to the profile and loads the preloader. The moving
 * flag, set by each coroutine, makes both inputs ignore calls while an animation runs.
 */
using UnityEngine;
using System.Collections;

public class GarageGameController : MonoBehaviour {

	public Transform carsTransform;
	public float carsOffset = 2f;
	public float transitionTime = 1f;
	public float dimAmount = 0.2f;

	/// <summary>
	/// Index i holds the car built from the i-th key of the cars data, so the same index is what
	/// PrepareCarAndStartGame saves.
	/// </summary>
	private GameObject[] carList;
	private int currCarIndex;
	/// <summary>
	/// True while a slide or confirm animation runs; the confirm coroutine never clears it because
	/// the scene is replaced at its end.
	/// </summary>
	private bool moving;

	public GameObject CurrentCar {
		get {
			return carList[currCarIndex];
		}
	}
		
	public int CurrentCarIndex {
		get {
			return currCarIndex;
		}
	}

	// Use this for initialization
	void Awake () {

		currCarIndex = GameVariables.selectedGarageIndex;

		carList = new GameObject[AppConstants.Get("carsData").Count];

		Vector3 position = Vector3.zero;
		int cnt = 0;
		SimpleJSON.JSONClass jc = (SimpleJSON.JSONClass)AppConstants.Get("carsData");
		foreach (string carName in jc.Keys) {
			Object carPrefab = Resources.Load("Prefabs/Player/" + carName);
			GameObject newCar = Instantiate(carPrefab) as GameObject;
			carList[cnt] = newCar;
			newCar.transform.parent = carsTransform;
			newCar.transform.position = position;
			// Each next car sits carsOffset further along negative x, e.g. offset 2 gives x = 0,
			// -2, -4.
			position += carsOffset * Vector3.left;

			Spin spinScript = newCar.AddComponent<Spin>();
			spinScript.rotateSpeed = new Vector3(0, 30, 0);
			if (cnt != currCarIndex) {
				spinScript.enabled = false;
				Renderer[] renderers = newCar.GetComponentsInChildren<Renderer>();
				foreach (Renderer r in renderers) {
					r.material.color = new Color(dimAmount, dimAmount, dimAmount); 
				}
			}

			cnt++;
		}

		// Shifts the row by index × offset so the saved car sits where the first car was placed;
		// index 2 with offset 2 moves the row +4, bringing the car at -4 to 0.
		carsTransform.Translate(currCarIndex * carsOffset, 0, 0);
	}
		
	public void ConfirmCar() {

		if (moving) {
			return;
		}

		GameObject selected = carList[currCarIndex];
		// detach selected car from the collection so that we can move it
		selected.transform.parent = null;
		// disable spin code of selected car
		selected.GetComponent<Spin>().enabled = false;

		StartCoroutine(ConfirmCar(selected, transitionTime));
	}
		
	IEnumerator ConfirmCar(GameObject selected, float duration) {
		moving = true;
		// turns around to face forward
		float fromAngle = selected.transform.eulerAngles.y;
		// Turns toward whichever of 0 or 360 is nearer, so a car at 300 degrees rotates 60 degrees
		// forward instead of 300 back.
		float toAngle = fromAngle > 180? 360 : 0;
		Vector3 tempRot = selected.transform.eulerAngles;
		float timer = duration;
		while (timer > 0f) {
			float t = 1f-(timer/duration);
			tempRot.y = Mathf.SmoothStep(fromAngle, toAngle, t);
			selected.transform.eulerAngles = tempRot;
			timer -= Time.deltaTime;
			yield return null;
		}

		// moves forward
		Vector3 tempPos = selected.transform.position;
		timer = duration;
		while (timer > 0f) {
			float t = 1f-(timer/duration);
			// Sets z absolutely from 0 to 5 rather than relative to the start position; x and y
			// are kept.
			tempPos.z = Mathf.SmoothStep(0, 5, t);
			selected.transform.position = tempPos;
			timer -= Time.deltaTime;
			yield return null;
		}

		PrepareCarAndStartGame(selected);
	}

	void PrepareCarAndStartGame(GameObject selected) {
		// sets player car type
		PlayerCarDetail carDetail = selected.GetComponent<PlayerCarDetail>();
		GameVariables.selectedGarageIndex = currCarIndex;
		GameVariables.selectedCarPrefabName = carDetail.carPrefabName;
		PlayerProfile.Instance.SaveDown();

		// begins game by entering preloader
		Application.LoadLevel("Preloader");
	}
		
	public void MoveSelection(int sign) {

		// Rejects steps other than ±1 and any step past either end of the list.
		if (moving || (sign != 1 && sign != -1) || 
			currCarIndex + sign >= carList.Length || currCarIndex + sign < 0) {
			// cannot do anything, return
			return;
		}

		currCarIndex += sign;

		// enable selected transform's spin script
		carList[currCarIndex].GetComponent<Spin>().enabled = true;

		StartCoroutine(MoveCarsCoroutine(sign, transitionTime));
	}

	IEnumerator MoveCarsCoroutine(int sign, float duration) {
		moving = true;
		Vector3 tempPos = carsTransform.position;
		float fromX = carsTransform.position.x;
		float toX = fromX + sign*carsOffset;

		Renderer[] selectedRenderers = carList[currCarIndex].GetComponentsInChildren<Renderer>();
		// The previously selected car is one step back against sign.
		Renderer[] previousRenderers = carList[currCarIndex-sign].GetComponentsInChildren<Renderer>();

		float timer = duration;
		while (timer > 0f) {
			float t = 1f-(timer/duration);
			tempPos.x = Mathf.SmoothStep(fromX, toX, t);
			carsTransform.position = tempPos;

			// The incoming car brightens from dimAmount to 1 while the outgoing one darkens the
			// opposite way.
			float selectedShade = Mathf.SmoothStep(dimAmount, 1, t);
			Color selectedColor = new Color(selectedShade, selectedShade, selectedShade);
			foreach (Renderer r in selectedRenderers) { r.material.color = selectedColor; }

			float previousShade = Mathf.SmoothStep(1, dimAmount, t);
			Color previousColor = new Color(previousShade, previousShade, previousShade);
			foreach (Renderer r in previousRenderers) { r.material.color = previousColor; }

			timer -= Time.deltaTime;
			yield return null;
		}

		// Only after the slide does the old car stop spinning; the new one was enabled in
		// MoveSelection.
		carList[currCarIndex-sign].GetComponent<Spin>().enabled = false;

		moving = false;
	}
}
