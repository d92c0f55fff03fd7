// Small working replacement of the TouchScript gesture library, written from its callers in src/.
using System;
using UnityEngine;

namespace TouchScript.Events {
	public class GestureStateChangeEventArgs : EventArgs {
		public TouchScript.Gestures.Gesture.GestureState State { get; private set; }
		public TouchScript.Gestures.Gesture.GestureState PreviousState { get; private set; }

		public GestureStateChangeEventArgs(TouchScript.Gestures.Gesture.GestureState state, TouchScript.Gestures.Gesture.GestureState previousState) {
			State = state;
			PreviousState = previousState;
		}
	}
}

namespace TouchScript.Gestures {
	// A gesture component: raises StateChanged on every change of State.
	public class Gesture : MonoBehaviour {
		public enum GestureState { Possible, Began, Changed, Ended, Cancelled, Failed, Recognized }

		private GestureState state = GestureState.Possible;

		public event EventHandler<TouchScript.Events.GestureStateChangeEventArgs> StateChanged;

		public GestureState State {
			get { return state; }
			protected set {
				if (value == state)
					return;
				GestureState previous = state;
				state = value;
				if (StateChanged != null)
					StateChanged(this, new TouchScript.Events.GestureStateChangeEventArgs(value, previous));
			}
		}
	}

	// Recognises a quick drag of the touch (mouse button 0): at least minDistance pixels within
	// flickTime seconds. It is recognised as soon as the distance is reached, or on release; one
	// touch gives at most one flick. A touch that ends without it fails.
	public class FlickGesture : Gesture {
		public float minDistance = 50f;
		public float flickTime = 0.5f;

		private bool touching, done;
		private Vector2 startPosition;
		private float startTime;

		// End minus start of the recognised drag, in screen pixels.
		public Vector2 ScreenFlickVector { get; private set; }

		private void Update() {
			Vector3 mouse = Input.mousePosition;
			Vector2 position = new Vector2(mouse.x, mouse.y);
			bool down = Input.GetMouseButton(0);
			if (down && !touching) {
				touching = true;
				done = false;
				startPosition = position;
				startTime = Time.time;
				State = GestureState.Possible;
				return;
			}
			if (!touching)
				return;
			if (!done) {
				Vector2 delta = position - startPosition;
				if (Time.time - startTime > flickTime) {
					done = true;
					State = GestureState.Failed;
				}
				else if (delta.magnitude >= minDistance) {
					done = true;
					ScreenFlickVector = delta;
					State = GestureState.Recognized;
				}
			}
			if (!down) {
				touching = false;
				if (!done)
					State = GestureState.Failed;
			}
		}
	}
}
