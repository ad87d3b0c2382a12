/*
 * Serializable enum naming one of the X, Y, Z axes.
 */
using System;
using UnityEngine;
[System.Serializable]
public enum RotateAxis : int
{
	X,
	Y,
	Z,
}
