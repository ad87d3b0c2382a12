/*
 * A singleton ScriptableObject that loads the death and footstep clip sets from Resources once and
 * returns a random clip from a set on request. It also loads single clips by name from the voice,
 * cinema, trap and music folders. The random getters read static arrays that stay null until
 * OnEnable fills them, so GetInstance has to run first.
 */
using UnityEngine;

public class SoundUtilities : ScriptableObject {

	private static System.Object[] maleDeathNoises;
	private static System.Object[] femaleDeathNoises;
	
	private static System.Object[] stoneStepNoises;
	private static System.Object[] woodStepNoises;

	static SoundUtilities instance;

	// Unity allows no loading in a ScriptableObject's constructor: the clips load as the instance is enabled.
	public void OnEnable() {
		// Only the first enabled instance loads clips; later instances leave the static arrays as
		// they are.
		if(instance != null) return;
		instance = this;
		maleDeathNoises = Resources.LoadAll("Sounds/Deaths/Male", typeof(AudioClip));
		femaleDeathNoises = Resources.LoadAll("Sounds/Deaths/Female", typeof(AudioClip));
		
		stoneStepNoises = Resources.LoadAll("Sounds/Footsteps/Stone", typeof(AudioClip));
		woodStepNoises = Resources.LoadAll("Sounds/Footsteps/Wood", typeof(AudioClip));
	}
	
	public static SoundUtilities GetInstance () {
		// CreateInstance runs OnEnable, which stores the new object in instance before it is
		// returned.
		if(instance == null) CreateInstance<SoundUtilities>();
		return instance;
	}

	public static AudioClip GetDeathSound(bool isMale){
		int soundCount = isMale ? maleDeathNoises.Length : femaleDeathNoises.Length;
		// The integer Random.Range excludes the maximum, so the index runs from 0 to count minus
		// 1.
		int random = Random.Range(0, soundCount);
		return isMale ? maleDeathNoises[random] as AudioClip : femaleDeathNoises[random] as AudioClip;
	}
	
	public static AudioClip GetStoneStepSound(){
		int random = Random.Range(0, stoneStepNoises.Length);
		return stoneStepNoises[random] as AudioClip;
	}
	
	public static AudioClip GetWoodStepSound(){
		int random = Random.Range(0, woodStepNoises.Length);
		return woodStepNoises[random] as AudioClip;
	}
	
	public static AudioClip GetKnightVoice(string name){
		// Resources.Load returns null when no clip of that name exists under Sounds/Voices.
		return Resources.Load("Sounds/Voices/"+name, typeof(AudioClip)) as AudioClip;
	}
	
	public static AudioClip GetCinema(string name){
		return Resources.Load("Sounds/Cinema/"+name, typeof(AudioClip)) as AudioClip;
	}	
	
	public static AudioClip GetTrap(string name){
		return Resources.Load("Sounds/Traps/"+name, typeof(AudioClip)) as AudioClip;
	}
	
	public static AudioClip GetMusic(string name){
		return Resources.Load("Sounds/Music/"+name, typeof(AudioClip)) as AudioClip;
	}
	
}
