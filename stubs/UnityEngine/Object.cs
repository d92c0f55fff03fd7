// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object, with Unity's null semantics.
using System;

namespace UnityEngine {
	public class Object {
		string _name = "";
		internal bool destroyed;
		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Unity writes the full type name here, as in "Cube (UnityEngine.GameObject)"; this stub
		/// writes only the short name, as in "Cube (GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// Deferred to the end of the frame; OnDestroy runs then.
		public static void Destroy(Object obj) {
			if (!IsNull(obj)) Engine.pendingDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.keep = true;
		}

		public static Object Instantiate(Object original) {
			if (original is Component c) {
				var map = Engine.Clone(c.gameObject, null, null);
				return map[c];
			}
			if (original is GameObject g) return Engine.Clone(g, null, null)[g];
			// Unity can copy any kind of Object, but this stub copies only a GameObject or a
			// Component and throws for anything else.
			throw new NotSupportedException("Instantiate of " + original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject g = original as GameObject ?? ((Component)original).gameObject;
			var map = Engine.Clone(g, position, rotation);
			return map[original];
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
