// The host API: not Unity's. What the Unity editor and player would do for the game (build scenes, run frames,
// take keys and clicks) is done through this one class by the example and the tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 0.02f;

		// Back to an empty engine: no objects, levels, time, keys, prefs, GUI, sounds, logs or server records.
		public static void Reset()
		{
			foreach (GameObject go in Engine.scene.ToArray()) Engine.DestroyNow(go);
			Engine.scene.Clear();
			Engine.pendingDestroys.Clear();
			Engine.coroutines.Clear();
			Engine.levels.Clear();
			Engine.loadedLevel = Engine.pendingLevel = -1;
			Time.time = Time.realtimeSinceStartup = Time.levelLoadTime = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = Time.deltaTime = 0.02f;
			Input.held.Clear(); Input.down.Clear(); Input.up.Clear();
			PlayerPrefs.DeleteAll();
			GUI.lastPass.Clear(); GUI.pendingClick = null; GUI.pendingFills.Clear();
			AudioSource.played.Clear();
			Debug.logs.Clear();
			Debug.isDebugBuild = false;
			Random.Restart();
			Application.quitRequested = false;
			Application.openedURLs.Clear();
			cGUI.showingAnyGUI = false;
			RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			RenderSettings.fogStartDistance = 0; RenderSettings.fogEndDistance = 300f;
			GameServer.records.Clear();
		}

		public static bool DevelopmentBuild { get { return Debug.isDebugBuild; } set { Debug.isDebugBuild = value; } }
		public static void AddLevel(string name, Action build) { Engine.levels.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; Engine.LoadPendingLevel(); }

		// Objects made inside build come to life together afterwards, as a scene's do once its values are set.
		public static void Build(Action build)
		{
			bool was = Engine.deferAwake;
			Engine.deferAwake = true;
			int before = Engine.scene.Count;
			try { build(); }
			finally { Engine.deferAwake = was; }
			if (!was) Engine.WakeAll(Engine.scene.Skip(before));
		}
		// Objects made inside build are prefabs: not in the scene, only their clones are.
		public static T Prefab<T>(Func<T> build)
		{
			bool was = Engine.buildingPrefab;
			Engine.buildingPrefab = true;
			try { return build(); }
			finally { Engine.buildingPrefab = was; }
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Frame(FrameTime); }
		public static void Seconds(float seconds) { Frames(Mathf.CeilToInt(seconds / FrameTime - 1e-4f)); }
		public static void Press(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
		public static void Release(KeyCode key) { if (Input.held.Remove(key)) Input.up.Add(key); }
		public static void Tap(KeyCode key) { Press(key); Frames(1); Release(key); }

		public static void Click(string buttonText) { GUI.pendingClick = buttonText; }
		public static void Fill(int textField, string text) { GUI.pendingFills[textField] = text; }
		public static List<GUIEntry> Screen { get { return GUI.lastPass; } }
		public static string Focused { get { return GUI.lastFocused; } }
		public static List<AudioClip> Played { get { return AudioSource.played; } }
		public static List<string> Logs { get { return Debug.logs; } }
		// The editor's scene view: every object's OnDrawGizmos, the selected ones' OnDrawGizmosSelected; returns what Gizmos drew.
		public static List<string> DrawGizmos(params GameObject[] selected)
		{
			Gizmos.drawn.Clear();
			foreach (GameObject go in Engine.Live()) Engine.Send(go, "OnDrawGizmos", null);
			foreach (GameObject go in selected) Engine.Send(go, "OnDrawGizmosSelected", null);
			return Gizmos.drawn;
		}
	}
}
