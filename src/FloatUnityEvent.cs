/*
 * A serializable UnityEvent that passes one float, so float listeners can be set in the Inspector.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class FloatUnityEvent : UnityEvent<float>
{
}
