using System;
using UnityEngine;
[System.Serializable]
public enum VertexDistributionType : int
{
	/// <summary>
	/// Stored as an int, so reordering members changes serialized values.
	/// </summary>
	TopToBottom,
	LeftToRight,
	FromCenter,
}
