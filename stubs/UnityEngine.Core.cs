// Stand-in for the Unity engine's core (UnityEngine): objects, components, transforms, messages,
// coroutines, time, input, levels and the application. Written from the game's callers and Unity's
// documentation; nothing is drawn. The frame loop that drives it is the host's (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type[] types;
		public RequireComponent(Type t) { types = new[] { t }; }
		public RequireComponent(Type t, Type t2) { types = new[] { t, t2 }; }
	}
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	public class PropertyAttribute : Attribute { }
	public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

	public class Object
	{
		internal bool destroyed;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value ?? ""; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.pendingDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.scene.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		// A mesh, material or other asset is copied on its own; objects and components with their whole hierarchy.
		public static Object Instantiate(Object original)
		{
			if (original is GameObject || original is Component) return Engine.Clone(original, null, null);
			var copy = (Object)original.MemberwiseClone();
			copy.name = original.name + "(Clone)";
			return copy;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
	}

	static class RuntimeHelpers
	{
		public static int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true, keepOnLoad, inScene;
		/// <summary>
		/// Layer is a plain int field that takes any value, while Unity accepts only layers 0 to 31
		/// and reports an error for any other value.
		/// </summary>
		public int layer;
		string tagName = "Untagged";
		/// <summary>
		/// Any string can be set as a tag here, while Unity throws when the tag is not defined in
		/// the project's tag list.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			inScene = !Engine.buildingPrefab;
			if (inScene) Engine.scene.Add(this);
			var t = new Transform();
			t.go = this;
			components.Add(t);
			foreach (Type type in types) AddComponent(type);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeInHierarchy { get { return activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (!was && activeInHierarchy) Engine.Activate(this);
			else if (was && !activeInHierarchy) Engine.Deactivate(this);
		}
		public bool CompareTag(string t) { return tagName == t; }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in req.types) if (GetComponent(r) == null) AddComponent(r);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Engine.FillSerialized(c);
			components.Add(c);
			if (inScene && !Engine.deferAwake && activeInHierarchy) Engine.Wake(c);
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && IsNamed(c.GetType(), type)); }
		static bool IsNamed(Type t, string name) { for (; t != null; t = t.BaseType) if (t.Name == name) return true; return false; }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren(typeof(T)).Cast<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		static void Collect(GameObject go, Type type, bool inactive, List<Component> list)
		{
			if (!inactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, type, inactive, list);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public HingeJoint hingeJoint { get { return GetComponent<HingeJoint>(); } }

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, method, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method) { BroadcastMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, object value) { BroadcastMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, SendMessageOptions options) { BroadcastMessage(method, null, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options)
		{
			bool taken = false;
			foreach (Transform t in GetComponentsInChildren<Transform>()) taken |= Engine.Send(t.gameObject, method, value);
			if (!taken && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + method + " has no receiver!");
		}
		public void SendMessageUpwards(string method) { SendMessageUpwards(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string method, object value) { SendMessageUpwards(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string method, SendMessageOptions options) { SendMessageUpwards(method, null, options); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions options)
		{
			bool taken = false;
			for (Transform t = transform; t != null; t = t.parent) taken |= Engine.Send(t.gameObject, method, value);
			if (!taken && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + method + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				GameObject root = Engine.Live().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0]);
				Transform t = root == null ? null : root.transform.Find(parts[1]);
				return t == null ? null : t.gameObject;
			}
			return Engine.Live().FirstOrDefault(g => g.name == name);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined finds nothing here (null, or an empty array from
		/// FindGameObjectsWithTag), while Unity throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.Live().FirstOrDefault(g => g.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Live().Where(g => g.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.CompareTag(t); }

		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }
		public Animation animation { get { return go.animation; } }
		public Light light { get { return go.light; } }
		public Camera camera { get { return go.camera; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }
		public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }
		public HingeJoint hingeJoint { get { return go.hingeJoint; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return go.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return go.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string method) { go.SendMessage(method); }
		public void SendMessage(string method, object value) { go.SendMessage(method, value); }
		public void SendMessage(string method, SendMessageOptions options) { go.SendMessage(method, options); }
		public void SendMessage(string method, object value, SendMessageOptions options) { go.SendMessage(method, value, options); }
		public void BroadcastMessage(string method) { go.BroadcastMessage(method); }
		public void BroadcastMessage(string method, object value) { go.BroadcastMessage(method, value); }
		public void BroadcastMessage(string method, SendMessageOptions options) { go.BroadcastMessage(method, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options) { go.BroadcastMessage(method, value, options); }
		public void SendMessageUpwards(string method) { go.SendMessageUpwards(method); }
		public void SendMessageUpwards(string method, object value) { go.SendMessageUpwards(method, value); }
		public void SendMessageUpwards(string method, SendMessageOptions options) { go.SendMessageUpwards(method, options); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions options) { go.SendMessageUpwards(method, value, options); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awake && go.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
		internal bool awake, started;
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public class WaitForFixedUpdate : YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		internal object wait;
		internal float resumeAt;
		internal int steppedFrame = -1;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
			return Engine.StartCoroutine(this, routine);
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
		}
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = Quaternion.Normalized(value); } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		// Walks the live list by index, as Unity's does: a child moved out while walking shifts the next one into its place.
		public IEnumerator GetEnumerator() { for (int i = 0; i < children.Count; i++) yield return children[i]; }
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.parent = null; }
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = Quaternion.Normalized(parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public void Translate(Vector3 v) { Translate(v, Space.Self); }
		public void Translate(Vector3 v, Space space) { position += space == Space.Self ? TransformDirection(v) : v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space space)
		{
			if (space == Space.Self) localRot = localRot * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space space)
		{
			if (space == Space.Self) localRot = localRot * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void RotateAround(Vector3 axis, float angleRadians) { RotateAround(position, axis, angleRadians * Mathf.Rad2Deg); }
	}

	public static class Time
	{
		/// <summary>
		/// Time moves only when Engine.Frame runs, by a fixed step for each host frame.
		/// realtimeSinceStartup also grows by that step instead of by the wall clock. time,
		/// deltaTime, realtimeSinceStartup and frameCount are writable fields here, but read-only
		/// in Unity.
		/// </summary>
		public static float time, deltaTime = 0.02f, realtimeSinceStartup, fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		internal static float levelLoadTime;
		public static int frameCount;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
	}

	public static class Debug
	{
		/// <summary>
		/// This is a settable field, so Host.DevelopmentBuild can switch development behaviour on,
		/// while Unity's isDebugBuild is read-only and comes from the build settings.
		/// </summary>
		public static bool isDebugBuild;
		public static readonly List<string> logs = new List<string>();
		static void Write(string kind, object message)
		{
			string line = kind + (message == null ? "Null" : message.ToString());
			logs.Add(line);
			Console.WriteLine(line);
		}
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		/// <summary>
		/// Has an empty body and draws nothing, while Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b) { }
		/// <summary>
		/// Also draws nothing, whatever colour is given.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Prefs live only in this dictionary for the process and are cleared by Host.Reset, while
		/// Unity saves them on the device so they outlast the session.
		/// </summary>
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void SetString(string key, string value) { values[key] = value; }
		public static string GetString(string key) { object v; return values.TryGetValue(key, out v) ? v as string ?? "" : ""; }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Application
	{
		/// <summary>
		/// Plain writable fields: isEditor and isWebPlayer stay false unless something sets them.
		/// Unity reports the real platform through read-only properties.
		/// </summary>
		public static bool isEditor, isWebPlayer, isPlaying = true;
		public static bool quitRequested;
		public static readonly List<string> openedURLs = new List<string>();
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static string loadedLevelName { get { return Engine.loadedLevel < 0 ? "" : Engine.levels[Engine.loadedLevel].Key; } }
		public static int levelCount { get { return Engine.levels.Count; } }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		/// <summary>
		/// An unknown name sets pendingLevel to -1, which Frame treats as no level pending, so
		/// nothing loads and nothing is logged. Unity reports an error for a level not in the
		/// build.
		/// </summary>
		public static void LoadLevel(string name) { Engine.pendingLevel = Engine.levels.FindIndex(l => l.Key == name); }
		/// <summary>
		/// Only raises quitRequested, which the example's command loop checks; Host.Frames keeps
		/// running frames. A Unity player closes instead (the editor ignores the call).
		/// </summary>
		public static void Quit() { quitRequested = true; }
		/// <summary>
		/// Records the link in openedURLs and opens nothing, while Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { openedURLs.Add(url); }
		/// <summary>
		/// Nothing is rendered here, so the file, written at once, is a black image of Screen.width
		/// by Screen.height pixels, while Unity saves the rendered frame.
		/// </summary>
		public static void CaptureScreenshot(string filename) { Engine.WriteBlankPng(filename, Screen.width, Screen.height); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed writable values, while Unity's Screen.width and height are read-only and report
		/// the real window size.
		/// </summary>
		public static int width = 1024, height = 768;
		public static bool showCursor = true;
	}

	public static class Input
	{
		/// <summary>
		/// These sets are filled only by Host.Press and Host.Release, not by a device. Frame clears
		/// down and up at the end of each frame, so GetKeyDown and GetKeyUp hold for one frame.
		/// </summary>
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		// Unity's key names: "a", "1", "f9", "left", "return", "space", "left shift", "[1]"...
		public static KeyCode KeyFromName(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			switch (n)
			{
				case "left": case "right": case "up": case "down": n += "arrow"; break;
				case "enter": return KeyCode.KeypadEnter;
			}
			if (n.Length == 1 && char.IsDigit(n[0])) n = "alpha" + n;
			if (n.StartsWith("[") && n.EndsWith("]")) n = "keypad" + n.Trim('[', ']');
			n = n.Replace(" ", "");
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (k.ToString().ToLowerInvariant() == n) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	/// <summary>
	/// A subset of Unity's keys, numbered from zero in declaration order. Unity's KeyCode values
	/// differ (Space is 32 there, but 7 here), so a key stored or cast as a number will not match
	/// Unity's.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Clear, Return, Pause, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
		Mouse0, Mouse1, Mouse2,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton7
	}

	// The engine's own bookkeeping: the scene, messages, coroutines and the frame loop that Host drives.
	static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<KeyValuePair<float, Object>> pendingDestroys = new List<KeyValuePair<float, Object>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		internal static int loadedLevel = -1, pendingLevel = -1;
		internal static bool buildingPrefab, deferAwake;
		static float fixedAccumulator;

		internal static IEnumerable<GameObject> Live() { return scene.Where(g => !g.destroyed && g.activeInHierarchy).ToArray(); }

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
				if (t != null) return t;
			}
			throw new ArgumentException("Can't add component because class '" + name + "' doesn't exist!");
		}

		// Messages: every MonoBehaviour of the object that has the method, public or not.
		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (methodCache.TryGetValue(key, out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod
						&& !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition() && x.GetParameters().Length == m.GetParameters().Length))
						list.Add(m);
			return methodCache[key] = list.ToArray();
		}
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			MethodInfo[] ms = Methods(type, name);
			if (value != null)
				foreach (MethodInfo m in ms)
					if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) return m;
			return ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault();
		}
		internal static bool Invoke(Object c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, value);
			if (m == null) return false;
			object[] args = new object[0];
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			object result;
			try { result = m.Invoke(c, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			return true;
		}
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool taken = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) taken |= Invoke(c, name, value);
			return taken;
		}
		internal static void Call(Object o, string name) { if ((o is MonoBehaviour || o is ScriptableObject) && !o.destroyed) Invoke(o, name, null); }

		// Awake, OnEnable and Main when a component comes to life in an active object of the scene.
		internal static void Wake(Component c)
		{
			var b = c as Behaviour;
			if (b == null || b.awake || c.destroyed) return;
			b.awake = true;
			Call(b, "Awake");
			if (b.enabled) Call(b, "OnEnable");
			Call(b, "Main");
		}
		internal static void Activate(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>())
				foreach (Component c in t.gameObject.components.ToArray())
				{
					var b = c as Behaviour;
					if (b == null) continue;
					if (!b.awake) Wake(b);
					else if (b.enabled) Call(b, "OnEnable");
				}
		}
		internal static void Deactivate(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				foreach (Component c in t.gameObject.components.ToArray())
					if (c is Behaviour && ((Behaviour)c).awake && ((Behaviour)c).enabled) Call((Behaviour)c, "OnDisable");
				foreach (Coroutine co in coroutines) if (co.owner != null && co.owner.go == t.gameObject) co.done = true;
			}
		}
		internal static void WakeAll(IEnumerable<GameObject> objects)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.inScene && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) Wake(c);
		}

		// Unity's serializer leaves no serialized field null: arrays empty, strings empty, serializable classes made.
		internal static void FillSerialized(object o) { FillSerialized(o, 0); }
		static void FillSerialized(object o, int depth)
		{
			if (!(o is MonoBehaviour) && depth == 0) return;
			foreach (FieldInfo f in SerializedFields(o.GetType()))
			{
				if (f.GetValue(o) != null) continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
				else if (t == typeof(AnimationCurve)) v = new AnimationCurve();
				else if (IsSerializableClass(t) && depth < 4) { v = Activator.CreateInstance(t, true); FillSerialized(v, depth + 1); }
				if (v != null) f.SetValue(o, v);
			}
		}
		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !t.IsArray && t != typeof(string)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}
		static readonly Dictionary<Type, FieldInfo[]> serializedCache = new Dictionary<Type, FieldInfo[]>();
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			FieldInfo[] found;
			if (serializedCache.TryGetValue(type, out found)) return found;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						list.Add(f);
			return serializedCache[type] = list.ToArray();
		}
		static readonly Dictionary<Type, FieldInfo[]> allFieldsCache = new Dictionary<Type, FieldInfo[]>();
		static IEnumerable<FieldInfo> EngineFields(Type type)
		{
			FieldInfo[] found;
			if (allFieldsCache.TryGetValue(type, out found)) return found;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return allFieldsCache[type] = list.ToArray();
		}

		// Instantiate: the whole hierarchy with its components and serialized values; references inside it point at the clones.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool defer = deferAwake;
			deferAwake = true;
			GameObject copy = CloneTree(source.transform, null, map).gameObject;
			deferAwake = defer;
			foreach (var pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			copy.transform.localScale = source.transform.lossyScale;
			if (!deferAwake) WakeAll(map.Values.OfType<GameObject>());
			return (Object)map[original];
		}
		static Transform CloneTree(Transform t, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(t.name + (parent == null ? "(Clone)" : ""));
			go.layer = t.gameObject.layer;
			go.tag = t.gameObject.tag;
			go.activeSelfFlag = t.gameObject.activeSelfFlag;
			map[t.gameObject] = go;
			map[t] = go.transform;
			if (parent != null)
			{
				go.transform.parentT = parent;
				parent.children.Add(go.transform);
			}
			go.transform.localPosition = t.localPosition;
			go.transform.localRotation = t.localRotation;
			go.transform.localScale = t.localScale;
			foreach (Component c in t.gameObject.components.Skip(1).ToArray())
			{
				if (c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = go;
				go.components.Add(nc);
				map[c] = nc;
				if (c is Behaviour) ((Behaviour)nc).enabled = ((Behaviour)c).enabled;
			}
			foreach (Transform child in t.children.ToArray()) if (!child.destroyed) CloneTree(child, go.transform, map);
			return go.transform;
		}
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			IEnumerable<FieldInfo> fields = from is MonoBehaviour ? SerializedFields(from.GetType()) : EngineFields(from.GetType());
			foreach (FieldInfo f in fields) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
			if (to is MonoBehaviour) FillSerialized(to);
		}
		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is Array)
			{
				var a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return a;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) list.Add(CopyValue(item, map, depth));
				return list;
			}
			if (IsSerializableClass(t) && depth < 4)
			{
				object copy = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			var go = obj as GameObject;
			if (go == null && obj is Transform) go = ((Transform)obj).gameObject;
			if (go != null)
			{
				foreach (Transform t in go.GetComponentsInChildren<Transform>(true).Reverse())
				{
					foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
					t.gameObject.destroyed = true;
					scene.Remove(t.gameObject);
				}
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
			}
			else if (obj is Component) DestroyComponent((Component)obj);
			else obj.destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			var b = c as Behaviour;
			if (b != null && b.awake)
			{
				if (b.enabled && c.go.activeInHierarchy) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			c.destroyed = true;
			if (!(c is Transform)) c.go.components.Remove(c);
			foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, c)) co.done = true;
		}

		// Coroutines: the first step runs at once, then each yield waits for what it names.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			co.steppedFrame = Time.frameCount;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch { co.done = true; throw; }
			if (!more) { co.done = true; return; }
			co.wait = co.routine.Current;
			if (co.wait is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)co.wait).seconds;
			else if (co.wait is IEnumerator) co.wait = StartCoroutine(co.owner, (IEnumerator)co.wait);
		}
		// phase: 0 after Update, 1 after a fixed step, 2 at the end of the frame
		static void RunCoroutines(int phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner == null || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				object w = co.wait;
				bool ready;
				if (w is WaitForFixedUpdate) ready = phase == 1;
				else if (w is WaitForEndOfFrame || (w is Type && (Type)w == typeof(WaitForEndOfFrame))) ready = phase == 2;
				else if (phase != 0 || co.steppedFrame == Time.frameCount) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= co.resumeAt - 1e-4f;
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else if (w is WWW) ready = ((WWW)w).isDone;
				else ready = true;
				if (!ready) continue;
				try { Step(co); }
				catch (Exception e) { Debug.LogError(e); }
			}
			coroutines.RemoveAll(c => c.done);
		}

		static IEnumerable<Behaviour> Running()
		{
			foreach (GameObject go in Live())
				foreach (Component c in go.components.ToArray())
				{
					var b = c as MonoBehaviour;
					if (b != null && b.awake && b.enabled && !b.destroyed && go.activeInHierarchy) yield return b;
				}
		}
		// As in Unity, an exception in one script's message is logged and the frame goes on.
		// A script made during this frame waits for its Start, at the next frame's beginning, before it gets any of them.
		static void Broadcast(string message) { foreach (Behaviour b in Running().ToArray()) if (!b.destroyed && b.enabled && b.started) Guarded(b, message); }
		static void Guarded(Behaviour b, string message)
		{
			try { Call(b, message); }
			catch (Exception e) { Debug.LogError(e); }
		}

		internal static void Frame(float dt)
		{
			if (pendingLevel >= 0) LoadPendingLevel();
			Time.frameCount++;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			foreach (Behaviour b in Running().ToArray())
				if (!b.started && !b.destroyed) { b.started = true; Guarded(b, "Start"); }
			float frameStart = Time.time;
			fixedAccumulator += Time.deltaTime;
			// fixed steps keep their own pace: under a small timeScale they come every few frames
			while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.time += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Step();
				RunCoroutines(1);
			}
			Time.time = frameStart + Time.deltaTime;
			Broadcast("Update");
			foreach (GameObject go in Live()) foreach (Animation a in go.GetComponents<Animation>()) if (a.enabled) a.Tick();
			RunCoroutines(0);
			Broadcast("LateUpdate");
			GUI.BeginPass();
			Broadcast("OnGUI");
			GUI.EndPass();
			RunCoroutines(2);
			foreach (var d in pendingDestroys.ToArray())
				if (d.Key <= Time.time) { pendingDestroys.Remove(d); DestroyNow(d.Value); }
			Input.down.Clear();
			Input.up.Clear();
		}

		internal static void LoadPendingLevel()
		{
			int index = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject go in scene.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			loadedLevel = index;
			Time.levelLoadTime = Time.time;
			deferAwake = true;
			int before = scene.Count;
			levels[index].Value();
			deferAwake = false;
			WakeAll(scene.Skip(before));
			foreach (GameObject go in Live()) Send(go, "OnLevelWasLoaded", index);
		}

		internal static void WriteBlankPng(string path, int width, int height)
		{
			var raw = new MemoryStream();
			for (int y = 0; y < height; y++) { raw.WriteByte(0); raw.Write(new byte[width * 3], 0, width * 3); }
			var data = new MemoryStream();
			using (var z = new System.IO.Compression.ZLibStream(data, System.IO.Compression.CompressionLevel.Fastest, true)) raw.WriteTo(z);
			using (var f = File.Create(path))
			{
				f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				var ihdr = new MemoryStream();
				WriteInt(ihdr, width); WriteInt(ihdr, height);
				ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
				Chunk(f, "IHDR", ihdr.ToArray());
				Chunk(f, "IDAT", data.ToArray());
				Chunk(f, "IEND", new byte[0]);
			}
		}
		static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			uint crc = 0xffffffff;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}
	}
}
