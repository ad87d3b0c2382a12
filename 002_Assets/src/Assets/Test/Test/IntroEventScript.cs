/*
 * Runs the title scene: it shows a license prompt until it is accepted, then plays a timed intro
 * cutscene and then a keyboard- or mouse-driven main menu. Start sets things up and launches
 * CheckForLicense, which waits on the licenseAccepted flag before fading in and starting
 * PlayIntro. PlayIntro ends by calling SetDisplayMenu, and any key press can also call it early.
 * Update moves selectedIndex through menuOptions and runs DoSelectedAction. OnGUI draws whichever
 * screen the display flags pick, and ShowMenu and DisplayLevelSelect rebuild menuOptions each time
 * they draw, so the keys act on the last list that was drawn.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
[AddComponentMenu("Scripts/Level Scripts/Intro Event Script")]
public class IntroEventScript : MonoBehaviour
{

    public Transform bodySpawn;
    public Transform bodyPrefab;
    public Transform flamethrower;
    public Transform text;
    public Transform dust;
    public Transform dustTarget;
    public Transform knight1;
    public Transform knight2;
    public Transform levelAttributes;


    /// <summary>
    /// Latch so that holding a direction moves the selection one step only; Update clears it when
    /// both axes return to zero.
    /// </summary>
    private bool axisInUse;
    /// <summary>
    /// displayMenu and displayLevelSelect are never both set by this code: SetDisplayMenu requires
    /// both to be false, and LevelSelect clears displayMenu when it sets displayLevelSelect.
    /// </summary>
    private bool displayMenu;
    private bool displayLevelSelect;
    private bool displayInstructions;
    /// <summary>
    /// Control names of the screen now drawn, indexed by selectedIndex; the same strings are passed
    /// to SetNextControlName, so FocusControl can highlight the keyboard choice.
    /// </summary>
    private string[] menuOptions;
    private int selectedIndex;
    private GUIStyle licenseStyle;
    public Font font;
    private bool licenseAccepted;
    private SoundUtilities sound;
    /// <summary>
    /// Shared by the license and level-select scroll views, since only one of them is drawn at a
    /// time.
    /// </summary>
    private Vector2 scrollPosition = Vector2.zero;

    new public virtual void Start()
    {
        GameObject mainControllerObject;

        // Adds a Main Controller object only when the scene has none, so later scenes that already
        // hold one do not get a second.
        if (!(MainController) FindObjectOfType(typeof(MainController)))
        {
            mainControllerObject = new GameObject();
            mainControllerObject.name = "Main Controller";
            mainControllerObject.AddComponent(typeof(MainController));
        }

        licenseStyle = new GUIStyle();
        licenseStyle.wordWrap = true;

        Texture2D white = new Texture2D(1, 1);
        white.SetPixel(1, 1, Color.white);
        white.Apply();

        licenseStyle.normal.background = white;
        licenseStyle.normal.textColor = Color.black;
        licenseStyle.font = font;
        licenseStyle.alignment = TextAnchor.UpperLeft;
        licenseStyle.padding = new RectOffset(10, 10, 10, 10);

        // Keeps the level music silent behind the license prompt; PlayIntro starts it again.
        levelAttributes.audio.Stop();

        StartCoroutine_Auto(CheckForLicense());
        MainController.LetterBoxInvisible();

    }

    public virtual IEnumerator CheckForLicense()
    {
        // Accept stores this key, so a player who accepted once skips the prompt on later
        // launches.
        licenseAccepted = PlayerPrefs.HasKey("licenseAccepted");

        if(Util.InDebugMode() || Application.isWebPlayer)
        {
            licenseAccepted = true;
        }

        // Each pass yields, so the flag is checked again on later frames until the Accept button
        // in DisplayLicense sets it.
        while (!licenseAccepted)
        {
            yield return typeof(WaitForEndOfFrame);
        }

        StartCoroutine(MainController.FadeIn());
        StartCoroutine_Auto(PlayIntro());
    }

    /// <summary>
    /// Timeline from the start: knights animate at 0 s, the body drops at 1 s, flamethrower at 5.8
    /// s, text at 8.8 s, then shake and dust at 8.87 s, after which the menu opens. The knight
    /// sound coroutines run alongside on their own clocks.
    /// </summary>
    virtual public IEnumerator PlayIntro()
    {

        levelAttributes.audio.Play();

        AudioClip fallingClip = SoundUtilities.GetCinema("falling_scream_intro");

        StartCoroutine(Knight1Sounds());
        StartCoroutine(Knight2Sounds());
        ((Animator) knight1.GetComponent(typeof(Animator))).SetBool("Started", true);
        ((Animator) knight2.GetComponent(typeof(Animator))).SetBool("Started", true);

        yield return new WaitForSeconds(1);

        // The body is placed at bodySpawn, rotated -90 degrees on X and 90 on Y, and its scream is
        // played where it appears.
        Transform fallingKnight = (Transform) Object.Instantiate(bodyPrefab, bodySpawn.transform.position, Quaternion.Euler(-90, 90, 0));

        AudioSource.PlayClipAtPoint(fallingClip, fallingKnight.position);

        yield return new WaitForSeconds(4.8F);

        flamethrower.SendMessage("InputOn");

        yield return new WaitForSeconds(3);

        text.SendMessage("InputOn");

        yield return new WaitForSeconds(0.07F);

        Camera.main.SendMessage("Shake", ShakeStyle.Omni);

        Object.Instantiate(dust, dustTarget.transform.position, Quaternion.identity);

        StartCoroutine_Auto(SetDisplayMenu());
    }

    virtual public IEnumerator Knight1Sounds()
    {
        AudioClip huhClip = SoundUtilities.GetCinema("knight_huh1");
        AudioClip winceClip = SoundUtilities.GetCinema("knight_wince");
        AudioClip heyClip = SoundUtilities.GetCinema("knight_hey");

        yield return new WaitForSeconds (1);

        AudioSource.PlayClipAtPoint(huhClip, knight1.position);

        yield return new WaitForSeconds(1);

        AudioSource.PlayClipAtPoint(winceClip, knight1.position);

        yield return new WaitForSeconds(2);

        AudioSource.PlayClipAtPoint(heyClip, knight1.position);
    }

    /// <summary>
    /// Its cues fall at 5.9, 7.4 and 8.7 s after the intro starts, so the thump comes just before
    /// the shake and dust at 8.87 s.
    /// </summary>
    virtual public IEnumerator Knight2Sounds()
    {
        AudioClip surpriseClip = SoundUtilities.GetCinema("knight_surprise");
        AudioClip chuckleClip = SoundUtilities.GetCinema("knight_chuckle");
        AudioClip thumpClip = SoundUtilities.GetTrap("crush_thump");

        yield return new WaitForSeconds(5.9F);

        AudioSource.PlayClipAtPoint(surpriseClip, knight2.position);

        yield return new WaitForSeconds(1.5F);

        AudioSource.PlayClipAtPoint(chuckleClip, knight2.position);

        yield return new WaitForSeconds(1.3F);

        AudioSource.PlayClipAtPoint(thumpClip, knight2.position);
    }

    public virtual void Update()
    {
        // Any key skips the cutscene to the menu, but only once the license is accepted and no
        // screen is open yet.
        if(Input.anyKeyDown && !displayMenu && !displayLevelSelect && licenseAccepted && !displayInstructions)
        {
            StartCoroutine(SetDisplayMenu());
        }

        // Because && binds tighter than ||, this returns when neither the menu nor the level list
        // is up, or whenever cGUI shows its own GUI, so menu keys are ignored under that overlay.
        if (!displayMenu && !displayLevelSelect || cGUI.showingAnyGUI)
        {
            return;
        }

        if ((cInput.GetAxisRaw("Horizontal") < 0 || cInput.GetAxisRaw("Vertical") > 0))
        {
            selectedIndex = menuSelection(menuOptions, selectedIndex, "left");
        }

        if ((cInput.GetAxisRaw("Horizontal") > 0 || cInput.GetAxisRaw("Vertical") < 0))
        {
            selectedIndex = menuSelection(menuOptions, selectedIndex, "right");
        }

        if (cInput.GetAxisRaw("Vertical") == 0 && cInput.GetAxisRaw("Horizontal") == 0)
        {
            axisInUse = false;
        }

        if (cInput.GetKeyDown("Jump") || Input.GetKeyDown("return"))
        {
            DoSelectedAction();
        }
    }

    public virtual IEnumerator SetDisplayMenu()
    {
        yield return typeof(WaitForEndOfFrame);

        if (!displayMenu && !displayLevelSelect)
        {
            displayMenu = true;
        }
    }

    /// <summary>
    /// Wraps around at both ends using menuOptions.Length, not menuItems; with four entries, left
    /// from index 0 gives Mathf.Repeat(-1, 4) = 3 and right from 3 gives 0.
    /// </summary>
    public virtual int menuSelection(object menuItems, int selectedItem, object direction)
    {
        if (axisInUse)
            return selectedItem;

        if (object.Equals(direction, "left"))
            selectedItem = (int)Mathf.Repeat(selectedItem - 1, menuOptions.Length);

        if (object.Equals(direction, "right"))
            selectedItem = (int)Mathf.Repeat(selectedItem + 1, menuOptions.Length);

        axisInUse = true;
        return selectedItem;
    }

    /// <summary>
    /// Maps the keyboard choice to the same action as the matching button in ShowMenu or
    /// DisplayLevelSelect.
    /// </summary>
    public virtual void DoSelectedAction()
    {

        string selection = menuOptions[selectedIndex];

        if (selection == "StartNew")
            StartCoroutine_Auto(StartGame());

        if (selection == "LevelSelect")
            LevelSelect();

        if (selection == "VisitSite")
            VisitSite();

        if (selection == "Config")
            cGUI.ToggleGUI();

        if (selection == "Quit")
            Application.Quit();

        // Level entries look like "Level#3", which splits into "Level" and "3" and so loads level
        // 3; the main menu names contain no '#', so they give a single part and are skipped.
        if (selection.Split("#"[0]).Length > 1)
        {
            MainController.GoToLevel(int.Parse(selection.Split("#"[0])[1]));
        }
    }

    public virtual void LevelSelect()
    {
        StartCoroutine(MainController.FadeToBlack());

        displayMenu = false;
        displayLevelSelect = true;
        // The level list has a different length from the main menu, so the index starts again at
        // its first entry.
        selectedIndex = 0;
    }

    public virtual void VisitSite()
    {
        Application.OpenURL("http://www.studio-site.example");
    }

    public virtual void OnGUI()
    {
        GUI.skin = MainController.skin;

        // The license is drawn on its own check, so it can show even when no menu flag is set.
        if (!licenseAccepted)
        {
            DisplayLicense();
        }

        if (!displayMenu && !displayLevelSelect && !displayInstructions)
        {
            return;
        }

        if (displayMenu && !displayLevelSelect && !displayInstructions && !cGUI.showingAnyGUI)
        {

            ShowMenu();

        }

        if (displayLevelSelect)
        {

            DisplayLevelSelect();

        }

        if (displayInstructions)
        {

            DisplayInstructions();

        }
    }

    public virtual void DisplayLicense()
    {
        int width = 500;
        // The box is 500 pixels wide and two thirds of the screen high, centered; the bottom 50
        // pixels hold the buttons.
        int height = (int) (Screen.height / 1.5f);
        
        GUI.BeginGroup(new Rect((Screen.width / 2) - (width / 2), (Screen.height / 2) - (height / 2), width, height));

        TextAsset README = Resources.Load("README") as TextAsset;

        // About 16 pixels per line of text; for example, 100 lines give 1600, and the Max below
        // keeps it at least as tall as the view, so short text still fills the box.
        int licenseTextHeight = README.text.Split("\n"[0]).Length * 16;

        licenseTextHeight = Mathf.Max(licenseTextHeight, height - 50);

        scrollPosition = GUI.BeginScrollView(new Rect(0, 0, width - 10, height - 50), scrollPosition, new Rect(0, 0, width - 30, licenseTextHeight), false, true);

        GUI.Label(new Rect(0, 0, width - 40, licenseTextHeight), README.text, licenseStyle);

        GUI.EndScrollView();

        if (GUI.Button(new Rect(width - 220, height - 40, 80, 30), "Decline"))
        {
            Application.Quit();
        }

        if (GUI.Button(new Rect(width - 120, height - 40, 80, 30), "Accept"))
        {
            PlayerPrefs.SetString("licenseAccepted", "yup");
            licenseAccepted = true;
        }

        GUI.EndGroup();
    }

    public virtual void DisplayInstructions()
    {
        GUI.BeginGroup(new Rect((Screen.width / 2) - 200, Screen.height / 4, 400, 200));
        GUI.Box(new Rect(0, 0, 400, 200), "");

        GUI.Label(new Rect(50, 0, 300, 50), "Use the arrow keys or W-A-S-D to move");

        GUI.Label(new Rect(50, 75, 300, 50), "Spacebar to jump");

        GUI.Label(new Rect(50, 150, 300, 50), "Press space to continue");

        GUI.EndGroup();
    }

    public virtual void ShowMenu()
    {
        // Rebuilt on each GUI pass, in the same order as the buttons from left to right, so
        // indexes 0 to 3 match what the player sees.
        menuOptions = new string[4];

        GUI.BeginGroup(new Rect((Screen.width / 2) - 350, Screen.height / 4 * 3, 800, 100));
        GUI.Box(new Rect(0, 0, 800, 100), "");

        GUI.SetNextControlName("StartNew");
        menuOptions[0] = "StartNew";

        if (GUI.Button(new Rect(25, 25, 150, 50), "Start New Game"))
        {
            StartCoroutine_Auto(StartGame());
        }

        // The second slot is Select Level in debug mode and Visit Website otherwise, and
        // menuOptions[1] follows so the keys run the same action.
        if (Util.InDebugMode())
        {

            menuOptions[1] = "LevelSelect";
            GUI.SetNextControlName("LevelSelect");

            if (GUI.Button(new Rect(200, 25, 150, 50), "Select Level"))
            {
                LevelSelect();
            }

        }
        else
        {

            menuOptions[1] = "VisitSite";
            GUI.SetNextControlName("VisitSite");

            if (GUI.Button(new Rect(200, 25, 150, 50), "Visit Website"))
            {
                VisitSite();
            }
        }

        GUI.SetNextControlName("Config");
        menuOptions[2] = "Config";

        if (GUI.Button(new Rect(400, 25, 150, 50), "Configuration"))
        {
            cGUI.ToggleGUI();
        }

        GUI.SetNextControlName("Quit");
        menuOptions[3] = "Quit";

        if (GUI.Button(new Rect(575, 25, 150, 50), "Quit"))
        {
            Application.Quit();
        }

        GUI.EndGroup();

        GUI.FocusControl(menuOptions[selectedIndex]);
    }

    public virtual IEnumerator StartGame()
    {
        // Waits for the fade to finish before loading, so the change of level happens behind
        // black.
        yield return StartCoroutine(MainController.FadeToBlack());

        MainController.GoToLevel(1);
    }

    public virtual void DisplayLevelSelect()
    {
        // Holds levelCount minus 2 entries; with 7 levels that is "Level#1" to "Level#5", matching
        // the buttons for levels 1 to 5 drawn below.
        menuOptions = new string[Application.levelCount - 2];

        for (int j = 0; j < Application.levelCount - 2; j++) {
            menuOptions[j] = "Level#" + (j + 1);
        }

        // The content height of 70 pixels per level is more than the 40-pixel button spacing, so
        // the list can scroll past its last button.
        scrollPosition = GUI.BeginScrollView(new Rect(Screen.width / 2 - 100, 30, 200, Screen.height - 50), scrollPosition, new Rect(0, 0, 200, (Application.levelCount - 2) * 70));

        for (int i = 1; i < Application.levelCount - 1; i++)
        {
            GUI.SetNextControlName("Level#" + i);

            if (GUI.Button (new Rect(20, 20 + 40 * (i - 1), 150, 30), "Level " + i))
            {
                MainController.GoToLevel(i);
            }
        }

        GUI.EndScrollView();

        GUI.FocusControl(menuOptions[selectedIndex]);
    }
}
