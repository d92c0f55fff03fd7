// Stand-in for the Unity engine (UnityEngine): GameObject, a named, tagged holder of components in the transform hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, keep, activeSelfValue = true;
		readonly Transform _transform;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			_transform = new Transform();
			_transform.go = this;
			components.Add(_transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = _transform; t != null; t = t.parentValue)
					if (!t.go.activeSelfValue) return false;
				return true;
			}
		}
		internal bool live { get { return !asset && !destroyed; } }

		public void SetActive(bool value) {
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			if (value) Engine.Wake(this);
			else foreach (GameObject g in Engine.Subtree(this, true)) Engine.StopCoroutines(g, null, null);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null)
						AddComponent(req == typeof(Collider) ? typeof(BoxCollider) : req);
			Component c = Engine.NewComponent(this, type);
			if (c is MonoBehaviour) Engine.InitSerialized(c);
			Engine.Wake(this);
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() {
			foreach (GameObject g in Engine.Subtree(this, false)) {
				T c = g.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var list = new List<T>();
			foreach (GameObject g in Engine.Subtree(this, includeInactive)) list.AddRange(g.GetComponents<T>());
			return list.ToArray();
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		static GameObject FindLive(Predicate<GameObject> match) {
			foreach (GameObject g in Engine.objects)
				if (g.live && g.activeInHierarchy && match(g)) return g;
			return null;
		}
		/// <summary>
		/// Only the whole name is compared, so a slash-separated parent/child path finds nothing
		/// here, whereas Unity follows such a path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) { return FindLive(g => g.name == name); }
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return FindLive(g => g.tag == tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	}
}
