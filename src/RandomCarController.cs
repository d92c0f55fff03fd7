/*
 * Makes an idle car change lanes at random times, using a countdown that is reset each time to a
 * value between the min and max interval.
 */
using UnityEngine;

public class RandomCarController : MonoBehaviour {
    public float switchLaneIntervalMin = 5;
    public float switchLaneIntervalMax = 15;

    private float switchLaneTimer;

    private Car car;

	// Use this for initialization
	void Start () {
        car = gameObject.GetComponent<Car>(); 
        switchLaneTimer = Random.Range(switchLaneIntervalMin, switchLaneIntervalMax);
	}
	
	// Update is called once per frame
	void Update () {
        // While the car isn't idle the timer keeps going below zero, so the switch happens on its
        // first idle frame.
        switchLaneTimer -= Time.deltaTime;

        // Attempt to switch lanes
        if (switchLaneTimer < 0 && car.currState == car.idleState)
        {
            // At either edge lane the car can only move inward; otherwise left and right are
            // equally likely.
            if (car.currLane == GameConstants.LaneMax)
                car.SwitchToState(car.switchLeftState);
            else if (car.currLane == GameConstants.LaneMin)
                car.SwitchToState(car.switchRightState);
            else if (Random.value > 0.5f)
                car.SwitchToState(car.switchRightState);
            else
                car.SwitchToState(car.switchLeftState);

            switchLaneTimer = Random.Range(switchLaneIntervalMin, switchLaneIntervalMax);
        }
	}
}
