/*
 * Makes an obstacle car weave between lanes: every switchLaneInterval seconds, once the car is
 * idle, it switches one lane in its current direction and reverses at either edge lane. The
 * starting direction is random.
 */
using UnityEngine;

public class PingpongCarController : MonoBehaviour {

	public float switchLaneInterval = 5;
	private float switchLaneTimer;
	private Car car;
	private CarStates.SwitchLaneDirection currDirection;

	// Use this for initialization
	void Start () {
		car = gameObject.GetComponent<Car>();
		currDirection = UnityEngine.Random.value > 0.5f? CarStates.SwitchLaneDirection.Left : CarStates.SwitchLaneDirection.Right;
		switchLaneTimer = switchLaneInterval;
	}
	
	// Update is called once per frame
	void Update () {
		switchLaneTimer -= Time.deltaTime;
		// If the car is busy when the timer runs out, the timer stays negative and the switch
		// happens on the first idle frame.
		if (switchLaneTimer < 0 && car.currState == car.idleState) {
			if (car.currLane == GameConstants.LaneMax) {
				car.SwitchToState(car.switchLeftState);
				currDirection = CarStates.SwitchLaneDirection.Left;
			} else if (car.currLane == GameConstants.LaneMin) {
				car.SwitchToState(car.switchRightState);
				currDirection = CarStates.SwitchLaneDirection.Right;
			} else {
				if (currDirection == CarStates.SwitchLaneDirection.Left) {
					car.SwitchToState(car.switchLeftState);
				} else {
					car.SwitchToState(car.switchRightState);
				}
			}
			switchLaneTimer = switchLaneInterval;
		}
	}
}
