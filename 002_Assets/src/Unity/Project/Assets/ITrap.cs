/*
 * Contract for traps driven by an input being switched on and off.
 */
using UnityEngine;
public interface ITrap
{
	void InputOn();
	void InputOff();
}
