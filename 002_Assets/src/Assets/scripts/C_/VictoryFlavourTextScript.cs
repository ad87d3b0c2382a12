/*
 * Picks one random line at Start and writes it into two text meshes around the victory text.
 * VTextEntry holds a leading part and a trailing part, and either may be empty. Many entries fill
 * only one part.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class VTextEntry
{
	public string leading;
	public string trailing;
	
	/// <summary>
	/// For entries with leading text only. The trailing part becomes an empty string, so the
	/// trailing mesh is blanked rather than left with old text.
	/// </summary>
	public VTextEntry(string l)
	{
		leading = l;
		trailing = string.Empty;
	}
	
	public VTextEntry(string l, string t)
	{
		leading = l;
		trailing = t;
	}
}

[System.Serializable]
public class VictoryFlavourTextScript : MonoBehaviour
{
	public TextMesh leadingText;
	public TextMesh trailingText;
	
	public VictoryFlavourTextScript() {}
	
	/// <summary>
	/// The table is static, so every instance shares the one fixed list of 31 entries.
	/// </summary>
	[System.NonSerialized]
	private static VTextEntry[] flavourTextEntries = new VTextEntry[] {
		new VTextEntry("I love the smell of flame trap in the morning. Smells like..."),
		new VTextEntry("I can't believe it's not"),
		new VTextEntry(string.Empty, "...at any cost!"),
		new VTextEntry(string.Empty, "...you MONSTER."),
		new VTextEntry("Pyrrhic"),
		new VTextEntry("If it's not defeat it's probably"),
		new VTextEntry("Sacrificing minions leads to", "...and less minions."),
		new VTextEntry(string.Empty, "...stand back, we're professionals!"),
		new VTextEntry(string.Empty, "How many of these things do you expect me to WRITE?"),
		new VTextEntry("It's a bird! It's a plane! No, it's"),
		new VTextEntry("A reasonable approximation of"),
		new VTextEntry("The HR department would like a word with you about your"),
		new VTextEntry(string.Empty, "is better than defeat!"),
		new VTextEntry("Your reckless disregard for health and safety has led to"),
		new VTextEntry(string.Empty, "Kinda!"),
		new VTextEntry(string.Empty, "Debatably!"),
		new VTextEntry(string.Empty, "For most of us, anyways!"),
		new VTextEntry(string.Empty, "Don't question it."),
		new VTextEntry(string.Empty, "Of a sort"),
		new VTextEntry(string.Empty, "For science!"),
		new VTextEntry("You've got a lot of nerve calling that"),
		new VTextEntry("Oh my god it's full of"),
		new VTextEntry(string.Empty, "through creative application of coworkers!"),
		new VTextEntry(string.Empty, "brought to you by by Spiky Deathtraps Inc."),
		new VTextEntry("Blah, blah blah blah,", "...blah blah blah blah, blah!"),
		new VTextEntry(string.Empty, "Consult your doctor before use."),
		new VTextEntry(string.Empty, "It's what's for dinner!"),
		new VTextEntry("Can't get enough of that"),
		new VTextEntry("Congratulations on your", "...now clean up that mess."),
		new VTextEntry("Team players experience"),
		new VTextEntry("Rapid employee turnover has resulted in")
	};
	
	public virtual void Start()
	{
		// The integer Random.Range excludes the maximum, so the index runs from 0 to Length − 1.
		// New entries are picked up without other changes.
		int randomEntryIndex = Random.Range(0, flavourTextEntries.Length);
		VTextEntry entry = flavourTextEntries[randomEntryIndex];
		
		// Both meshes are always set, so an empty part clears its mesh.
		leadingText.text = entry.leading;
		trailingText.text = entry.trailing;
	}
}
