/*
 * Makes a UI element ignore raycasts, so clicks pass through to whatever lies behind it.
 */
using UnityEngine;

public class NonBlocking : MonoBehaviour, ICanvasRaycastFilter 
{
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		return false;
	}
}
