/*
 * Serializable kinds of surface material, from DEFAULT to ICE.
 */
using System;
using UnityEngine;
[System.Serializable]
public enum MaterialType : int
{
	DEFAULT,
	STONE,
	WOOD,
	METAL,
	SNOW,
	ICE,
}
