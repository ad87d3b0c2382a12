/*
 * Each test adds the three levels to Host, loads one, then plays it through simulated keys, clicks
 * and frames. It reads back the GUI elements drawn in Host.Screen, the clips in Host.Played, the
 * logs and the requests GameServer recorded. Buttons gives button captions in drawn order, Shows
 * looks for any text, Until polls frame by frame up to a time limit, and Sent finds the latest
 * request to a service. Host.DevelopmentBuild is set before the level loads, because it changes
 * the licence, the menus and which server calls go out.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The game's flow: licence, intro, menus, pause, level end, victory screen, call to action, statistics,
// debug shortcuts and credits, through the example's levels: 0 the intro, 1 the playable level, 2 the credits.
public class FlowTests : GameTest
{
	static void Game(bool development, int level)
	{
		Host.DevelopmentBuild = development;
		Host.AddLevel("Intro", () => Levels.Intro());
		Host.AddLevel("Level 1", () => Levels.PlayLevel());
		Host.AddLevel("Credits", () => Levels.Credits());
		Host.LoadLevel(level);
		// A tenth of a second lets the loaded level's first frames run before the test looks.
		Host.Seconds(0.1f);
	}
	static string[] Buttons() { return Host.Screen.Where(e => e.kind == "Button").Select(e => e.text).ToArray(); }
	static bool Shows(string text) { return Host.Screen.Any(e => e.text == text); }
	static void Until(Func<bool> done, float seconds)
	{
		// Stops early once done is true; the final assert fails the test if the limit of seconds
		// divided by FrameTime frames ran out first.
		for (int i = 0; i < seconds / Host.FrameTime && !done(); i++) Host.Frames(1);
		Assert.True(done());
	}
	static void Key(KeyCode key) { Host.Tap(key); Host.Frames(1); }
	/// <summary>
	/// Takes the latest record for the service and, when a status is given, the latest whose status
	/// field matches.
	/// </summary>
	static GameServer.Record Sent(string service, string status = null) { return GameServer.records.Last(r => r.service == service && (status == null || r["status"] == status)); }

	[Fact] public void TheLicenceShowsUntilAcceptedThenTheIntroPlaysAndTheMenuRunsTheSelectedEntry()
	{
		Game(false, 0);
		var intro = Object.FindObjectOfType<IntroEventScript>();
		Receiver flame = intro.flamethrower.gameObject.AddComponent<Receiver>(), title = intro.text.gameObject.AddComponent<Receiver>();
		Host.Seconds(3);
		Assert.Contains(Host.Screen, e => e.kind == "Label" && e.text == ((TextAsset)Resources.Load("README")).text);
		Assert.Equal(new[] { "Decline", "Accept" }, Buttons());
		Assert.Empty(Host.Played);
		// GUI alpha stays at 1 while the licence is up; a second after level 1 loads it is 0.
		Assert.Equal(1f, GUI.color.a);
		Host.Click("Accept");
		Host.Frames(1);
		Assert.True(PlayerPrefs.HasKey("licenseAccepted"));
		Until(() => Shows("Start New Game"), 10);
		Assert.Single(flame.got);
		Assert.Single(title.got);
		Assert.True(Camera.main.GetComponent<CameraScrolling>().shaking);
		Assert.True(intro.knight1.GetComponent<Animator>().GetBool("Started"));
		Assert.NotNull(GameObject.Find("Falling Body(Clone)"));
		// Both lists are sorted, so only which clips played matters, not their order.
		Assert.Equal(new[] { "falling_scream_intro", "knight_chuckle", "knight_hey", "knight_huh1", "knight_surprise", "knight_wince", "Level Music", "crush_thump" }.OrderBy(n => n),
			Host.Played.Select(c => c.name).OrderBy(n => n));
		Assert.Equal(new[] { "Start New Game", "Visit Website", "Configuration", "Quit" }, Buttons());
		Host.Click("Configuration");
		Host.Frames(2);
		Assert.Equal(new[] { "Close" }, Buttons());
		Assert.True(Shows("Jump: Space / Z") && Shows("Left: A / LeftArrow"));
		Host.Click("Close");
		Host.Frames(2);
		Assert.Equal(new[] { "Start New Game", "Visit Website", "Configuration", "Quit" }, Buttons());
		Assert.Equal("StartNew", Host.Focused);
		// Focus moves by the names Host.Focused reports: DownArrow from StartNew to VisitSite, W
		// back up, and Return or Space runs the focused entry.
		Key(KeyCode.DownArrow);
		Assert.Equal("VisitSite", Host.Focused);
		Key(KeyCode.Return);
		Assert.Equal(new[] { "http://www.studio-site.example" }, Application.openedURLs);
		Key(KeyCode.W);
		Key(KeyCode.Space);
		// Starting a game waits between 0.7 and 0.8 seconds before level 1 loads.
		Host.Seconds(0.7f);
		Assert.Equal(0, Application.loadedLevel);
		Host.Seconds(0.1f);
		Assert.Equal(1, Application.loadedLevel);
		Host.Seconds(1);
		Assert.Equal(0f, GUI.color.a);
		Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error"));
	}

	[Fact] public void DecliningTheLicenceQuits()
	{
		Game(false, 0);
		Host.Click("Decline");
		Host.Frames(1);
		Assert.True(Application.quitRequested);
		Assert.False(PlayerPrefs.HasKey("licenseAccepted"));
	}

	[Fact] public void ADevelopmentBuildSkipsTheLicenceAndSelectsAnyPlayableLevel()
	{
		Game(true, 0);
		// No licence screen appears in a development build; M starts the menu's Music clip, and
		// the menu offers Select Level in place of the website entry.
		Key(KeyCode.Space);
		Key(KeyCode.M);
		Assert.True(MainController.GetInstance().audio.isPlaying);
		Assert.Equal("Music", MainController.GetInstance().audio.clip.name);
		Assert.Equal(new[] { "Start New Game", "Select Level", "Configuration", "Quit" }, Buttons());
		Key(KeyCode.DownArrow);
		Key(KeyCode.Return);
		Host.Seconds(1);
		// Only the playable level is listed, not the intro or the credits.
		Assert.Equal(new[] { "Level 1" }, Buttons());
		Assert.Equal("Level#1", Host.Focused);
		Assert.Empty(Host.Logs);
		Key(KeyCode.Return);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact] public void PauseStopsTimeAndItsMenuResumesOrRestartsTheLevel()
	{
		Game(false, 1);
		Assert.Equal(3, MainController.GetInstance().currentDeathPar);
		Assert.Equal(60, MainController.GetInstance().currentTimePar);
		Key(KeyCode.P);
		Assert.Equal(new[] { "Resume", "Restart Level", "Main Menu", "Quit" }, Buttons());
		float time = Time.time;
		Host.Seconds(1);
		// While paused, Time.time does not advance over a second of frames.
		Assert.Equal(time, Time.time);
		Host.Click("Resume");
		Host.Frames(2);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Buttons());
		MainController.AddDeath();
		KnightController knight = Object.FindObjectOfType<KnightController>();
		Key(KeyCode.Escape);
		Key(KeyCode.DownArrow);
		Assert.Equal("Restart", Host.Focused);
		Host.Tap(KeyCode.Space);
		// Restart clears the death count and level time before the reload, which lands one frame
		// later with a new knight.
		Assert.Equal(0, MainController.deathsInLevel);
		Assert.Equal(0f, MainController.timeSpentInLevel);
		Host.Frames(1);
		Assert.Equal(1, Application.loadedLevel);
		Assert.NotSame(knight, Object.FindObjectOfType<KnightController>());
		Assert.Equal(1f, Time.timeScale);
		Object.FindObjectOfType<KnightController>().SendMessage("OnDeath");
		Host.Seconds(1);
		Assert.Equal(0f, GUI.color.a);
		// A respawn prompt shows after a death; leaving for the main menu removes it.
		Assert.True(Shows("Jump to Respawn"));
		Key(KeyCode.P);
		Host.Click("Main Menu");
		Host.Frames(2);
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(Shows("Jump to Respawn"));
	}

	[Fact] public void TheGoalCompletesTheLevelAndTheVictoryScreenCountsTheDeathsThenOffersTheNextLevel()
	{
		Game(false, 1);
		for (int i = 0; i < 12; i++) MainController.AddDeath();
		KnightController knight = Object.FindObjectOfType<KnightController>();
		knight.transform.position = Object.FindObjectOfType<NextLevelLoader>().transform.position;
		// Within two frames of reaching the goal, the knight's private canControl is false, read
		// by reflection.
		Host.Frames(2);
		Assert.False((bool)typeof(HumanoidController).GetField("canControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(knight));
		Host.Seconds(0.75f);
		// Time slows to between 0.1 and 0.5 before the victory screen appears.
		Assert.InRange(Time.timeScale, 0.1f, 0.5f);
		Until(() => GameObject.Find("Victory Screen(Clone)"), 1);
		Host.Frames(1);
		// The finished report carries the id the server answered to the start report.
		Assert.Equal(Sent("levelTimer.php", "start").answer, Sent("levelTimer.php", "finished")["levelTimerId"]);
		var summary = Object.FindObjectOfType<VictorySummaryTextScript>();
		// A par of 60 seconds shows as 01:00.00; the play time must be under 10 seconds.
		Assert.Equal(new[] { "12", "3", "01:00.00" }, new[] { summary.deathCountObject.text, summary.deathParCountObject.text, summary.timeParObject.text });
		Assert.Matches(@"^00:0\d\.\d\d$", summary.timeObject.text);
		var flavour = Object.FindObjectOfType<VictoryFlavourTextScript>();
		Assert.NotEqual("", flavour.leadingText.text + flavour.trailingText.text);
		Func<string, Vector2> digit = wheel => GameObject.Find(wheel).GetComponentInChildren<CounterNumber>().renderer.material.mainTextureOffset;
		Host.Seconds(1);
		Assert.Equal(new Vector2(0.25f, 0.25f), digit("Ones"));
		// After X and another second, the tens wheel shows the offset the ones wheel showed, and
		// Next Level is offered only once the count ends.
		Key(KeyCode.X);
		Host.Seconds(1);
		Assert.Equal(new Vector2(0.25f, 0.25f), digit("Tens"));
		Assert.DoesNotContain("Next Level", Buttons());
		Until(() => Shows("Next Level"), 3);
		Assert.Equal(new Vector2(0, 0.75f), digit("Tens"));
		Assert.Equal(new Vector2(0.25f, 0.75f), digit("Ones"));
		// By then five corpse clones are in the scene.
		Assert.Equal(5, GameObject.FindObjectsOfType(typeof(Transform)).Count(t => t.name == "Corpse(Clone)"));
		Assert.Equal(new[] { "Next Level", "Replay Level", "Main Menu", "Quit" }, Buttons());
		Assert.Equal("NextLevel", Host.Focused);
		Host.Click("Next Level");
		Host.Frames(2);
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(0, MainController.deathsInLevel);
		Host.Seconds(1);
		Assert.Equal(0f, GUI.color.a);
	}

	[Fact] public void TheCallToActionPostsOnlyAGoodEmailAndCloses()
	{
		Game(false, 1);
		MainController main = MainController.GetInstance();
		main.StartCoroutine(MainController.DisplayCallToAction());
		Host.Frames(1);
		Host.Fill(0, "Ada");
		Host.Fill(1, "Lovelace");
		// This address is rejected with a message, and no mailing-list request is sent.
		Host.Fill(2, "ada@engine");
		Host.Click("Submit");
		Host.Frames(2);
		Assert.True(Shows("Names are optional, but we kinda need an email"));
		Assert.DoesNotContain(GameServer.records, r => r.service == "addToMailingList.php");
		Host.Fill(2, "ada@analytical.engine");
		Host.Click("Submit");
		Host.Frames(2);
		// The accepted form posts the three fields with build id 3 and the playthrough id the
		// server answered earlier, then closes.
		Assert.Equal(new[] { "Ada", "Lovelace", "ada@analytical.engine", "3", Sent("playthroughService.php").answer },
			new[] { "firstName", "lastName", "email", "buildId", "playthroughId" }.Select(f => Sent("addToMailingList.php")[f]));
		Assert.False(Shows("Submit"));
		main.StartCoroutine(MainController.DisplayCallToAction());
		Host.Frames(1);
		Host.Click("No Thanks");
		Host.Frames(2);
		Assert.False(Shows("Submit"));
	}

	[Fact] public void OutsideADevelopmentBuildTheServerHearsOfThePlaythroughTheLevelAndEachDeath()
	{
		Game(false, 1);
		KnightController knight = Object.FindObjectOfType<KnightController>();
		knight.transform.position = new Vector3(4.5f, 2, 0);
		knight.SendMessage("OnDeath");
		GameServer.Record death = Sent("levelDeathLocation.php");
		// A death posts the level number, its x and y, and the playthrough id; the level timer's
		// start names the level.
		Assert.Equal(new[] { "1", "4.5", "2", Sent("playthroughService.php").answer }, new[] { death["level"], death["deathx"], death["deathy"], death["id"] });
		Assert.Equal(new[] { "1", "Level 1" }, new[] { Sent("levelTimer.php", "start")["level"], Sent("levelTimer.php", "start")["levelName"] });
		GameServer.records.Clear();
		// With the records cleared, a reload in a development build followed by a death sends only
		// developmentDeath.php.
		Host.DevelopmentBuild = true;
		Host.LoadLevel(1);
		Host.Frames(15);
		Object.FindObjectOfType<KnightController>().SendMessage("OnDeath");
		Assert.Equal(new[] { "developmentDeath.php" }, GameServer.records.Select(r => r.service));
	}

	[Fact] public void DebugShortcutsChangeLevelMusicConfigLetterboxFadeAndCallToAction()
	{
		Game(true, 1);
		AudioSource music = MainController.GetInstance().audio;
		Key(KeyCode.M);
		Assert.True(music.isPlaying);
		// M toggles the music, N flips cGUI.showingAnyGUI, C toggles the call to action, and F
		// fades the GUI to alpha 1 and back.
		Key(KeyCode.M);
		Assert.False(music.isPlaying);
		bool config = cGUI.showingAnyGUI;
		Key(KeyCode.N);
		Assert.NotEqual(config, cGUI.showingAnyGUI);
		Key(KeyCode.C);
		Assert.True(Shows("Submit"));
		Key(KeyCode.C);
		Assert.False(Shows("Submit"));
		Key(KeyCode.L);
		Host.Seconds(3);
		// L brings in a letterbox texture between 127 and 128 pixels high within 3 seconds.
		Assert.InRange(Host.Screen.First(e => e.kind == "Texture").rect.height, 127f, 128f);
		Key(KeyCode.F);
		Host.Seconds(1);
		Assert.Equal(1f, GUI.color.a);
		Key(KeyCode.F);
		Host.Seconds(1);
		Assert.Equal(0f, GUI.color.a);
		// K loads the next level; two presses of J from there return to the intro.
		Key(KeyCode.K);
		Assert.Equal(2, Application.loadedLevel);
		Key(KeyCode.J);
		Key(KeyCode.J);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact] public void TheCreditsFinaleRaisesGhostsSlamsTheCrushersAndAfterTheCallToActionReturnsToTheMenu()
	{
		Game(false, 2);
		var finale = Object.FindObjectOfType<CreditsFinale>();
		Object.FindObjectOfType<KnightController>().transform.position = GameObject.Find("Finale Trigger").transform.position;
		Host.Seconds(5.5f);
		// The ghost knight clone has four skinned parts, all shown 5.5 seconds after the knight
		// reaches the trigger.
		SkinnedMeshRenderer[] ghost = GameObject.Find("Ghost Knight(Clone)").GetComponentsInChildren<SkinnedMeshRenderer>();
		Assert.Equal(4, ghost.Length);
		Assert.All(ghost, part => Assert.True(part.enabled));
		Host.Seconds(3);
		// The finale sets every crusher's rechamber time to 0.2, and two seconds later at least
		// one crusher has fallen below y 5.
		Assert.All(finale.crushers, c => Assert.Equal(0.2f, c.GetComponent<OldCrusherController>().rechamberTime));
		Host.Seconds(2);
		Assert.Contains(finale.crushers, c => c.position.y < 5);
		Until(() => Shows("No Thanks"), 6);
		Host.Click("No Thanks");
		// After No Thanks, the main menu loads within 0.6 seconds.
		Host.Seconds(0.6f);
		Assert.Equal(0, Application.loadedLevel);
	}
}
