/*
 * Blinks a child light while its parent car changes lanes. The light uses its authored local
 * position for right moves and a mirror of it in x for left moves, and its renderer toggles every
 * period seconds.
 */
using UnityEngine;

public class CarBlinker : MonoBehaviour {
    public float period = 0.5f;
    private float timer;
    private Car car;
    private bool on;
    private Vector3 rightPos, leftPos;

    void Start () {
        car = this.transform.parent.GetComponent<Car>();
        rightPos = this.transform.localPosition;
        leftPos = this.transform.localPosition;
        leftPos.x = -leftPos.x;
    }

    void Update () {
        if (car.State == car.switchRightState) {
            on = true;
            this.transform.localPosition = rightPos;
        } else if (car.State == car.switchLeftState) {
            on = true;
            this.transform.localPosition = leftPos;
        } else {
            on = false;
        }

        if (on) {
            timer += Time.deltaTime;
            if (timer > period) {
                this.renderer.enabled = !this.renderer.enabled;
                timer = 0;
            }
        } else {
            this.renderer.enabled = false;
            // Setting the timer to period while off means the first frame of a switch toggles the
            // light on at once, instead of waiting a full period.
            timer = period;
        }
    }
}
