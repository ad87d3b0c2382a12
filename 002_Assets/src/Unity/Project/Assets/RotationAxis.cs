/*
 * Serializable choice of one of the three axes X, Y, Z.
 */
using System;
using UnityEngine;
[System.Serializable]
public enum RotationAxis : int
{
	X,
	Y,
	Z,
}
