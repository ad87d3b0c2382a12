/*
 * Serializable shake directions numbered from 1: Horizontal 1, Vertical 2, Omni 3.
 */
using System;
using UnityEngine;
[System.Serializable]
public enum ShakeStyle : int
{
	Horizontal = 1,
	Vertical = 2,
	Omni = 3,
}
