/*
 * Links several toggle switches so that flipping any one flips a shared state, drives
 * triggeredObjects from it and resets every switch to match. Start marks each switch as linked,
 * which lets SetAllButtons overwrite their triggered flags.
 */
using UnityEngine;

using UnityScript.Lang;

[AddComponentMenu("Scripts/Object Scripts/MEC_Toggle Link")]
public class MEC_Toggle_Link : MonoBehaviour {
	public  GameObject[] buttons;
	public  GameObject[] triggeredObjects;
	private  bool triggerState;
	private  bool toggled;
	private  MEC_Toggle[] buttonTriggers;
	
	void  Start (){
		buttonTriggers = new MEC_Toggle[ buttons.Length ];
		int index = 0;
		for (int objecti=0, objecti_max=buttons.Length; objecti<objecti_max; objecti++){
			// Each button must carry an MEC_Toggle.
			MEC_Toggle trigger = (MEC_Toggle)buttons[objecti].GetComponent(typeof(MEC_Toggle));
			trigger.linked = true;
			buttonTriggers[index] = trigger;
			index++;
		}
	}
	void  Update (){
		for (int buttonTriggeri=0, buttonTriggeri_max=buttonTriggers.Length; buttonTriggeri<buttonTriggeri_max; buttonTriggeri++){
			// A switch is in step when triggered equals triggerState != startDisabled, and the
			// first one out of step sets the new triggerState. Without startDisabled, entering one
			// switch makes its triggered true, so triggerState and toggled become true and every
			// switch is set triggered. Only one change is handled per frame.
			if (buttonTriggers[buttonTriggeri].triggered != (!(triggerState==buttonTriggers[buttonTriggeri].startDisabled))){
				triggerState = !(buttonTriggers[buttonTriggeri].triggered==buttonTriggers[buttonTriggeri].startDisabled);
				toggled = !toggled;
				UpdateTriggeredObjects(toggled);
				SetAllButtons(toggled);
				break;
			}
		}
	}
	
	 public virtual void  UpdateTriggeredObjects ( bool on  ){
		for (int objecti=0, objecti_max=triggeredObjects.Length; objecti<objecti_max; objecti++){
			if (on){
				triggeredObjects[objecti].SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			}else{
				triggeredObjects[objecti].SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	 public virtual void  SetAllButtons ( bool on  ){
		for (int buttonTriggeri=0, buttonTriggeri_max=buttonTriggers.Length; buttonTriggeri<buttonTriggeri_max; buttonTriggeri++){
			// Sets each switch's triggered to on != startDisabled, the same rule Update checks.
			if (on != buttonTriggers[buttonTriggeri].startDisabled){
				buttonTriggers[buttonTriggeri].PlayTriggered();
			}else{
				buttonTriggers[buttonTriggeri].PlayUnTriggered();
			}
		}
	}
}
