/*
 * Returns the device's current touches straight from Unity's Input.touches, unchanged.
 */
using UnityEngine;

public class InputHelper : MonoBehaviour
{
	static TouchCreator lastFakeTouch = null;

	public static Touch[] GetTouches()
	{
		return Input.touches;
	}
}
