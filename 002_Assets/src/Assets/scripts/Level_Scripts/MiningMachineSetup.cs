/*
 * Poses a saw machine with two animation layers. The blade spin loops on layer 2 over the gear and
 * blade bones. The arm rotation on layer 1 is held nearly still and set each frame from elevation.
 */
using UnityEngine;

[System.Serializable]
public class MiningMachineSetup : MonoBehaviour
{

	public float elevation = 0.5f;
	
	virtual public void Start()
	{

		animation["MINE_SawMech_BladeSpin"].layer = 2;
		animation["MINE_SawMech_BladeSpin"].wrapMode = WrapMode.Loop;

		animation.Play("MINE_SawMech_BladeSpin");
		// Mixing transforms limit each clip to these bones and their children, so the two layers
		// move separate parts of the rig.
		animation["MINE_SawMech_BladeSpin"].AddMixingTransform(Util.FindChildRecursive(this.transform, "SawMechRig_DriveGearA"));
		animation["MINE_SawMech_BladeSpin"].AddMixingTransform(Util.FindChildRecursive(this.transform, "SawMechRig_DriveGearBSocket"), true);
		animation["MINE_SawMech_BladeSpin"].AddMixingTransform(Util.FindChildRecursive(this.transform, "SawMechRig_BladeJoint"), true);

		animation["MINE_SawMech_ArmRotate"].layer = 1;
		// At this speed the clip barely advances on its own, and Update overrides its position
		// every frame.
		animation["MINE_SawMech_ArmRotate"].speed = 0.01f;

		animation.Play("MINE_SawMech_ArmRotate");
		animation["MINE_SawMech_ArmRotate"].AddMixingTransform(Util.FindChildRecursive(this.transform, "SawMechRig_ArmJoint"));
		animation["MINE_SawMech_ArmRotate"].AddMixingTransform(Util.FindChildRecursive(this.transform, "SawMechRig_ArmWheelSocket"));

    }

	virtual public void Update()
	{
		// elevation is a normalized time, so 0.5 poses the arm halfway through the rotate clip.
		animation["MINE_SawMech_ArmRotate"].normalizedTime = elevation;
	}

}
