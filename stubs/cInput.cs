// Stand-in for the asset-store package cInput (named, rebindable key bindings and axes built from them)
// and its configuration menu cGUI. Only the members the game calls; keys resolve to UnityEngine.KeyCode
// and are read from UnityEngine.Input. cGUI's menu, while it shows, plainly lists the bindings and a Close button.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class cInput
{
    public static bool allowDuplicates;

    internal static readonly Dictionary<string, KeyCode[]> keys = new Dictionary<string, KeyCode[]>();
    private static readonly Dictionary<string, string[]> axes = new Dictionary<string, string[]>();

    public static void SetKey(string name, string primary) => SetKey(name, primary, "None");

    public static void SetKey(string name, string primary, string secondary) =>
        keys[name] = new[] { ToKeyCode(primary), ToKeyCode(secondary) };

    public static void SetAxis(string name, string negative, string positive) =>
        axes[name] = new[] { negative, positive };

    public static bool GetKey(string name) => Check(name, Input.GetKey);

    public static bool GetKeyDown(string name) => Check(name, Input.GetKeyDown);

    public static bool GetButton(string name) => GetKey(name);

    public static bool GetButtonDown(string name) => GetKeyDown(name);

    public static float GetAxis(string name) => GetAxisRaw(name);

    public static float GetAxisRaw(string name)
    {
        if (!axes.TryGetValue(name, out string[] axis))
        {
            Debug.LogError("cInput: no axis named \"" + name + "\" has been set.");
            return 0f;
        }
        return (GetKey(axis[1]) ? 1f : 0f) - (GetKey(axis[0]) ? 1f : 0f);
    }

    private static bool Check(string name, Func<KeyCode, bool> pressed)
    {
        if (!keys.TryGetValue(name, out KeyCode[] codes))
        {
            Debug.LogError("cInput: no key named \"" + name + "\" has been set.");
            return false;
        }
        foreach (KeyCode code in codes)
            if (code != KeyCode.None && pressed(code)) return true;
        return false;
    }

    private static KeyCode ToKeyCode(string keyName)
    {
        if (string.IsNullOrEmpty(keyName)) return KeyCode.None;
        if (Enum.TryParse(keyName, true, out KeyCode code)) return code;
        Debug.LogError("cInput: unknown key name \"" + keyName + "\".");
        return KeyCode.None;
    }
}

public static class cGUI
{
    public static GUISkin cSkin;
    public static bool showingAnyGUI;
    private static cGUIMenu menu;

    // The menu draws from a hidden object of its own that lives through level loads.
    public static void ToggleGUI()
    {
        showingAnyGUI = !showingAnyGUI;
        if (showingAnyGUI && !menu)
        {
            var go = new GameObject("cGUI");
            UnityEngine.Object.DontDestroyOnLoad(go);
            menu = go.AddComponent<cGUIMenu>();
        }
    }
}

public class cGUIMenu : MonoBehaviour
{
    private void OnGUI()
    {
        if (!cGUI.showingAnyGUI) return;
        int y = 50;
        foreach (KeyValuePair<string, KeyCode[]> binding in cInput.keys)
        {
            GUI.Label(new Rect(Screen.width / 2 - 150, y, 300, 30), binding.Key + ": " + string.Join(" / ", binding.Value.Where(k => k != KeyCode.None)));
            y += 30;
        }
        if (GUI.Button(new Rect(Screen.width / 2 - 50, y + 10, 100, 30), "Close"))
            cGUI.ToggleGUI();
    }
}
