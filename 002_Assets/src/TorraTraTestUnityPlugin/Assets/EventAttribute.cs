/*
 * A marker attribute with no data, used to tag the cannon tester's boolean event fields.
 */
using UnityEngine;

[System.Serializable]
public class EventAttribute : PropertyAttribute
{

}
