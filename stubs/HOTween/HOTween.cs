// Small working replacement of the HOTween tweening library (Holoville.HOTween), written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Holoville.HOTween {
	public enum EaseType { Linear, EaseInQuint, EaseOutQuint }

	// What a tween changes: each Prop adds a member to animate, Ease sets the curve (Linear by default).
	public class TweenParms {
		internal readonly List<PropParm> props = new List<PropParm>();
		internal EaseType ease = EaseType.Linear;

		public TweenParms Prop(string name, object value) => Prop(name, value, false);

		public TweenParms Prop(string name, object value, bool isRelative) {
			props.Add(new PropParm { name = name, value = Convert.ToSingle(value), relative = isRelative });
			return this;
		}

		public TweenParms Ease(EaseType easeType) {
			ease = easeType;
			return this;
		}
	}

	internal class PropParm {
		public string name;
		public float value, from, to;
		public bool relative;
		public FieldInfo field;
		public PropertyInfo property;
	}

	// Animates number fields or properties (any access level) of one target over a duration.
	public class Tweener {
		readonly object target;
		readonly float duration;
		readonly TweenParms parms;
		float elapsed;
		bool started;

		internal Tweener(object target, float duration, TweenParms parms) {
			this.target = target;
			this.duration = duration;
			this.parms = parms;
		}

		// Start values are taken here, when the tween first runs.
		void Begin() {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (PropParm p in parms.props) {
				for (Type t = target.GetType(); t != null && p.field == null && p.property == null; t = t.BaseType) {
					p.property = t.GetProperty(p.name, flags);
					if (p.property == null)
						p.field = t.GetField(p.name, flags);
				}
				if (p.field == null && p.property == null)
					throw new MissingMemberException(target.GetType().Name, p.name);
				p.from = Convert.ToSingle(p.field != null ? p.field.GetValue(target) : p.property.GetValue(target));
				p.to = p.relative ? p.from + p.value : p.value;
			}
			started = true;
		}

		// Advances by dt seconds; returns the time left over once the tween is complete, else -1.
		internal float Advance(float dt) {
			if (target is UnityEngine.Object o && o == null)
				return 0f; // the target was destroyed
			if (!started)
				Begin();
			elapsed += dt;
			float k = Curve(duration <= 0f ? 1f : Math.Min(elapsed / duration, 1f));
			foreach (PropParm p in parms.props) {
				float v = p.from + (p.to - p.from) * k;
				if (p.field != null)
					p.field.SetValue(target, Convert.ChangeType(v, p.field.FieldType));
				else
					p.property.SetValue(target, Convert.ChangeType(v, p.property.PropertyType));
			}
			return elapsed >= duration ? elapsed - duration : -1f;
		}

		float Curve(float t) {
			float u = 1f - t;
			switch (parms.ease) {
				case EaseType.EaseInQuint: return t * t * t * t * t;
				case EaseType.EaseOutQuint: return 1f - u * u * u * u * u;
				default: return t;
			}
		}
	}

	// Plays its tweens one after another once Play is called.
	public class Sequence {
		readonly List<Tweener> tweens = new List<Tweener>();
		int current;

		// The tween leaves the list of freely running tweens and waits for its turn.
		public void Append(Tweener tween) {
			HOTween.running.Remove(tween);
			tweens.Add(tween);
		}

		public void Play() => HOTween.Run(this);

		public void Kill() => HOTween.running.Remove(this);

		internal float Advance(float dt) {
			while (current < tweens.Count) {
				float left = tweens[current].Advance(dt);
				if (left < 0f)
					return -1f;
				current++;
				dt = left;
			}
			return dt;
		}
	}

	public static class HOTween {
		// Running tweens and sequences; each is dropped when it completes or throws.
		internal static readonly List<object> running = new List<object>();
		static HOTweenRunner runner;

		// The tween plays at once, unless it is appended to a Sequence.
		public static Tweener To(object target, float duration, TweenParms parms) {
			var tween = new Tweener(target, duration, parms);
			Run(tween);
			return tween;
		}

		internal static void Run(object item) {
			if (runner == null) {
				var go = new UnityEngine.GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<HOTweenRunner>();
			}
			if (!running.Contains(item))
				running.Add(item);
		}

		internal static void Update(float dt) {
			foreach (object item in running.ToArray()) {
				float left;
				try {
					left = item is Sequence seq ? seq.Advance(dt) : ((Tweener)item).Advance(dt);
				} catch (Exception e) {
					UnityEngine.Debug.LogException(e);
					left = 0f;
				}
				if (left >= 0f)
					running.Remove(item);
			}
		}
	}

	// Hidden object that advances the running tweens each frame on scaled time.
	internal class HOTweenRunner : UnityEngine.MonoBehaviour {
		void Update() => HOTween.Update(UnityEngine.Time.deltaTime);
	}
}
