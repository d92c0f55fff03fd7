/*
 * Drives one car that moves forward along z and changes lanes along x, where each lane is an
 * integer x position. Behaviour lives in CarStates objects: Unity's Update and FixedUpdate are
 * forwarded to the current state, and collisions and triggers switch states through SwitchToState.
 * Gravity is applied by hand, and ground is the plane y = 0, so jumping and landing depend on
 * grounded and checkGround. A tilt is worked out each physics step from where the body was a few
 * steps earlier.
 */
using UnityEngine;
using System.Collections.Generic;

public class Car : MonoBehaviour {
    public float acceleration = 1f;
    public float topSpeed = 10f;
    public float jumpHeight = 1f;
    public float switchSpeed = 2f;
    public float turnRadius = 1f;
    public float jumpRadius = 2f;
    public int turnLagFrames = 5;
    public float deceleration = 10f;

    public float initSpeed;
    private float jumpSpeed;
    internal float currSpeed;
    internal int currLane;

    internal bool grounded = false;
    internal bool checkGround = true;
    internal bool animateRotation = true;

    internal CarStates.CarState
        idleState,switchRightState,switchLeftState,crashedState,explodedState,currState;

    internal bool isPlayer;
    internal bool isBraking;

    private LinkedList<Vector3> prevPositions;

    public float CurrentSpeed { get { return currSpeed; } }
    public CarStates.CarState State { get { return currState; } }

    /// <summary>
    /// Built-in gravity is off because HandleGravity adds it, and rotation is frozen so physics
    /// does not spin the car while AnimateRotation sets the tilt. The states are built here, in
    /// Awake, so other components can compare against them from their own Start.
    /// </summary>
    void Awake() {
        this.rigidbody.useGravity = false;
        this.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

        idleState = new CarStates.IdleState(this);
        switchRightState = new CarStates.SwitchLanesState(this, true);
        switchLeftState = new CarStates.SwitchLanesState(this, false);
        crashedState = new CarStates.CrashedState(this);
        explodedState = new CarStates.ExplodedState(this);

        currState = idleState;
    }

    void Start() {
        currSpeed = initSpeed;
        // This is the launch speed that peaks at jumpHeight under constant gravity, v = sqrt(2hg).
        // With jumpHeight 1 and gravity -9.81 it is about 4.43.
        jumpSpeed = Mathf.Sqrt(2 * jumpHeight * -Physics.gravity.y);
        prevPositions = new LinkedList<Vector3>();
        prevPositions.AddLast(this.rigidbody.position);
        isPlayer = this.gameObject.CompareTag("Player");
        // A car may start off-lane: this picks the nearest lane and starts sliding toward it.
        MoveToClosestLane();
    }
    
    void Update() {
        currState.Update();
    }
    
    void FixedUpdate() {
        currState.FixedUpdate();
        HandleGravity();
        if (animateRotation) {
            AnimateRotation();
        }
    }
    
    void OnCollisionEnter(Collision collision) {
        SwitchToState(crashedState);
    }

    void OnTriggerEnter(Collider other) {
        if (!isPlayer && other.CompareTag("Weapon")) {
            SwitchToState(explodedState);
        } else if (!isPlayer && other.CompareTag("Player") 
                   && other.GetComponent<PlayerCarController>().hasStarMode) {
            SwitchToState(explodedState);
        }
    }

    /// <summary>
    /// Switching to the current state does nothing, so repeated collisions while crashed do not
    /// restart the crash timer.
    /// </summary>
    public void SwitchToState(CarStates.CarState state) {
        if (this.currState == state) { return; }
        currState.ExitState();
        currState = state;
        currState.EnterState();
    }

    /// <summary>
    /// The first step below y = 0 counts as landing: vertical velocity is zeroed and the body is
    /// lifted to float.Epsilon. grounded then stays true until Jump or a state clears it. Gravity
    /// force is added only while airborne.
    /// </summary>
    private void HandleGravity() {
        if (checkGround && !grounded) {
            if (this.rigidbody.position.y < 0) {
                grounded = true;
                this.rigidbody.velocity = new Vector3(this.rigidbody.velocity.x, 0, this.rigidbody.velocity.z);
                this.rigidbody.position = new Vector3(this.rigidbody.position.x, float.Epsilon, this.rigidbody.position.z);
            }
        }
        if (!grounded) {
            this.rigidbody.AddForce(Physics.gravity);
        }
    }

    private void AnimateRotation() {
        Vector3 prev = prevPositions.First.Value;
        // The tilt compares the position with the oldest stored one: sideways offset over
        // turnRadius, vertical offset over jumpRadius. Moving 0.5 right with turnRadius 1 gives
        // atan2(-0.5, 1) = -26.6°, negated to 26.6° about the up axis.
        float pitch = -Mathf.Rad2Deg * Mathf.Atan2(prev.x - this.rigidbody.position.x, turnRadius);
        float roll = Mathf.Rad2Deg * Mathf.Atan2(prev.y - this.rigidbody.position.y, jumpRadius);
        this.rigidbody.rotation = Quaternion.AngleAxis(pitch, Vector3.up) * Quaternion.AngleAxis(roll, Vector3.right);

        prevPositions.AddLast(this.rigidbody.position);
        // At most turnLagFrames positions are kept, so the reference point trails that many
        // physics steps behind.
        if (prevPositions.Count > turnLagFrames) {
            prevPositions.RemoveFirst();
        }
    }

    public void Jump() {
        this.rigidbody.velocity = new Vector3(this.rigidbody.velocity.x, jumpSpeed, this.rigidbody.velocity.z);
        grounded = false;
    }

    public void Accelerate() {
        // Braking lowers speed by deceleration per second and stops at zero.
        if (isBraking) {
            if (currSpeed > 0f) {
                currSpeed -= Time.fixedDeltaTime * deceleration;
            } else {
                currSpeed = 0f;
            }
        } else if (topSpeed > 0f) {
            // Speed eases toward topSpeed, gaining acceleration × (1 − currSpeed/topSpeed) per
            // second. With acceleration 1, topSpeed 10 and speed 5 it gains 0.5/s, and at 10 it
            // gains nothing. A topSpeed of 0 or less skips this.
            float a = acceleration / topSpeed;
            currSpeed += (acceleration - a * currSpeed) * Time.deltaTime;
        }
    }

    public void MoveToClosestLane() {
        // Rounds the clamped x to a lane, then sets currLane one lane back so that the switch
        // state's entry step (+1 right, −1 left) lands on it. With x = 0.7: lane 1, currLane 0,
        // switch right, back to 1. With x = 0.3: lane 0, currLane 1, switch left, back to 0. An x
        // exactly on a lane takes the left branch and ends on that lane.
        currLane = Mathf.RoundToInt(Mathf.Clamp(this.rigidbody.position.x, GameConstants.LaneMin, GameConstants.LaneMax));
        if (currLane > this.rigidbody.position.x) {
            currLane--;
            SwitchToState(switchRightState);
        } else {
            currLane++;
            SwitchToState(switchLeftState);
        }
    }
} 
