/*
 * Makes a car dodge after a crash. A collision is flagged when the first contact normal's z is
 * below −0.5. Once the car is idle again, a 5-unit forward raycast that hits something triggers a
 * lane change.
 */
using UnityEngine;

public class CrashSwitchCarController : MonoBehaviour {
    private Car car;
    private bool crashed;

    void Start () {
        car = this.gameObject.GetComponent<Car>();
    }

    void OnCollisionEnter(Collision collision) {
        if (collision.contacts[0].normal.z < -0.5f) {
            crashed = true;
        }
    }

    void Update () {
        if (crashed && car.currState == car.idleState) {
            crashed = false;
            ResolveSwitchLanes();
        }
    }

    private void ResolveSwitchLanes() {
        if (Physics.Raycast(this.transform.position, Vector3.forward, 5f)) {
            // An edge lane only moves inward. Middle lanes choose left or right with equal chance.
            if (car.currLane == GameConstants.LaneMax) {
                car.SwitchToState(car.switchLeftState);
            } else if (car.currLane == GameConstants.LaneMin) {
                car.SwitchToState(car.switchRightState);
            } else {
                if (Random.value > 0.5f) {
                    car.SwitchToState(car.switchRightState);
                } else {
                    car.SwitchToState(car.switchLeftState);
                }
            }
        }
    }
}
