/*
 * Non-generic subclass of UnityEvent<string>, so events carrying a string can be serialized and
 * set up in the inspector.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

[Serializable]
public class StringUnityEvent : UnityEvent<string>
{
}
