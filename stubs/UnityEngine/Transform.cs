// Stand-in for the Unity engine (UnityEngine): Transform, the position/rotation/scale hierarchy of game objects.
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal Vector3 lp = Vector3.zero, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return parentValue; }
			set {
				if (ReferenceEquals(value, parentValue)) return;
				for (Transform t = value; t != null; t = t.parentValue) if (t == this) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				parentValue?.children.Remove(this);
				parentValue = value;
				if (value != null) {
					value.children.Add(this);
					if (value.go.asset) foreach (GameObject g in Engine.Subtree(go, true)) g.asset = true;
				}
				position = p;
				rotation = r;
				ls = value == null ? s : Div(s, value.lossyScale);
				Engine.Wake(go);
			}
		}

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		/// <summary>
		/// The local scales are multiplied axis by axis, leaving out the parents' rotations, so the
		/// result matches Unity only when no rotated parent has uneven scale.
		/// </summary>
		public Vector3 lossyScale {
			get {
				Vector3 s = ls;
				for (Transform t = parentValue; t != null; t = t.parentValue) s = Vector3.Scale(s, t.ls);
				return s;
			}
		}
		public Vector3 position {
			get { return parentValue == null ? lp : parentValue.TransformPoint(lp); }
			set { lp = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentValue == null ? lr : parentValue.rotation * lr; }
			set { lr = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(p, lossyScale); }
		public Vector3 InverseTransformPoint(Vector3 p) { return Div(Quaternion.Inverse(rotation) * (p - position), lossyScale); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }

		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 f = worldPosition - position;
			if (f.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(f, worldUp);
		}
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }

		public Transform FindChild(string name) { return Find(name); }
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}
}
