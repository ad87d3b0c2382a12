/*
 * Checks small game-wide behaviours: the F9 screenshot, the input relays and a component that
 * waits for any key. Each test builds its scene through Host and reads what the Receiver
 * components recorded.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class CoreTests : GameTest
{
	[Fact]
	public void F9WritesTheNextFreeScreenshot()
	{
		// Runs in a fresh temporary directory so existing files cannot interfere; the finally
		// block restores the working directory for later tests.
		string dir = Directory.CreateTempSubdirectory().FullName, was = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try
		{
			Host.AddLevel("Intro", () => Levels.Intro());
			Host.AddLevel("Level 1", () => Levels.PlayLevel());
			Host.LoadLevel(0);
			// An empty screenshot1.png takes the first name, so F9 writes screenshot2 and, after a
			// level load, screenshot3: the search for a free number continues across loads.
			File.WriteAllText("screenshot1.png", "");
			Host.Tap(KeyCode.F9);
			Host.LoadLevel(1);
			Host.Tap(KeyCode.F9);
			Assert.True(new FileInfo("screenshot2.png").Length > 0);
			Assert.True(File.Exists("screenshot3.png"));
			Assert.Contains("Took screenshot with name \"screenshot3.png\"", Host.Logs);
		}
		finally { Directory.SetCurrentDirectory(was); }
	}

	[Fact]
	public void RelayInputPassesTheSignalToEachChild()
	{
		RelayInput relay = null;
		Receiver a = null, b = null;
		Host.Build(() =>
		{
			relay = new GameObject("Relay").AddComponent<RelayInput>();
			a = new GameObject("A").AddComponent<Receiver>();
			b = new GameObject("B").AddComponent<Receiver>();
			a.transform.parent = b.transform.parent = relay.transform;
		});
		relay.SendMessage("InputOn");
		relay.SendMessage("InputOff");
		// Receiver records each message with the time it arrived; both children got both signals
		// at once.
		Assert.Equal(new[] { "On@0.00", "Off@0.00" }, a.got);
		Assert.Equal(a.got, b.got);
	}

	[Fact]
	public void RelayInputSequenceSendsEachEntryAfterItsDelay()
	{
		RelayInputSequence seq = null;
		Receiver a = null, b = null;
		Host.Build(() =>
		{
			seq = new GameObject("Sequence").AddComponent<RelayInputSequence>();
			a = new GameObject("A").AddComponent<Receiver>();
			b = new GameObject("B").AddComponent<Receiver>();
			seq.entries = new[] { new InputSequenceEntry { target = a.transform, delay = 0.5f }, new InputSequenceEntry { target = b.transform, delay = 1f } };
		});
		seq.SendMessage("InputOn");
		Host.Seconds(1.6f);
		// Delays add up: A gets its signal at 0.5 seconds, and B at 0.5 + 1 = 1.5 seconds.
		Assert.Equal(new[] { "On@0.50" }, a.got);
		Assert.Equal(new[] { "On@1.50" }, b.got);
		// With off messages disabled, InputOff sends nothing, so A keeps its single entry.
		seq.sendOffMessages = false;
		seq.SendMessage("InputOff");
		Host.Seconds(2f);
		Assert.Single(a.got);
	}

	[Fact]
	public void InputOnAnyKeySendsInputOnAtAKeyPress()
	{
		Receiver r = null;
		Host.Build(() =>
		{
			var go = new GameObject("Waiting");
			go.AddComponent<InputOnAnyKey>();
			r = go.AddComponent<Receiver>();
		});
		Host.Frames(3);
		Assert.Empty(r.got);
		Host.Tap(KeyCode.Q);
		Host.Frames(2);
		Assert.Single(r.got);
	}
}
