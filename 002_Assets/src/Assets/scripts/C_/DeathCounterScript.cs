/*
 * Animates a death counter that rolls up to the level's death count once it gets "InputOn". Update
 * turns elapsed time into a target value through countCurve. IncrementCounter raises the value by
 * one per frame and spawns a new number object only on the digit wheels that changed. When the
 * time is up, it signals finishedObjects. If deaths are at or under par, it also signals
 * parObjects and plays the par sound.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class DeathCounterScript : MonoBehaviour
{
	public DeathCounterWheelScript[] digitObjects;
	public GameObject numberObject;
	public AnimationCurve countCurve;
	public float countTime;
	public float additionalCountTimePerDeath;

	public string tickSound;
	public float tickSoundVolume;

	public string parSound;
	public float parSoundVolume;
	
	public GameObject[] finishedObjects;
	public GameObject[] parObjects;
	
	private int counterValue;
	private float startTime;
	private bool started;
	private bool finished;

	public DeathCounterScript()
	{
		countCurve = AnimationCurve.Linear(0, 0, 1, 1);
		countTime = 1.0f;
		additionalCountTimePerDeath = 0.2f;
		tickSound = string.Empty;
		tickSoundVolume = 1.0f;
		parSound = string.Empty;
		parSoundVolume = 1.0f;
	}
	
	public virtual void Start()
	{
		// counterValue is still 0 here, so every wheel starts out showing a 0 number object.
		for (int i = 0; i < digitObjects.Length; i++) IncrementDigit(i);
		startTime = Time.time;

	}
	
	public virtual void Update()
	{
		// Nothing counts until InputOn sets started and resets the start time.
		if (!started) return;
		
		int trueDeathCount = MainController.deathsInLevel;
		// The total duration grows with deaths. For example, 5 deaths with the defaults give 1 +
		// 0.2 × 5 = 2 seconds. At 1 second the proportion is 0.5, so a linear curve targets
		// ceil(2.5) = 3.
		float trueCountTime = countTime + additionalCountTimePerDeath * trueDeathCount;
		float timeProportion = (Time.time - startTime) / trueCountTime;
		float val = Mathf.Ceil(countCurve.Evaluate(timeProportion) * trueDeathCount);
		// Only one step is taken per frame, so the display can lag behind the target. It keeps
		// catching up even after finished is set.
		if (val > counterValue) IncrementCounter();
		
		// finished makes the end signals and the par sound fire once only.
		if (timeProportion >= 1.0f && !finished)
		{
			finished = true;
			foreach (GameObject obj in finishedObjects) obj.SendMessage("InputOn");
			// Matching par exactly still counts as reaching it.
			if (trueDeathCount <= LevelAttributes.GetInstance().parDeaths)
			{
				foreach (GameObject obj in parObjects) obj.SendMessage("InputOn");
				if (!string.IsNullOrEmpty(parSound) && parSound != string.Empty)
				{
					AudioClip clip = Resources.Load(parSound, typeof(AudioClip)) as AudioClip;
					GameObject audioPlayer = new GameObject("One shot audio");
					audioPlayer.transform.position = transform.position;
					AudioSource theSource = audioPlayer.AddComponent(typeof(AudioSource)) as AudioSource;
					theSource.clip = clip;
					theSource.volume = parSoundVolume;
					theSource.rolloffMode = AudioRolloffMode.Linear;
					theSource.Play();
					UnityEngine.Object.Destroy(audioPlayer, clip.length);
				}
			}
		}
	}
	
	public virtual void IncrementCounter()
	{
		// The counter caps at 100. Reaching 100 calls BreakCounter instead of updating the digits
		// or playing the tick.
		if (counterValue >= 100) return;
		
		counterValue++;
		if (counterValue == 100)
		{
			BreakCounter();
		}else
		{
			for (int i = 0; i < digitObjects.Length; i++)
			{
				// Only digits that differ between the old and new value get a new number. Going
				// from 9 to 10 replaces wheels 0 and 1, while 10 to 11 replaces only wheel 0.
				if (GetDigitValue(counterValue, i) != GetDigitValue(counterValue - 1, i))
					IncrementDigit(i);
			}
			
			if (!string.IsNullOrEmpty(tickSound) && tickSound != string.Empty)
			{
				AudioClip clip = Resources.Load(tickSound, typeof(AudioClip)) as AudioClip;
				GameObject audioPlayer = new GameObject("One shot audio");
				audioPlayer.transform.position = transform.position;
				AudioSource theSource = audioPlayer.AddComponent(typeof(AudioSource)) as AudioSource;
				theSource.clip = clip;
				theSource.volume = tickSoundVolume;
				theSource.rolloffMode = AudioRolloffMode.Linear;
				theSource.Play();
				UnityEngine.Object.Destroy(audioPlayer, clip.length);
			}
		}
	}
	
	public virtual void IncrementDigit(int digitIndex)
	{
		if (digitIndex < 0 || digitIndex >= digitObjects.Length)
		{
			Debug.LogError("DeathCounterScript.js: Attempting to increment out of range digit!");
			return;
		}
		
		GameObject theNumber = UnityEngine.Object.Instantiate(numberObject,
		                                                      Vector3.zero, Quaternion.identity) as GameObject;

		theNumber.transform.parent = digitObjects[digitIndex].transform;
		theNumber.transform.localPosition = new Vector3(0, 0, 0);
		theNumber.transform.localEulerAngles = new Vector3(0, 0, 0);
		
		// The CounterNumber may sit on a child of the spawned object, not only on its root.
		CounterNumber scriptComponent = theNumber.GetComponentInChildren(typeof(CounterNumber)) as CounterNumber;
		if (!scriptComponent)
		{
			Debug.LogError("DeathCounterScript.js: No CounterNumber script on the number object");
			return;
		}
		
		int numberValue = GetDigitValue(counterValue, digitIndex);
		scriptComponent.SetValue(numberValue);

		// The wheel destroys its previous number, so only the new one stays.
		digitObjects[digitIndex].AddNumber(theNumber);
	}
	
	public virtual void BreakCounter()
	{
		
	}
	
	public virtual int GetDigitValue(int number, int digitIndex)
	{
		// Shifts the wanted digit into the ones place and drops the rest. For 47 and index 1,
		// floor(47 / 10) = 4, and 4 % 10 = 4.
		float val = Mathf.Floor(number / Mathf.Pow(10, digitIndex));
		return (int)(val % 10);
	}
	
	public virtual void InputOn()
	{
		// Restarting the clock here makes the count's duration start from the signal, not from
		// Start.
		startTime = Time.time;
		started = true;
	}
}
