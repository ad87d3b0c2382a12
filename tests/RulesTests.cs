/*
 * Calls single rules in isolation: MainController's address check and timer text, on components
 * that get no engine messages, and KnightSwapping's name maker, against the word lists it keeps in
 * private statics.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
	[Fact]
	public void CheckEmailStringTakesOnlyAnAddressWithOneAtAndADomain()
	{
		var main = Loose<MainController>();
		Assert.True(main.CheckEmailString("knight@castle.org"));
		foreach (string bad in new[] { "email@example.com", "knight.castle.org", "a@b@c.org", "knight@castle", "knight@castle." })
			Assert.False(main.CheckEmailString(bad), bad);
	}

	[Fact]
	public void ConvertTimerPadsMinutesAndSeconds()
	{
		var main = Loose<MainController>();
		// 723.5 s is 12 min 3.5 s, shown as "12:03.50", with both fields padded to two digits.
		Assert.Equal("00:05.25", main.ConvertTimer(5.25f));
		Assert.Equal("12:03.50", main.ConvertTimer(723.5f));
	}

	[Fact]
	public void KnightNamesComeFromTheirGendersLists()
	{
		foreach (bool male in new[] { true, false })
		{
			string[] lists = male ? new[] { "adjectives", "maleTitles", "maleFirst", "lastName", "genericEnd", "maleEnd" }
				: new[] { "adjectives", "femaleTitles", "femaleFirst", "lastName", "genericEnd", "femaleEnd" };
			// Each list entry is split on spaces, so words from multi-word entries count too.
			var words = lists.SelectMany(l => ((UnityScript.Lang.Array)typeof(KnightSwapping).GetField(l, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
				.Cast<string>()).SelectMany(w => w.Split(' ')).ToHashSet();
			for (int i = 0; i < 50; i++)
			{
				string name = KnightSwapping.GetKnightName(male);
				Assert.NotEmpty(name);
				Assert.All(name.Split(' '), w => Assert.Contains(w, words));
			}
		}
	}
}
