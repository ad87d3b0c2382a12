using UnityEngine;

[AddComponentMenu("Scripts/Object Scripts/Conveyor Connector")]
public class ConveyorConnector : MonoBehaviour {
	private  Transform  target;
	public virtual void  SetTarget (Transform dummy){
		target = dummy;
	}
	//rides its own dummy round the loop and faces the dummy before it
	void  Update (){
		if (target)
			transform.rotation = Quaternion.LookRotation(target.position - transform.position);
	}
}
