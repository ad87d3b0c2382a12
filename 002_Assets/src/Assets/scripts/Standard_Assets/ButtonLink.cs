using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Object Scripts/Button Link")]
public class ButtonLink : MonoBehaviour
{
	public GameObject[] buttons;
	private ButtonTrigger[] buttonTriggers;
	public GameObject[] triggeredObjects;
	private bool triggerState = false;
	private bool toggled = false;

	/// <summary>
	/// Every entry in buttons must have a ButtonTrigger. Marking it linked lets SetAllButtons
	/// overwrite its triggered flag, so all buttons show one shared state.
	/// </summary>
	public virtual void Start(){
		buttonTriggers = new ButtonTrigger[buttons.Length];
		int index = 0;
		foreach( GameObject b in buttons ){
			ButtonTrigger buttonTrigger = b.GetComponent<ButtonTrigger>();
			buttonTrigger.linked = true;
			buttonTriggers[index] = buttonTrigger;
			index ++;
		}
	}
	
	public virtual void Update(){
		foreach( ButtonTrigger trigger in buttonTriggers ){
			//Don't just check for one being triggered as you want them to be synced.
			//If you use two buttons to open two doors then by triggering one door it will
			//then cause both doors to open/close	
			if( trigger.triggered != triggerState ){
				triggerState = trigger.triggered;
				// The link state flips once per detected change rather than copying the button's
				// value, so any button can switch the group.
				toggled = !toggled;
				UpdateTriggeredObjects(toggled);
				SetAllButtons(toggled);
				// Stop after the first changed button, so only one flip happens per frame.
				break;
			}
		}
	}

	public virtual void UpdateTriggeredObjects( bool on  ){
		foreach( GameObject x in triggeredObjects ){
			if (on){
				x.SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			} else {
				x.SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
			}
		}
	}	
	
	public virtual void SetAllButtons(bool on) {
		foreach( ButtonTrigger n in buttonTriggers ){
			if (on){
				n.PlayTriggered();
			} else {
				n.PlayUnTriggered();
			}
		}
	}
	
	public virtual void Main()
	{
	}
}
