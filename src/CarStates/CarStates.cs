/*
 * Car behaviours are state objects that share one Car and are switched by Car.SwitchToState, which
 * calls ExitState on the old state and EnterState on the new. Idle and lane switching rewrite the
 * car's velocity each physics step from currSpeed. Crashed and exploded give an upward kick and
 * then leave the motion to physics. The timed states count down in Update: a crash ends by
 * steering to the nearest lane, and an explosion ends by destroying the car.
 */
using UnityEngine;

namespace CarStates {
    public enum SwitchLaneDirection { None, Left, Right }

    public abstract class CarState {
        protected Car car;

        public CarState (Car car_) {
            car = car_;
        }

        internal virtual void EnterState() { }
        internal virtual void Update() { }
        internal virtual void FixedUpdate() { }
        internal virtual void ExitState() { }
    }

    public class CrashedState : CarState {
        private float timer;

        public CrashedState (Car car) : base(car) { }

        /// <summary>
        /// Kicks the car upward and clears grounded so HandleGravity pulls it back down. There is
        /// no FixedUpdate here, so velocity is not rewritten while crashed.
        /// </summary>
        internal override void EnterState() {
            timer = GameConstants.carCrashedDuration;
            car.grounded = false;
            car.rigidbody.velocity = new Vector3(
                car.rigidbody.velocity.x, GameConstants.carCrashUpVelocity, car.rigidbody.velocity.z);
        }

        internal override void Update() {
            timer -= Time.deltaTime;
            if (timer < 0f) {
                // This switches to a lane-switch state, which runs ExitState and stops the
                // countdown.
                car.MoveToClosestLane();
            }
        }

        internal override void ExitState() {
            // Driving resumes at whatever forward speed the crash left.
            this.car.currSpeed = this.car.rigidbody.velocity.z;
        }
    }

    public class ExplodedState : CarState {
        private float timer;
        
        public ExplodedState (Car car) : base(car) { }

        internal override void EnterState() {
            timer = GameConstants.carExplodedDuration;
            SoundFXManager.Instance.Play("CarExplosion");

            // With checkGround off, HandleGravity never lands the wreck, so it keeps falling. The
            // trigger collider stops collision callbacks, and lifting the constraints lets the
            // random angular velocity spin it.
            car.grounded = false;
            car.checkGround = false;
            car.animateRotation = false;
            car.rigidbody.constraints = RigidbodyConstraints.None;
            car.collider.isTrigger = true;
            car.rigidbody.velocity = new Vector3(
                car.rigidbody.velocity.x, GameConstants.carExplodeUpVelocity, car.rigidbody.velocity.z);
            car.rigidbody.angularVelocity = Random.onUnitSphere * GameConstants.carExplodeAVelocity;
            GameVariables.carsDestroyed++;
        }

        internal override void Update() {
            timer -= Time.deltaTime;
            if (timer < 0f) {
                GameObject.Destroy(car.gameObject);
            }
        }
    }

    public class IdleState : CarState {
        public IdleState(Car car) : base(car) { }

        internal override void EnterState() {
            // Snaps x to the lane's integer position, removing any overshoot left by the slide.
            car.rigidbody.position = new Vector3(car.currLane, car.rigidbody.position.y, car.rigidbody.position.z);
        }

        internal override void FixedUpdate() {
            // Speed changes only on the ground. Zero x velocity holds the car in its lane.
            if (car.grounded) {
                car.Accelerate();
            }
            car.rigidbody.velocity = new Vector3(0, car.rigidbody.velocity.y, car.currSpeed);
        }
    }

    public class SwitchLanesState : CarState {
        private SwitchLaneDirection laneDirection;
        private float direction;
        private PlayerCarController player;
        public SwitchLanesState(Car car, bool right) : base(car) {
            laneDirection = right ? SwitchLaneDirection.Right : SwitchLaneDirection.Left;
            direction = right ? 1 : -1;
            // This is null on cars without PlayerCarController, so those cars stop after one lane.
            player = car.gameObject.GetComponent<PlayerCarController>();
        }

        internal override void EnterState() {
            ChangeCurrLane((int)direction);
        }

        internal override void FixedUpdate() {
            if (car.grounded) {
                car.Accelerate();
            }
            float displacement = car.currLane - car.rigidbody.position.x;
            // A product of zero or less means the target x has been reached or passed. The car
            // settles to idle unless the player still holds a lane input and the edge test (lane
            // times direction against LaneMax) allows it. In that case the next lane becomes the
            // target and the slide goes on.
            if (direction * displacement <= 0.0f) {
                if (player == null 
                    || player.switchLaneInput == SwitchLaneDirection.None 
                    || (int)direction * car.currLane >= GameConstants.LaneMax) {
                    car.rigidbody.velocity = new Vector3(0, car.rigidbody.velocity.y, car.currSpeed);
                    car.SwitchToState(car.idleState);
                    return;
                } else {
                    ChangeCurrLane((int)direction);
                }
            }
            car.rigidbody.velocity = new Vector3(direction * car.switchSpeed, car.rigidbody.velocity.y, car.currSpeed);
        }

        internal override void ExitState() {
        }

        /// <summary>
        /// The result is clamped to [LaneMin, LaneMax], so a step past an edge leaves the target
        /// unchanged.
        /// </summary>
        private void ChangeCurrLane(int change) {
            car.currLane = car.currLane + change;
            car.currLane = Mathf.Min(car.currLane, GameConstants.LaneMax);
            car.currLane = Mathf.Max(car.currLane, GameConstants.LaneMin);
        }

        public override string ToString() {
            return "Switch"+laneDirection.ToString();
        }
    }
}
