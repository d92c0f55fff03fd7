// Stand-in for the Unity engine (UnityEngine): asset and presentation holders (textures, text assets, Resources,
// asset bundles, audio, renderers, materials, shaders, particles, cameras, GUIText/GUITexture). Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public class Texture : Object { }

	public class Texture2D : Texture {
		/// <summary>
		/// Width and height are ignored here, unlike Unity, which creates the texture at that size.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public class TextAsset : Object {
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources {
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		// A registered asset, else a TextAsset read from Resources/<path>.* beside the program.
		public static Object Load(string path) {
			if (assets.TryGetValue(path, out Object o)) return o;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			// Any matching file, whatever its extension, comes back as a TextAsset here, where
			// Unity gives the asset's own type, such as a texture for an image.
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) {
				if (f.EndsWith(".meta")) continue;
				var t = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
				assets[path] = t;
				return t;
			}
			return null;
		}
	}

	public class AssetBundle : Object {
		public readonly byte[] bytes;
		public AssetBundle(byte[] bytes) { this.bytes = bytes; }
	}

	public class AudioClip : Object {
		public float length { get; private set; }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		[NonSerialized] bool playing;
		[NonSerialized] double startTime;
		public bool isPlaying {
			get { return playing && (clip == null || clip.length <= 0 || Engine.time - startTime < clip.length); }
		}
		// Logs the source's name as a played sound (EngineHost.TakeSounds); a source with no clip plays nothing.
		public void Play() {
			if (clip == null || !enabled || !gameObject.live || !gameObject.activeInHierarchy) return;
			playing = true;
			startTime = Engine.time;
			EngineHost.sounds.Add(gameObject.name);
		}
		public void Stop() { playing = false; }
	}

	public class AudioListener : Behaviour {
		public static float volume { get; set; } = 1f;
	}

	public class Renderer : Component {
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		[NonSerialized] bool instanced;
		// The first access gives this renderer its own copy, as Unity does.
		public Material material {
			get {
				if (!instanced) {
					sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
					instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object {
		public Shader shader { get; set; }
		public Color color { get; set; } = new Color(1, 1, 1, 1);
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
		public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
	}

	public class Shader : Object {
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		Shader() { }
		public static Shader Find(string name) {
			// An unknown name still gets a new shader here, so this never returns null, unlike
			// Unity, which returns null for a shader it cannot find.
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class ParticleSystem : Component {
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing; } }
		// As Unity's default, with the particle systems below it.
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.playing = true; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.playing = false; }
	}

	public class Camera : Behaviour {
		public static Camera main {
			get {
				foreach (GameObject g in Engine.objects)
					if (g.live && g.activeInHierarchy && g.tag == "MainCamera") {
						Camera c = g.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}
	}

	public class GUIText : Behaviour {
		public string text { get; set; } = "";
		Material _material;
		public Material material { get { return _material ?? (_material = new Material((Shader)null)); } set { _material = value; } }
	}

	public class GUITexture : Behaviour {
		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }
	}
}
