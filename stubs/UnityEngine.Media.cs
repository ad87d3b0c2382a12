// Stand-in for Unity's audio, rendering, animation, camera, light and resource loading (UnityEngine).
// Nothing is drawn or heard: each part keeps its state so it can be read (what played, what is shown, where).
// Written from the game's callers and Unity's documentation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class AudioClip : Object { public float length; }

	public class AudioSource : Behaviour
	{
		public static readonly List<AudioClip> played = new List<AudioClip>();
		public AudioClip clip;
		public bool loop;
		public float volume = 1f, minDistance = 1f, maxDistance = 500f, panLevel = 1f, pitch = 1f;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		float endsAt = -1f;
		public bool isPlaying { get { return endsAt >= 0 && (loop || Time.time < endsAt); } }
		public void Play()
		{
			if (clip == null) return;
			played.Add(clip);
			endsAt = Time.time + clip.length;
		}
		public void Stop() { endsAt = -1f; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		/// <summary>
		/// volumeScale is ignored and the clip is only added to played; Unity plays it with its
		/// volume multiplied by volumeScale.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) played.Add(c); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { PlayClipAtPoint(c, position, 1f); }
		/// <summary>
		/// Position and volume are ignored and only the clip is recorded in played; Unity plays the
		/// clip from a temporary object placed at position.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { if (c != null) played.Add(c); }
	}
	public class AudioListener : Behaviour { }

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader carrying that name in this stub, unlike Unity, which returns
		/// null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color c) { pixels[(y % height) * width + x % width] = c; }
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		/// <summary>
		/// Empty here, and pixels written by SetPixel can be read back at once; in Unity, Apply
		/// uploads the changed pixels to the graphics card.
		/// </summary>
		public void Apply() { }
	}
	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		internal readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; color = source.color;
			foreach (var p in source.floats) floats[p.Key] = p.Value;
			foreach (var p in source.colors) colors[p.Key] = p.Value;
			foreach (var p in source.offsets) offsets[p.Key] = p.Value;
			foreach (var p in source.scales) scales[p.Key] = p.Value;
		}
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public void SetFloat(string prop, float value) { floats[prop] = value; }
		public float GetFloat(string prop) { float v; return floats.TryGetValue(prop, out v) ? v : 0f; }
		public void SetColor(string prop, Color value) { colors[prop] = value; if (prop == "_Color") color = value; }
		public Color GetColor(string prop) { Color v; return prop == "_Color" ? color : colors.TryGetValue(prop, out v) ? v : Color.black; }
		public void SetTextureOffset(string prop, Vector2 v) { offsets[prop] = v; }
		public Vector2 GetTextureOffset(string prop) { Vector2 v; return offsets.TryGetValue(prop, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string prop, Vector2 v) { scales[prop] = v; }
		public Vector2 GetTextureScale(string prop) { Vector2 v; return scales.TryGetValue(prop, out v) ? v : Vector2.one; }
	}

	public class Renderer : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		Material[] shared = new Material[0];
		bool owned;
		/// <summary>
		/// The getter hands out the renderer's own array and the setter keeps the caller's array,
		/// with neither one copied; Unity copies the array both ways.
		/// </summary>
		public Material[] sharedMaterials { get { return shared; } set { shared = value ?? new Material[0]; owned = false; } }
		public Material sharedMaterial { get { return shared.FirstOrDefault(); } set { sharedMaterials = new[] { value }; } }
		// material and materials are the renderer's own copies, made on first use
		public Material[] materials
		{
			get
			{
				if (!owned) { shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); owned = true; }
				// The renderer's own array is returned, so writing an element changes the
				// renderer; Unity's getter returns a new array on each call.
				return shared;
			}
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); owned = false; }
		}
		public Material material
		{
			get { if (shared.Length == 0) { shared = new[] { new Material((Shader)null) }; owned = true; } return materials[0]; }
			set { materials = new[] { value }; }
		}
		public virtual Bounds bounds { get { return Collider.BoxBounds(transform, Vector3.zero, Vector3.one); } }
	}
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get { MeshFilter f = GetComponent<MeshFilter>(); Mesh m = f == null ? null : f.sharedMesh; return m == null ? base.bounds : Collider.BoxBounds(transform, m.bounds.center, m.bounds.size); }
		}
	}
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public void BakeMesh(Mesh mesh)
		{
			if (sharedMesh == null) return;
			mesh.vertices = sharedMesh.vertices.Select(v => transform.TransformPoint(v) - transform.position).ToArray();
			mesh.colors = sharedMesh.colors;
			mesh.normals = sharedMesh.normals;
		}
	}
	public class LineRenderer : Renderer
	{
		public readonly List<Vector3> positions = new List<Vector3>();
		public void SetVertexCount(int count) { while (positions.Count < count) positions.Add(Vector3.zero); if (positions.Count > count) positions.RemoveRange(count, positions.Count - count); }
		public void SetPosition(int index, Vector3 position) { if (index >= positions.Count) SetVertexCount(index + 1); positions[index] = position; }
	}
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Color[] colors = new Color[0];
		public Vector3[] normals = new Vector3[0];
		public int vertexCount { get { return verts.Length; } }
		public Bounds bounds
		{
			get
			{
				if (verts.Length == 0) return new Bounds(Vector3.zero, Vector3.one);
				var b = new Bounds(verts[0], Vector3.zero);
				foreach (Vector3 v in verts) b.Encapsulate(v);
				return b;
			}
		}
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Gives the shared mesh itself in this stub, unlike Unity, whose mesh getter makes a copy
		/// for this filter on first use and keeps it.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
	public class TextMesh : Component { public string text = ""; public Color color = Color.white; }

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			constructing = true;	// Unity refuses Resources loads from a ScriptableObject's constructor
			ScriptableObject o;
			try { o = (ScriptableObject)Activator.CreateInstance(type, true); } finally { constructing = false; }
			Engine.Call(o, "OnEnable");
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		internal static bool constructing;
	}
	public class TextAsset : Object { public string text = ""; }

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float fogStartDistance, fogEndDistance = 300f;
		public static bool fog;
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f, range = 10f;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public static Camera main { get { GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault(g => g.GetComponent<Camera>() != null && g.GetComponent<Camera>().enabled); return go == null ? null : go.GetComponent<Camera>(); } }
		public static Camera mainCamera { get { return main; } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = transform.InverseTransformDirection(p - transform.position);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z, w = h * Aspect;
			if (Mathf.Abs(local.z) < 1e-6f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / w * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z, w = h * Aspect;
			return transform.position + transform.TransformDirection(new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z));
		}
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float lifetime, startLifetime, size;
			public Color32 color;
		}
		internal Particle[] particles = new Particle[0];
		float agedAt = Time.time;
		public bool playing = true;
		public bool isPlaying { get { return playing; } }
		public int particleCount { get { return Alive.Length; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		/// <summary>
		/// Every new particle starts at the object's position with zero velocity and size, a
		/// one-second lifetime and a zero color, whether or not the system is playing; Unity takes
		/// these values from the system's start settings.
		/// </summary>
		public void Emit(int count) { SetParticles(Alive.Concat(Enumerable.Repeat(new Particle { position = transform.position, lifetime = 1, startLifetime = 1 }, count)).ToArray(), particles.Length + count); }
		public int GetParticles(Particle[] into)
		{
			int n = Math.Min(into.Length, Alive.Length);
			Array.Copy(particles, into, n);
			return n;
		}
		public void SetParticles(Particle[] from, int size) { particles = from.Take(size).ToArray(); agedAt = Time.time; }
		// Particles live out their remaining lifetime as game time passes, moving with their velocity.
		Particle[] Alive
		{
			get
			{
				float dt = Time.time - agedAt;
				agedAt = Time.time;
				if (dt > 0) particles = particles.Select(p => { p.lifetime -= dt; p.position += p.velocity * dt; return p; }).Where(p => p.lifetime > 0).ToArray();
				return particles;
			}
		}
	}
	public class ParticleEmitter : Component { public bool emit = true; }

	public class AnimationState
	{
		public string name;
		public float speed = 1f, time, length, weight;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		public readonly List<Transform> mixingTransforms = new List<Transform>();
		public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
		public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
		public void AddMixingTransform(Transform mix, bool recursive)
		{
			mixingTransforms.Add(mix);
			if (recursive) foreach (Transform t in mix.GetComponentsInChildren<Transform>(true)) if (t != mix) mixingTransforms.Add(t);
		}
	}
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public readonly List<string> played = new List<string>();
		public WrapMode wrapMode;
		public string clip = "";
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = states.FirstOrDefault(x => x.name == name);
				// An unknown name makes and keeps a new state of zero length, so any name can be
				// played; Unity returns null for a clip the component does not have.
				if (s == null) states.Add(s = new AnimationState { name = name, wrapMode = wrapMode });
				return s;
			}
		}
		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
		public bool isPlaying { get { return states.Any(s => s.enabled && (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong || s.wrapMode == WrapMode.ClampForever || s.time < s.length)); } }
		public bool IsPlaying(string name) { return this[name].enabled; }
		public bool Play() { return Play(clip); }
		public bool Play(string name)
		{
			AnimationState st = this[name];
			foreach (AnimationState s in states) if (s.layer == st.layer) s.enabled = false;
			st.enabled = true; st.time = 0; st.weight = 1;
			played.Add(name);
			// Always true here; Unity's Play returns false when there is no clip of that name.
			return true;
		}
		public void Stop() { queued.Clear(); foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { this[name].enabled = false; this[name].time = 0; }
		public void CrossFade(string name) { Play(name); }
		/// <summary>
		/// fadeLength is ignored, so the clip switches at once with full weight rather than
		/// blending over that time as in Unity.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		// A queued clip starts once all the others have stopped playing.
		readonly List<string> queued = new List<string>();
		public void CrossFadeQueued(string name) { queued.Add(name); }
		public void CrossFadeQueued(string name, float fadeLength) { queued.Add(name); }
		internal void Tick()
		{
			foreach (AnimationState s in states) if (s.enabled) s.time += Time.deltaTime * s.speed;
			if (queued.Count > 0 && !isPlaying) { Play(queued[0]); queued.RemoveAt(0); }
		}
	}

	public struct AnimatorStateInfo
	{
		internal string stateName, tagName;
		public int nameHash { get { return Animator.StringToHash(stateName); } }
		public bool IsName(string name) { return name == stateName || name == "Base Layer." + stateName || "Base Layer." + name == stateName; }
		public bool IsTag(string tag) { return tag == tagName; }
	}
	public class Animator : Behaviour
	{
		public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		string state = "", stateTag = "";
		public float speed = 1f;
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		// No controller asset: the host says which state is current, as Unity's Play(stateName) would.
		public void Play(string stateName) { Play(stateName, ""); }
		public void Play(string stateName, string tag) { state = stateName; stateTag = tag; }
		/// <summary>
		/// layer is ignored, so every layer reports the one state last given to Play; Unity reports
		/// each layer's own state.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { stateName = state, tagName = stateTag }; }
		/// <summary>
		/// A multiply-by-31 hash of the characters; Unity uses its own hash, so these numbers match
		/// only hashes made by this method, not values taken from Unity.
		/// </summary>
		public static int StringToHash(string name) { int h = 0; foreach (char c in name ?? "") h = h * 31 + c; return h; }
	}

	public static class Gizmos
	{
		public static Color color;
		internal static readonly List<string> drawn = new List<string>();
		static void Draw(string shape, params object[] args) { drawn.Add(shape + " " + string.Join(" ", args.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)))); }
		public static void DrawIcon(Vector3 center, string name) { Draw("Icon", center, name); }
		public static void DrawLine(Vector3 from, Vector3 to) { Draw("Line", from, to); }
		public static void DrawSphere(Vector3 center, float radius) { Draw("Sphere", center, radius); }
		public static void DrawWireSphere(Vector3 center, float radius) { Draw("WireSphere", center, radius); }
		public static void DrawWireCube(Vector3 center, Vector3 size) { Draw("WireCube", center, size); }
	}

	// The project's layer names (ProjectSettings in Unity), read from Layers.txt beside the game's Resources.
	static class LayerSettings
	{
		static string[] names;
		static string[] Names
		{
			get
			{
				if (names == null)
				{
					names = new string[32];
					string path = Path.Combine(Resources.Folder, "..", "Layers.txt");
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path))
						{
							string[] parts = line.Split(new[] { ':' }, 2);
							int i;
							if (parts.Length == 2 && int.TryParse(parts[0].Trim(), out i)) names[i] = parts[1].Trim();
						}
				}
				return names;
			}
		}
		public static int NameToLayer(string name) { return Array.IndexOf(Names, name); }
		public static string LayerToName(int layer) { return Names[layer] ?? ""; }
	}

	public static class Resources
	{
		// The game's Resources folder; the host may point it elsewhere.
		public static string Folder = FindFolder();
		static string FindFolder()
		{
			for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
			{
				string p = Path.Combine(dir, "002_Assets", "src", "Assets", "Resources");
				if (Directory.Exists(Path.GetDirectoryName(p))) return p;
			}
			return Path.Combine(AppContext.BaseDirectory, "Resources");
		}
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Refuse();
			string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f))
			{
				Object o = LoadFile(file);
				if (o != null && type.IsInstanceOfType(o)) return o;
			}
			return null;
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			Refuse();
			string dir = Path.Combine(Folder, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f).Select(LoadFile).Where(o => o != null && type.IsInstanceOfType(o)).ToArray();
		}
		static void Refuse() { if (ScriptableObject.constructing) throw new InvalidOperationException("Load is not allowed to be called from a ScriptableObject constructor, call it in OnEnable instead."); }
		static Object LoadFile(string file)
		{
			Object o;
			if (cache.TryGetValue(file, out o)) return o;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".txt": o = new TextAsset { name = name, text = File.ReadAllText(file) }; break;
				case ".wav": o = new AudioClip { name = name, length = WavLength(file) }; break;
				case ".prefab": o = Prefab.Read(name, File.ReadAllLines(file)); break;
				default: return null;
			}
			return cache[file] = o;
		}
		static float WavLength(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			if (b.Length < 44) return 0f;
			int byteRate = BitConverter.ToInt32(b, 28);
			for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
				if (System.Text.Encoding.ASCII.GetString(b, i, 4) == "data") return byteRate > 0 ? (float)BitConverter.ToInt32(b, i + 4) / byteRate : 0f;
			return 0f;
		}
	}

	// Placeholder prefabs: one object a line, indented two spaces under its parent: "Name: Component, Component".
	static class Prefab
	{
		internal static GameObject Read(string name, string[] lines)
		{
			bool was = Engine.buildingPrefab;
			Engine.buildingPrefab = true;
			try
			{
				var stack = new List<Transform>();
				GameObject root = null;
				foreach (string raw in lines)
				{
					if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
					int depth = (raw.Length - raw.TrimStart().Length) / 2;
					string[] parts = raw.Trim().Split(new[] { ':' }, 2);
					var go = new GameObject(parts[0].Trim());
					if (parts.Length > 1)
						foreach (string type in parts[1].Split(',').Select(t => t.Trim()).Where(t => t.Length > 0)) go.AddComponent(type);
					// missing art is blank: a skinned part has a mesh with no vertices and one plain material
					foreach (SkinnedMeshRenderer r in go.GetComponents<SkinnedMeshRenderer>())
					{
						r.sharedMesh = new Mesh { name = go.name };
						r.sharedMaterial = new Material((Shader)null) { name = go.name };
					}
					if (depth == 0) { root = go; go.name = name; }
					else go.transform.parent = stack[depth - 1];
					if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
					stack.Add(go.transform);
				}
				return root;
			}
			finally { Engine.buildingPrefab = was; }
		}
	}
}
