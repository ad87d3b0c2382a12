/*
 * Runs a component that persists across scene loads and holds session state in static fields:
 * death counts, level time, widget capture, and the pause and victory flags. It also drives the
 * pause and level-complete menus, the letterbox bars, screen fades and music. Other scripts mostly
 * call static methods such as GoToLevel, LevelComplete, ShowVictoryMenu, AddDeath and the fade and
 * letterbox helpers, which set flags. Update reads input against those flags, and OnGUI draws
 * whatever they select each frame. Outside debug mode, Start and the level coroutines send
 * playthrough and level-timer requests and keep the returned ids for later requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class MainController : MonoBehaviour
{
	[NonSerialized]
	private static SoundUtilities sound;
	[NonSerialized]
	public static int totalDeaths;
	[NonSerialized]
	public static int deathsInLevel;
	[NonSerialized]
	public static float timeSpentInLevel;
	[NonSerialized]
	public static bool widgetCaptured;
	[NonSerialized]
	private static bool pauseVisible;
	[NonSerialized]
	private static bool completed;
	[NonSerialized]
	private static bool showVictoryMenu;
	[NonSerialized]
	private static bool showLetterBox;
	[NonSerialized]
	private static bool showRespawn;
	[NonSerialized]
	private static bool showCallToAction;
	[NonSerialized]
	private static CameraScrolling scroll;
	[NonSerialized]
	private static Texture2D fadeOutTexture;
	/// <summary>
	/// Latches after one menu step, so holding the vertical axis moves the selection only once.
	/// Update clears it when the raw axis returns to zero.
	/// </summary>
	private bool axisInUse;
	/// <summary>
	/// Holds the control names of the menu currently drawn, rebuilt by ShowPause,
	/// DisplayLevelComplete or CallToAction on each OnGUI pass. selectedIndex points into it, and
	/// DoSelectedAction matches its entries by string.
	/// </summary>
	private string[] menuOptions;
	[NonSerialized]
	private static int selectedIndex;
	/// <summary>
	/// Index of the last scene in the build, set in Start. Completing this scene ends the game
	/// instead of showing the level-complete menu.
	/// </summary>
	private int creditsLevel;
	public int currentDeathPar;
	public int currentTimePar;
	/// <summary>
	/// Knight appearance carried between scenes. Start sets a random model, GoToLevel replaces it
	/// with the parts of the knight in the scene being left, and SetKnightFromPrevious applies it
	/// to the next knight.
	/// </summary>
	[NonSerialized]
	private static KnightComponents knightParts;
	[NonSerialized]
	private static MainController instance;
	[NonSerialized]
	private static Transform transformObj;
	[NonSerialized]
	public static GUISkin skin;
	[NonSerialized]
	public static GUISkin configSkin;
	private string firstName = string.Empty;
	private string lastName = string.Empty;
	/// <summary>
	/// CheckEmailString rejects this exact value, so an unedited email field counts as invalid.
	/// </summary>
	private string email = "email@example.com";
	private bool emailInvalid;
	/// <summary>
	/// Letterbox animation state: beta is the current bar fraction (0 hidden, 1 full), letterDir is
	/// the target it eases toward, and v is the velocity SmoothDamp carries between frames.
	/// </summary>
	[NonSerialized]
	private static float beta;
	[NonSerialized]
	private static float v;
	[NonSerialized]
	private static float letterDir;
	/// <summary>
	/// True while a FadeFunction coroutine runs, so any fade requested meanwhile exits at once
	/// instead of competing over alpha.
	/// </summary>
	[NonSerialized]
	private static bool fading;
	[NonSerialized]
	private static bool pauseAllowed = true;
	[NonSerialized]
	private static bool timerRunning = true;
	/// <summary>
	/// Stays "-1" until SetPlaythroughId gets a successful response; it is sent with level-timer
	/// and mailing-list requests.
	/// </summary>
	[NonSerialized]
	public static string playthroughId = "-1";
	[NonSerialized]
	public static int buildId = 3;
	/// <summary>
	/// Set by StartLevel from the server response and sent back by LevelComplete to close that
	/// timer.
	/// </summary>
	[NonSerialized]
	private static string levelTimerId = "-1";
	/// <summary>
	/// Opacity of the full-screen overlay that Fade draws on every OnGUI pass. Starting at 1 keeps
	/// scenes covered until FadeIn runs.
	/// </summary>
	[NonSerialized]
	private static float alpha = 1f;

	/// <summary>
	/// Returns the cached instance, searching the scene on first use or after the cached object was
	/// destroyed. Logs an error and returns null when no MainController exists.
	/// </summary>
	public static MainController GetInstance()
	{
		if (!instance)
		{
			instance = (MainController)FindObjectOfType(typeof(MainController));
			if (!instance)
			{
				Debug.LogError("There needs to be one active MainController script on a GameObject in your scene.");
			}
		}
		return instance;
	}

	public static void DisplayRespawnMessage(bool a)
	{
		showRespawn = a;
	}

	/// <summary>
	/// Builds the one-pixel texture that LetterBox and Fade stretch over the screen, requests a
	/// playthrough id, picks a starting knight look and installs the default bindings.
	/// </summary>
	public virtual void Start()
	{
		fadeOutTexture = new Texture2D(1, 1);
		fadeOutTexture.SetPixel(1, 1, Color.black);
		fadeOutTexture.Apply();
		StartCoroutine(SetPlaythroughId());
		knightParts = KnightSwapping.GetRandomModel();
		creditsLevel = Application.levelCount - 1;
		SetDefaultButtons();
	}

	/// <summary>
	/// Each action gets a primary and a secondary key. The two axes are built from the action names
	/// bound just above.
	/// </summary>
	public virtual void SetDefaultButtons()
	{
		cGUI.cSkin = configSkin;
		cInput.allowDuplicates = true;
		cInput.SetKey("Left", "A", "LeftArrow");
		cInput.SetKey("Right", "D", "RightArrow");
		cInput.SetKey("Up", "W", "UpArrow");
		cInput.SetKey("Down", "S", "DownArrow");
		cInput.SetKey("Jump", "Space", "Z");
		cInput.SetKey("Pause", "P", "Escape");
		cInput.SetAxis("Horizontal", "Left", "Right");
		cInput.SetAxis("Vertical", "Down", "Up");
	}

	/// <summary>
	/// Does nothing in debug mode. On a request error, playthroughId keeps its current value.
	/// </summary>
	public virtual IEnumerator SetPlaythroughId()
	{
		if (Util.InDebugMode())
		{
			yield break;
		}
		string url = Util.GetURL("playthroughService.php?debug=" + Util.InDebugMode() + "&build=" + buildId);
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			playthroughId = www.text;
		}
	}

	/// <summary>
	/// DontDestroyOnLoad keeps this object and its music AudioSource alive across GoToLevel loads.
	/// Outside debug mode the cursor is hidden in every scene except 0, the scene GoToMainMenu
	/// loads.
	/// </summary>
	public virtual void Awake()
	{
		DontDestroyOnLoad(this);
		scroll = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
		sound = SoundUtilities.GetInstance();
		transformObj = base.transform;
		if (!Util.InDebugMode())
		{
			if (Application.loadedLevel != 0)
			{
				Screen.showCursor = false;
			}
		}
	}

	/// <summary>
	/// Does nothing in debug mode or in scene 0. Sends whatever playthroughId holds at that moment
	/// and stores the returned timer id for LevelComplete.
	/// </summary>
	public virtual IEnumerator StartLevel()
	{
		if (Util.InDebugMode())
		{
			yield break;
		}
		if (Application.loadedLevel == 0)
		{
			yield break;
		}
		string url = Util.GetURL("levelTimer.php?level=" + Application.loadedLevel + "&status=start&playthrough=" + playthroughId + "&buildId=" + buildId + "&levelName=" + Application.loadedLevelName);
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			levelTimerId = www.text;
		}
	}

	public virtual void SetPars(int deaths, int time)
	{
		currentDeathPar = deaths;
		currentTimePar = time;
	}

	public virtual void Update()
	{
		if (pauseAllowed && cInput.GetButtonDown("Pause"))
		{
			if (Application.loadedLevel != 0)
			{
				StartCoroutine(SwapPause());
			}
		}
		// Uses scaled deltaTime, so the level time stops while paused (timeScale 0) and changes
		// speed during DilateTime.
		if (timerRunning)
		{
			timeSpentInLevel += Time.deltaTime;
		}
		// Debug keys: K and J step levels (GoToLevel wraps out-of-range indices), M toggles music,
		// N toggles the config GUI, L toggles the letterbox, F fades and C toggles the
		// mailing-list form.
		if (Util.InDebugMode())
		{
			if (Input.GetKeyDown(KeyCode.K))
			{
				GoToLevel(Application.loadedLevel + 1);
			}
			if (Input.GetKeyDown(KeyCode.J))
			{
				GoToLevel(Application.loadedLevel - 1);
			}
			if (Input.GetKeyDown(KeyCode.M))
			{
				if (transformObj.audio.isPlaying)
				{
					transformObj.audio.Stop();
				}
				else
				{
					PlayMusic();
				}
			}
			if (Input.GetKeyDown(KeyCode.N))
			{
				cGUI.ToggleGUI();
			}
			if (Input.GetKeyDown(KeyCode.L))
			{
				if (showLetterBox)
				{
					LetterBoxOut();
				}
				else
				{
					LetterBoxIn();
				}
				showLetterBox = !showLetterBox;
			}
			// Fades to black only when alpha is exactly 0. Any other value, including a value
			// mid-fade, starts a fade-in.
			if (Input.GetKeyDown(KeyCode.F))
			{
				if (alpha == 0)
				{
					StartCoroutine(FadeToBlack());
				}
				else
				{
					StartCoroutine(FadeIn());
				}
			}
			if (Input.GetKeyDown(KeyCode.C))
			{
				showCallToAction = !showCallToAction;
			}
		}
		// Menu input below runs only while the pause menu is open or the level is completed.
		if (!pauseVisible && !completed)
		{
			return;
		}
		if (cInput.GetAxisRaw("Vertical") < 0)
		{
			selectedIndex = MenuSelection(menuOptions, selectedIndex, "down");
		}
		if (cInput.GetAxisRaw("Vertical") > 0)
		{
			selectedIndex = MenuSelection(menuOptions, selectedIndex, "up");
		}
		if (cInput.GetAxisRaw("Vertical") == 0)
		{
			axisInUse = false;
		}
		// Confirmation needs a visible menu. After LevelComplete but before ShowVictoryMenu, the
		// selection can move but nothing fires.
		if (pauseVisible || showVictoryMenu)
		{
			if (cInput.GetKeyDown("Jump") || Input.GetKeyDown("return"))
			{
				DoSelectedAction();
			}
		}
	}

	public virtual void OnGUI()
	{
		GUI.skin = skin;
		if (!Util.InDebugMode())
		{
			ShowDemoWatermark();
		}
		if (pauseVisible)
		{
			ShowPause();
		}
		if (showRespawn)
		{
			GUI.Box(new Rect(Screen.width / 2 - 125, Screen.height * 0.8f - 25, 250, 50), "Jump to Respawn");
		}
		LetterBox();
		Fade();
		// The level-complete menu appears only once both flags are set, and never in the last
		// scene or in scene 0.
		if (completed && showVictoryMenu)
		{
			if (Application.loadedLevel != creditsLevel)
			{
				if (Application.loadedLevel != 0)
				{
					DisplayLevelComplete();
				}
			}
		}
		// GameComplete clears completed immediately, so this starts one return to the main menu
		// after half a second.
		if (completed)
		{
			if (Application.loadedLevel == creditsLevel)
			{
				StartCoroutine(GameComplete());
			}
		}
		if (showCallToAction)
		{
			CallToAction();
		}
		// FocusControl highlights the selected button by the name given with SetNextControlName.
		// It needs menuOptions to have been filled by the draw calls earlier in this same pass.
		if (completed && showVictoryMenu || pauseVisible)
		{
			if (Application.loadedLevel != 0)
			{
				GUI.FocusControl(menuOptions[selectedIndex]);
			}
		}
	}

	/// <summary>
	/// Formats seconds as MM:SS.ss. For example, 75.5 gives min 1 and "15.50", so the result is
	/// "01:15.50". An input of 5.25 gives "5.25", which has length 4 and is padded, so the result
	/// is "00:05.25".
	/// </summary>
	public virtual string ConvertTimer(float t)
	{
		int min = (int)(t / 60);
		string minutes = (min <= 9 ? ("0" + min) : min.ToString());
		string seconds = (t - min * 60).ToString("F2");
		return minutes + ":" + (seconds.Length <= 4 ? ("0" + seconds) : seconds);
	}

	/// <summary>
	/// Toggles pause and resets the selection to the first option. It re-fetches the scroller if a
	/// scene load replaced the camera. The camera target lock flips one frame later, after the
	/// yield.
	/// </summary>
	public virtual IEnumerator SwapPause()
	{
		selectedIndex = 0;
		if (!scroll)
		{
			scroll = (CameraScrolling)Camera.main.GetComponent(typeof(CameraScrolling));
		}
		pauseVisible = !pauseVisible;
		Screen.showCursor = !Screen.showCursor;
		if (Util.InDebugMode())
		{
			Screen.showCursor = true;
		}
		Time.timeScale = pauseVisible ? 0f : 1f;
		yield return null;
		scroll.targetLock = !scroll.targetLock;
	}

	/// <summary>
	/// Dispatches on the control name at selectedIndex. Names with no branch here, such as Submit
	/// and Ignore, do nothing.
	/// </summary>
	public virtual void DoSelectedAction()
	{
		string selectedOption = menuOptions[selectedIndex];
		if (selectedOption == "Resume")
		{
			StartCoroutine(SwapPause());
		}
		if (selectedOption == "Quit")
		{
			Application.Quit();
		}
		if (selectedOption == "NextLevel")
		{
			GoToLevel(Application.loadedLevel + 1);
		}
		if (selectedOption == "Restart")
		{
			GoToLevel(Application.loadedLevel);
		}
		if (selectedOption == "MainMenu")
		{
			GoToMainMenu();
		}
	}

	/// <summary>
	/// Unpauses first so the pause flag, timeScale and cursor toggle stay consistent. The cursor is
	/// shown after GoToLevel, because GoToLevel hides it only for non-zero levels.
	/// </summary>
	public virtual void GoToMainMenu()
	{
		if (pauseVisible)
		{
			StartCoroutine(SwapPause());
		}
		GoToLevel(0);
		Screen.showCursor = true;
	}

	public virtual void ShowDemoWatermark()
	{
		GUI.Box(new Rect(0, 0, Screen.width, 40), "Life Goes On: Prototype " + buildId);
	}

	/// <summary>
	/// The order of entries in menuOptions matches the button order, so index i highlights the i-th
	/// button.
	/// </summary>
	public virtual void ShowPause()
	{
		menuOptions = new string[4];
		menuOptions[0] = "Resume";
		menuOptions[1] = "Restart";
		menuOptions[2] = "MainMenu";
		menuOptions[3] = "Quit";
		GUI.BeginGroup(new Rect(Screen.width / 2 - 150, Screen.height / 6, 300, 250));
		GUI.Box(new Rect(0, 0, 300, 250), string.Empty);
		GUI.SetNextControlName("Resume");
		if (GUI.Button(new Rect(55, 50, 180, 40), "Resume"))
		{
			StartCoroutine(SwapPause());
		}
		GUI.SetNextControlName("Restart");
		if (GUI.Button(new Rect(55, 100, 180, 40), "Restart Level"))
		{
			GoToLevel(Application.loadedLevel);
		}
		GUI.SetNextControlName("MainMenu");
		if (GUI.Button(new Rect(55, 150, 180, 40), "Main Menu"))
		{
			GoToMainMenu();
		}
		GUI.SetNextControlName("Quit");
		if (GUI.Button(new Rect(55, 200, 180, 40), "Quit"))
		{
			Application.Quit();
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Fade runs earlier in OnGUI and leaves GUI.color at the overlay alpha. Resetting the alpha to
	/// 1 keeps these buttons fully opaque.
	/// </summary>
	public virtual void DisplayLevelComplete()
	{
		Color color = GUI.color;
		color.a = 1f;
		GUI.color = color;
		menuOptions = new string[4];
		GUI.BeginGroup(new Rect(Screen.width - 300, 0, 600, 300));
		GUI.SetNextControlName("NextLevel");
		menuOptions[0] = "NextLevel";
		if (GUI.Button(new Rect(120, 70, 160, 40), "Next Level"))
		{
			GoToLevel(Application.loadedLevel + 1);
		}
		GUI.SetNextControlName("Restart");
		menuOptions[1] = "Restart";
		if (GUI.Button(new Rect(120, 120, 160, 40), "Replay Level"))
		{
			GoToLevel(Application.loadedLevel);
		}
		GUI.SetNextControlName("MainMenu");
		menuOptions[2] = "MainMenu";
		if (GUI.Button(new Rect(120, 170, 160, 40), "Main Menu"))
		{
			GoToMainMenu();
		}
		GUI.SetNextControlName("Quit");
		menuOptions[3] = "Quit";
		if (GUI.Button(new Rect(120, 220, 160, 40), "Quit"))
		{
			Application.Quit();
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Each text field accepts at most 225 characters. Submit passes the current field values to
	/// SendCallToActionData.
	/// </summary>
	public virtual void CallToAction()
	{
		menuOptions = new string[2];
		GUI.BeginGroup(new Rect(Screen.width / 2 - 300, Screen.height / 5, 600, 400));
		GUI.Label(new Rect(0, 0, 600, 30), "Want to hear from us when we've got more ways to kill knights?", "CenteredLabel");
		GUI.Label(new Rect(0, 40, 100, 30), "First Name:");
		firstName = GUI.TextField(new Rect(125, 40, 425, 30), firstName, 225);
		GUI.Label(new Rect(0, 80, 100, 30), "Last Name:");
		lastName = GUI.TextField(new Rect(125, 80, 425, 30), lastName, 225);
		GUI.Label(new Rect(0, 120, 100, 30), "Email:");
		email = GUI.TextField(new Rect(125, 120, 425, 30), email, 225);
		GUI.SetNextControlName("Submit");
		menuOptions[0] = "Submit";
		if (GUI.Button(new Rect(0, 160, 275, 30), "Submit"))
		{
			StartCoroutine(SendCallToActionData(firstName, lastName, email));
		}
		GUI.SetNextControlName("Ignore");
		menuOptions[1] = "Ignore";
		if (GUI.Button(new Rect(300, 160, 275, 30), "No Thanks"))
		{
			showCallToAction = false;
		}
		GUI.Label(new Rect(0, 200, 600, 30), "We promise not to spam!", "CenteredLabel");
		GUI.Label(new Rect(0, 240, 600, 30), "We're too busy building new deathtraps anyways...", "CenteredLabel");
		if (emailInvalid)
		{
			GUI.Label(new Rect(0, 280, 600, 30), "Names are optional, but we kinda need an email", "CenteredLabel");
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// An invalid email only sets the hint flag and sends nothing. After a request, the form closes
	/// whether or not it succeeded.
	/// </summary>
	public virtual IEnumerator SendCallToActionData(string fn, string ln, string e)
	{
		if (!CheckEmailString(e))
		{
			emailInvalid = true;
			yield break;
		}
		WWWForm form = new WWWForm();
		form.AddField("firstName", fn);
		form.AddField("lastName", ln);
		form.AddField("email", e);
		form.AddField("buildId", buildId);
		form.AddField("playthroughId", playthroughId);
		string url = Util.GetURL("addToMailingList.php");
		WWW www = new WWW(url, form);
		yield return www;
		showCallToAction = false;
	}

	public virtual bool CheckEmailString(string input)
	{
		if (input == "email@example.com")
		{
			return false;
		}
		string[] tokens = null;
		string[] moreTokens = null;
		tokens = input.Split("@"[0]);
		if (tokens.Length == 2)
		{
			moreTokens = tokens[1].Split("."[0]);
			if (moreTokens.Length >= 2 && moreTokens[moreTokens.Length - 1].Length != 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clears the flags first, so OnGUI stops restarting this coroutine.
	/// </summary>
	public virtual IEnumerator GameComplete()
	{
		completed = false;
		showVictoryMenu = false;
		yield return new WaitForSeconds(0.5f);
		GoToMainMenu();
	}

	/// <summary>
	/// Steps through the menuOptions field, not the menuItems argument. Mathf.Repeat wraps, so with
	/// four options, "up" from 0 gives 3 and "down" from 3 gives 0.
	/// </summary>
	public virtual int MenuSelection(object menuItems, int selectedItem, object direction)
	{
		if (!axisInUse && menuOptions != null)
		{
			if (RuntimeServices.EqualityOperator(direction, "up"))
			{
				selectedItem = (int)Mathf.Repeat(selectedItem - 1, menuOptions.Length);
			}
			if (RuntimeServices.EqualityOperator(direction, "down"))
			{
				selectedItem = (int)Mathf.Repeat(selectedItem + 1, menuOptions.Length);
			}
			axisInUse = true;
			return selectedItem;
		}
		else
		{
			return selectedItem;
		}
	}

	/// <summary>
	/// Eases beta toward letterDir with a 0.75-second smoothing time and draws equal bars at the
	/// top and bottom. At beta 1 on a 720-pixel screen, each bar is 120 pixels tall.
	/// </summary>
	public virtual void LetterBox()
	{
		beta = Mathf.SmoothDamp(beta, letterDir, ref v, 0.75f);
		Mathf.Clamp01(beta);
		float height = beta * Screen.height / 6;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, height), fadeOutTexture);
		GUI.DrawTexture(new Rect(0, Screen.height - height, Screen.width, height), fadeOutTexture);
	}

	/// <summary>
	/// LetterBoxOut jumps to full bars and then eases them away, while LetterBoxIn eases in from
	/// the current height. LetterBoxVisible and LetterBoxInvisible set the end state at once.
	/// </summary>
	public static void LetterBoxOut()
	{
		beta = 1f;
		letterDir = 0;
	}

	public static void LetterBoxIn()
	{
		letterDir = 1;
	}

	public static void LetterBoxVisible()
	{
		beta = 1f;
		letterDir = 1;
	}

	public static void LetterBoxInvisible()
	{
		beta = 0;
		letterDir = 0;
	}

	/// <summary>
	/// Draws the overlay on every pass, even when alpha is 0. GUI.depth 10 places it behind GUI
	/// drawn at lower depths.
	/// </summary>
	public virtual void Fade()
	{
		Color color = GUI.color;
		color.a = alpha;
		GUI.color = color;
		GUI.depth = 10;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);
	}

	public static IEnumerator FadeIn()
	{
		return FadeFunction(0.75f, 0);
	}

	public static IEnumerator FadeToBlack()
	{
		return FadeFunction(0.75f, 1);
	}

	/// <summary>
	/// Uses realtimeSinceStartup, which ignores timeScale, so fades progress while paused. When
	/// Time.time is still 0 but real time has passed, it uses game time from 0 instead. Halfway
	/// through a fade to black, i is 0.5 and Lerp(0, 1, 0.5) gives 0.5. The final rounding snaps
	/// alpha to 0 or 1, because the loop exits before i reaches 1.
	/// </summary>
	public static IEnumerator FadeFunction(float timeToFade, int fadeDir)
	{
		if (fading)
		{
			yield break;
		}
		bool useTime = Time.time == 0 && Time.realtimeSinceStartup > 0;
		float startTime = !useTime ? Time.realtimeSinceStartup : 0;
		float timeToEnd = startTime + timeToFade;
		fading = true;
		while ((!useTime ? Time.realtimeSinceStartup : Time.time) < timeToEnd)
		{
			float i = ((!useTime ? Time.realtimeSinceStartup : Time.time) - startTime) / timeToFade;
			alpha = Mathf.Lerp(1 - fadeDir, fadeDir, i);
			yield return null;
		}
		alpha = Mathf.RoundToInt(alpha);
		fading = false;
	}

	/// <summary>
	/// Freezes the level timer and resets the selection. The victory menu waits for a separate
	/// ShowVictoryMenu call. Outside debug mode, it reports completion with the timer id and widget
	/// flag and ignores the response.
	/// </summary>
	public static IEnumerator LevelComplete()
	{
		completed = true;
		showVictoryMenu = false;
		timerRunning = false;
		showCallToAction = false;
		selectedIndex = 0;
		if (Util.InDebugMode())
		{
			yield break;
		}
		string url = Util.GetURL("levelTimer.php?level=" + Application.loadedLevel + "&status=finished&playthrough=" + playthroughId + "&levelTimerId=" + levelTimerId + "&widget=" + widgetCaptured);
		WWW www = new WWW(url);
		yield return www;
	}

	public static void ShowVictoryMenu()
	{
		showVictoryMenu = true;
	}

	/// <summary>
	/// Drives timeScale from the curve over real seconds. With duration 2, at 0.5 seconds i is
	/// 0.25. Camera animation states are set to real elapsed time, so they are unaffected by the
	/// dilation. Exits immediately when duration is not positive, including NaN, and ends on the
	/// curve's value at 1.
	/// </summary>
	public static IEnumerator DilateTime(float duration, AnimationCurve dilationCurve, GameObject cameraObject)
	{
		if (!(duration > 0))
		{
			yield break;
		}
		float startTime = Time.realtimeSinceStartup;
		float timeToEnd = startTime + duration;
		while (Time.realtimeSinceStartup < timeToEnd)
		{
			float i = (Time.realtimeSinceStartup - startTime) / duration;
			Time.timeScale = dilationCurve.Evaluate(i);
			if (cameraObject && cameraObject.animation)
			{
				foreach (AnimationState state in cameraObject.animation)
				{
					state.time = Time.realtimeSinceStartup - startTime;
				}
			}
			yield return null;
		}
		Time.timeScale = dilationCurve.Evaluate(1);
	}

	/// <summary>
	/// Shows the form and the cursor, then waits frame by frame until Submit finishes or No Thanks
	/// closes it.
	/// </summary>
	public static IEnumerator DisplayCallToAction()
	{
		showCallToAction = true;
		Screen.showCursor = true;
		while (showCallToAction)
		{
			yield return null;
		}
		Screen.showCursor = false;
	}

	public static void AllowPause(bool input)
	{
		pauseAllowed = input;
	}

	public static void SetTimerStatus(bool input)
	{
		timerRunning = input;
	}

	public static void AddDeath()
	{
		totalDeaths++;
		deathsInLevel++;
	}

	public static void CaptureWidget()
	{
		widgetCaptured = true;
	}

	public static bool CaughtWidget()
	{
		return widgetCaptured;
	}

	/// <summary>
	/// Restores timeScale and clears pause before loading. Saves the current knight's look before
	/// its scene is unloaded. Out-of-range levels wrap: with five scenes, 5 becomes 0 and -1
	/// becomes 4. Per-level counters are reset afterwards, while totalDeaths is kept.
	/// </summary>
	public static void GoToLevel(int level)
	{
		Time.timeScale = 1;
		pauseAllowed = true;
		pauseVisible = false;
		KnightController knight = FindObjectOfType(typeof(KnightController)) as KnightController;
		if (knight)
		{
			knightParts = knight.GetKnightParts();
		}
		if (Application.levelCount <= level)
		{
			level = 0;
		}
		if (level < 0)
		{
			level = Application.levelCount - 1;
		}
		if (!Util.InDebugMode() && level != 0)
		{
			Screen.showCursor = false;
		}
		Application.LoadLevel(level);
		completed = false;
		showVictoryMenu = false;
		showRespawn = false;
		timerRunning = true;
		deathsInLevel = 0;
		timeSpentInLevel = 0;
		widgetCaptured = false;
	}

	public static void SetKnightFromPrevious(KnightController knight)
	{
		if (knightParts != null)
		{
			knight.SetKnightParts(knightParts);
		}
	}

	public static void PlayMusic()
	{
		transformObj.audio.Play();
	}

	/// <summary>
	/// Sets up looping music that ignores position: panLevel 0 makes it 2D, the large minDistance
	/// prevents distance falloff, and priority 0 is the highest.
	/// </summary>
	public static void PlayMusic(string name)
	{
		transformObj.audio.clip = SoundUtilities.GetMusic(name);
		transformObj.audio.loop = true;
		transformObj.audio.minDistance = 1000000;
		transformObj.audio.priority = 0;
		transformObj.audio.panLevel = 0f;
		transformObj.audio.volume = 0.4f;
		transformObj.audio.Play();
	}
}
