/*
 * Builds a random knight and dresses a rigged model with it. GetRandomModel rolls a gender, a
 * generated name, a source for each body part and a weapon prefab name into a KnightComponents.
 * GetNextKnight then swaps the mesh, materials and bones of each named SkinnedMeshRenderer to
 * those sources and hangs the weapon, hidden, under the model's weapon dummy. Bones are rebound by
 * name to the target model's own skeleton, so source meshes must use bone names that exist on it.
 * The two roster methods pass scrawls and names to the scene's ScrollScript.
 */
using UnityEngine;
using UnityScript.Lang;

public class KnightSwapping : MonoBehaviour{

/// <summary>
/// Set to this object's name in Awake.
/// </summary>
private string tree = "";

/// <summary>
/// Pool for the optional leading epithet in GetKnightName, used with probability 0.5; picks are
/// uniform per entry, so a string listed twice, such as "The Fearless", is twice as likely.
/// </summary>
private static Array adjectives = new string[]{
	"The Noble",
	 "The Brave",
	 "The Mighty",
	 "The Fearless",
	 "The Charming",
	 "The Manly",
	 "The Fearless",
	 "The Ladylike",
	 "The Graceful",
	 "The Great",
	 "The Mountain",
	 "The Dog",
	 "The Uneven",
	 "The Sleepy",
	 "The Grumpy",
	 "The Dapper",
	 "The Uninformed",
	 "The Entertaining",
	 "The Unsightly",
	 "The Merciful",
	 "The Elegant",
	 "The Defeated",
	 "The Cheap",
	 "The Biased",
	 "The Ceaseless",
	 "The Productive",
	 "The Tranquil",
	 "The Humdrum",
	 "The Terrible",
	 "The Horrible",
	 "The Learned",
	 "The Mellow",
	 "The Deranged",
	 "The Zippy",
	 "The Ecstatic",
	 "The Wonderful",
	 "The Most Excellent",
	 "The Thin",
	 "The Vague",
	 "The Mute",
	 "The Blind",
	 "The Clever",
	 "The Electric",
	 "The Eclectic",
	 "The Melted",
	 "The Old-Fashioned",
	 "The Jumbled",
	 "The Placid",
	 "The Serene",
	 "The Wild",
	 "The Over Eager",
	 "The Eager",
	 "The Roomy",
	 "The Tart",
	 "The Opposite",
	 "The Elite",
	 "The Needless",
	 "The Needy",
	 "The Lucky",
	 "The Unlucky",
	 "The Deep",
	 "The Shallow",
	 "The Pale",
	 "The Vibrant",
	 "The Eminent",
	 "The Evasive",
	 "The Underhanded",
	 "The Second-Hand",
	 "The Used",
	 "The Left-Handed",
	 "The Right-Handed",
	 "The Ambidextrous",
	 "The Sick",
	 "The Excited",
	 "The Ashamed",
	 "The Dysfunctional",
	 "The Elastic",
	 "The Plant",
	 "The Various",
	 "The Sassy",
	 "The Acceptable",
	 "The Unacceptable",
	 "The Cautious",
	 "The Wanting",
	 "The Wanted",
	 "The Industrious",
	 "The Tacky",
	 "The Diligent",
	 "The Spiffy",
	 "The Snotty",
	 "The Melodic",
	 "The Tiny",
	 "The Messy",
	 "The Abject",
	 "The Divergent",
	 "The Supreme",
	 "The Invincible",
	 "The Elder" };

/// <summary>
/// Titles for male knights, the second section in GetKnightName, kept with probability 0.8;
/// femaleTitles fills the same slot for female knights.
/// </summary>
private static Array maleTitles = new string[]{"Sir",
	"Lord",
	"Baron",
	"Prince",
	"Squire",
	"Ser",
	"Reverend",
	"Honourable",
	"Marquis",
	"Heir",
	"Grand Duke",
	"Viscount",
	"Magistrate",
	"Margrave",
	"Burgrave",
	"Archduke",
	"Governor",
	"Landgrave",
	"Earl",
	"Crown Prince",
	"Count",
	"Pastor",
	"Brother",
	"Bishop",
	"Reverend",
	"Elder",
	"Inquisitor",
	"Mister",
	"Master",
	"Infante",
	"Enfante",
	"Marquess",
	"Freiherr",
	"Baronet",
	"Ridder",
	"Jonkheer",
	"Ritter",
	"chevalier"
};

private static Array femaleTitles = new string[]{"Lady",
	 "Baroness",
	 "Princess",
	 "Maiden",
	 "Countess",
	 "Miss",
	 "Duchess",
	 "Grand Duchess",
	 "Viscountess",
	 "Comptess",
	 "Viscomptess",
	 "Crown Princess",
	 "Landgravine",
	 "Archduchess",
	 "Burgravine",
	 "Margravine",
	 "Mother",
	 "Mother Superior",
	 "Sister",
	 "Infante",
	 "Enfante",
	 "Marchioness",
	 "Marquise",
	 "Freifrau",
	 "Baronetess",
	 "Jonkvrouw",
	 "Mevrouw",
	 "Chevaleresse",
	 "Chevaliere",
	 "Dame"
	};

/// <summary>
/// First names are drawn with weight 1, so every generated name contains one; femaleFirst is the
/// female counterpart.
/// </summary>
private static Array maleFirst = new string[]{"Ian",
   "Erik",
   "David",
   "Dave",
   "Bob",
   "Jim",
   "Jimbo",
   "James",
   "Matthew",
   "Luke",
   "Simon",
   "Peter",
   "Andrew",
   "Philip",
   "Bartholomew",
   "Nathaniel",
   "Thomas",
   "Jebidiah",
   "Elmer",
   "Garfield",
   "Robin",
   "Arthur",
   "Rex",
   "Reginald",
   "Henry",
   "Hugh",
   "Clayton",
   "Ted",
   "Guy",
   "Allan",
   "Max",
   "Maxwell",
   "Kurt",
   "Cody",
   "Lance",
   "Jamie",
   "Harland",
   "Antoine",
   "Broderick",
   "Roderick",
   "Buck",
   "Lucius",
   "Ike",
   "Craig",
   "Ken",
   "Kenneth",
   "Vincent",
   "Vinnie",
   "Titus",
   "Cedric",
   "Man",
   "Manly",
   "Joe",
   "Joseph",
   "Marcellus",
   "Arnold",
   "Walton",
   "Renaldo",
   "Benedict",
   "Rhett",
   "Luigi",
   "Mario",
   "Felton",
   "Fenton",
   "Ashley",
   "Mel",
   "Kelly",
   "Geoffrey",
   "Stewart",
   "Claudius",
   "Michael",
   "Shane",
   "Nathan",
   "Leopold",
   "Ernie"
	};

private static Array femaleFirst = new string[]{"Susan",
	 "Mary",
	 "Michelle",
	 "Xena",
	 "Julia",
	 "Katrina",
	 "Beatrice",
	 "Gertrude",
	 "Bunny",
	 "Carly",
	 "Eva",
	 "Eve",
	 "Karina",
	 "Darcy",
	 "Ashley",
	 "Annabel",
	 "Anna",
	 "Annie",
	 "Julie",
	 "Susie",
	 "Tania",
	 "Odessa",
	 "Dollie",
	 "Elnora",
	 "Edwina",
	 "Melissa",
	 "Mel",
	 "Jamie",
	 "Serena",
	 "Kelly",
	 "Loraine",
	 "Penny",
	 "Lori",
	 "Roxie",
	 "Mallory",
	 "Harriett",
	 "Maxine",
	 "Kayla",
	 "Kaylie",
	 "Holly",
	 "Evelyn",
	 "Hilda",
	 "Cassandra",
	 "Sarah",
	 "Claudia",
	 "Jennifer",
	 "Jen",
	 "Jenny",
	 "Pauline",
	 "Ada",
	 "Naomi",
	 "Theresa",
	 "Roxanne",
	 "Vicky",
	 "Adrienne",
	 "Joyce",
	 "Shannon",
	 "Monique",
	 "Monica",
	 "Marilyn",
	 "Gina",
	 "Ellen",
	 "Dawn",
	 "Allison",
	 "Veronica",
	 "Natasha",
	 "Lizzie",
	 "Eliza",
	 "Elizabeth",
	 "Shanice",
	 "Heidi",
	 "Dorine",
	 "Vivian",
	 "Amanda",
	 "Mandy",
	 "Alia",
	 "Glinda",
	 "Lulu"};



/// <summary>
/// Surnames shared by both genders, kept with probability 0.6.
/// </summary>
private static Array lastName = new string[]{"Smith",
	 "of Essex",
	 "Johnson",
	 "Jones",
	 "Brown",
	 "Miller",
	 "Wilson",
	 "Taylor",
	 "Anderson",
	 "Thomas",
	 "Jackson",
	 "Martinez",
	 "Clark",
	 "Rodriguez",
	 "Walker",
	 "Hall",
	 "Carter",
	 "Parker",
	 "of Mann",
	 "von Blunderbus",
	 "Payne",
	 "Dunkle",
	 "Rooker",
	 "Lapierre",
	 "Garner",
	 "MacIntosh",
	 "Gates",
	 "Schumann",
	 "Caldwell",
	 "Rudd",
	 "Despain",
	 "Hutchinson",
	 "Hansel",
	 "Cohen",
	 "Stinson",
	 "Davis",
	 "Schaeffer",
	 "Newman",
	 "Vargo",
	 "Rostek",
	 "Wingeiter",
	 "Capriotti",
	 "Corleone",
	 "McManus",
	 "George",
	 "Horio",
	 "Lafleur",
	 "of Dorchester",
	 "Kaye",
	 "Hedrix",
	 "Cromwell",
	 "Deaver",
	 "Bowie",
	 "Jones",
	 "Montalban",
	 "Singer",
	 "Swords",
	 "Thatcher",
	 "Porter",
	 "Tupper",
	 "Boulay",
	 "Hawke",
	 "Burke",
	 "Kibble",
	 "Butler",
	 "Archer",
	 "Woodhouse",
	 "Camino",
	 "McLaren",
	 "Solo",
	 "Grumbles",
	 "Revelle",
	 "Ertl",
	 "Potts",
	 "Motts",
	 "Crimper",
	 "Rawley",
	 "Klar",
	 "Blundell",
	 "Mutton",
	 "Siegel",
	 "Stampley",
	 "Pappalardo",
	 "Pompadoro",
	 "Dudley",
	 "Beams",
	 "Mulhurst",
	 "Fouch",
	 "Faust",
	 "Burns",
	 "Hoop",
	 "Hooper",
	 "Manly",
	 "Schlesinger"};

/// <summary>
/// Suffixes shared by both genders, kept with probability 0.3 and placed before the gendered
/// suffix.
/// </summary>
private static Array genericEnd = new string[]{
	"The Elder",
	"The Second",
	 "The Third",
	 "The Fourth",
	 "The Eighth",
	 "The First"
	};

/// <summary>
/// Gendered final suffix, also kept with probability 0.3; femaleEnd mirrors it for female knights.
/// </summary>
private static Array maleEnd = new string[]{"Esquire",
	 "son of Jim",
	 "Edler"
	};

private static Array femaleEnd = new string[]{"Regina",
	"daughter of Jim",
	 "Edle"
	};

/// <summary>
/// Rolls a fresh random knight for this model as soon as it loads, logs the chosen parts to the
/// console, then applies them.
/// </summary>
public void Awake(){
	tree = transform.name;
	KnightComponents knight;
	knight = GetRandomModel();
	print( knight + " " + knight.GetHead() + " " + knight.GetArms() + " " + knight.GetBody() + " " + knight.GetLegs() );
	GetNextKnight (transform, knight);
	
}

public static void GetNextKnight(Transform model, KnightComponents parts){
	// Parts are swapped before the weapon is attached; both steps work on the same model
	// hierarchy.
	SetKnightParts(model, parts);
	
	AddWeapon (model, parts);
}

//this code will go through the character model looking for body parts.
//Once it has found a part, it will change it to the selected model.
//Next, it will go through the mesh searching for the bones.
//Once it has found the current body part bones, it will replace them with the 
//selected bone.
public static void SetKnightParts(Transform model, KnightComponents parts){
	// This overload of GetComponentsInChildren includes the model itself but skips inactive
	// objects, so part renderers on inactive objects are not swapped.
	Component[] children = model.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
	foreach (SkinnedMeshRenderer child in children) {
			MatchPartRenderer(model, child, parts);
	}
}

public static void AddWeapon(Transform model, KnightComponents parts){
	Transform dummy;
	// The dummy is found by a depth-first name search anywhere under the model; without a dummy or
	// without a weapon prefab, no weapon is added.
	dummy = Util.FindChildRecursive(model, "KnightWeaponDummy");
	if(dummy && parts.GetWeaponPrefab()){
		// Spawned at the world origin, then moved onto the dummy below by parenting it and zeroing
		// its local position and rotation.
		GameObject weapon = (GameObject)Instantiate(parts.GetWeaponPrefab(), new Vector3(0,0,0), Quaternion.identity);
		MeshRenderer weaponMeshRenderer = (MeshRenderer)weapon.transform.GetComponentInChildren(typeof(MeshRenderer));
		if(weapon){
			weapon.transform.parent = dummy;
			weapon.transform.localPosition = new Vector3(0,0,0);
			weapon.transform.localRotation = Quaternion.identity;
			// The weapon starts hidden and without collision; the renderer switched off is the
			// first MeshRenderer found on the weapon or its children.
			weaponMeshRenderer.enabled = false;
			weapon.collider.enabled = false;
		}
	}
}

public static void ScrawlOutName(){
	// The roster scroll is looked up again on each call; with none in the scene the call only logs
	// a warning.
	ScrollScript rosterScroll = FindObjectOfType(typeof(ScrollScript)) as ScrollScript;
	if( rosterScroll == null ){
		Debug.LogWarning("No RosterScroll exists in scene");
		return;
	}
	rosterScroll.AddNewScrawl();
}

public static void WriteName(KnightComponents parts){
	ScrollScript rosterScroll = FindObjectOfType(typeof(ScrollScript)) as ScrollScript;
	if( rosterScroll == null ){
		Debug.LogWarning("No RosterScroll exists in scene");
		return;
	}
	// Writes the knight's generated name, as set in GetRandomModel, onto the roster.
	rosterScroll.AddNewName(parts.GetName());
}

//all the models are imported from the Resources folder
//the folder is in assets /resources/KnightSkins
public static System.Object[] GetModelList(){
	// Returns every GameObject asset in that folder as plain objects, so callers must cast each
	// entry.
	return Resources.LoadAll("KnightSkins", typeof(GameObject));
}

//this is just code that picks a random model name for each body part
//then generates a knight-components which are devided into body parts
public static KnightComponents GetRandomModel(){
	// The pool holds only KnightBase, so Random.Range(0, 1) always returns 0 and all four parts
	// resolve to it; with more names each part would be picked independently.
	Array namesGroup = new Array();
	namesGroup.Push("KnightBase");
	
	// Random.value lies in [0, 1], so this is true about half the time.
	bool isMale = Random.value < 0.5f // 50%
	;
	
	string partHead = namesGroup[Random.Range(0, namesGroup.length)] as string;
	string partArms = namesGroup[Random.Range(0, namesGroup.length)] as string;
	string partBody = namesGroup[Random.Range(0, namesGroup.length)] as string;
	string partLegs = namesGroup[Random.Range(0, namesGroup.length)] as string;
	// Every knight gets the same weapon prefab name.
	string prefabWeapon = "Weapon_SwordBase";
	
	KnightComponents knight;
	knight = new KnightComponents(partHead, partArms, partBody, partLegs, prefabWeapon);
	
	knight.SetIsMale(isMale);
	// The name is generated from the same gender flag, so a male knight gets male titles and
	// endings.
	knight.SetName(GetKnightName(isMale));
	
	return knight;
}

//this is where all the body parts are swapped
public static void MatchPartRenderer(Transform model, SkinnedMeshRenderer part, KnightComponents knightBits){
	// Only renderers named exactly KnightHead, KnightArms, KnightBody or KnightFeet are swapped,
	// and KnightFeet takes the legs part; any other renderer keeps its mesh.
	if(part.name == "KnightHead"){
		ChangeParts(model, part, knightBits.GetHead());
	}
	
	if(part.name == "KnightArms"){
		ChangeParts(model, part, knightBits.GetArms());
	}
	
	if(part.name == "KnightBody"){
		ChangeParts(model, part, knightBits.GetBody());
	}
	
	if(part.name == "KnightFeet"){
		ChangeParts(model, part, knightBits.GetLegs());
	}
}

public static void ChangeParts(Transform model, SkinnedMeshRenderer part, SkinnedMeshRenderer newRenderer){
	// Mesh and materials come straight from the source renderer, but its bones belong to another
	// hierarchy, so they are rebuilt from this model's skeleton.
	part.sharedMesh = newRenderer.sharedMesh;
	part.materials = newRenderer.sharedMaterials;
	// The order of the bone array has to match the bone indices stored in the mesh, which is why
	// GetOrderedBoneList keeps the source order.
	part.bones = GetOrderedBoneList(model, newRenderer.bones).ToBuiltin(typeof(Transform)) as Transform[];
}

public static Array GetOrderedBoneList(Transform model, Transform[] newBones){
	Array bones = new Array();
	
	Transform newOrderedBone;
	foreach(Transform bone in newBones){
		// Looks the bone up by name anywhere under the model, depth first, so if names repeat the
		// first one in pre-order wins.
		newOrderedBone = Util.FindChildRecursive(model, bone.name);
		// A name with no match is logged and left out of the list.
		if(newOrderedBone != null)
			bones.Add(newOrderedBone);
		else
			Debug.LogError("KnightSwapping: Mesh swap failed! New mesh looking for a bone \""+bone.name+"\" that doesn't exist on this rig!");
	}
	
	return bones;
}

//generates a random name from a few lists
public static string GetKnightName(bool isMale){
	// Each pair is a keep-probability and a word list, in output order: epithet, title, first
	// name, surname, generic suffix, gendered suffix.
	Array titleMale = new object[][]{new object[]{0.5f, adjectives}, new object[]{0.8f, maleTitles}, new object[]{1, maleFirst}, new object[]{0.6f, lastName}, new object[]{0.3f, genericEnd}, new object[]{0.3f, maleEnd}}
	;
	Array titleFemale = new object[][]{new object[]{0.5f, adjectives}, new object[]{0.8f, femaleTitles}, new object[]{1, femaleFirst}, new object[]{0.6f, lastName}, new object[]{0.3f, genericEnd}, new object[]{0.3f, femaleEnd}}
	;
	Array titleselect = !isMale ? titleFemale : titleMale;
	
	Array selected = new Array();
	foreach (object[] section in titleselect) {
		Array words = section[1] as Array;
		// A section is kept when its probability is at least a fresh Random.value, and the integer
		// Random.Range excludes the list length, so the index stays in bounds. With probability 1
		// the test always passes, so the first name is never dropped. A male roll that keeps
		// epithet, title, first name and surname could give "The Brave Sir Ian Smith".
		if (UnityBuiltins.parseFloat(section[0].ToString()) >= Random.value)
			selected.push(words[
				Mathf.RoundToInt(Random.Range(0, words.length))
			]);
	}
	
	// Kept words are joined with single spaces, so skipped sections leave no gaps.
	return selected.join(" ");
}

}
