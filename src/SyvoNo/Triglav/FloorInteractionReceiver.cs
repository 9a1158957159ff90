/*
 * Relays a floor touch to the UnityEvent wired in the Inspector, and does nothing when that event
 * is unassigned.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SyvoNo.Triglav
{
	// Unity eventを使用するので、コードは簡潔にしておく
	public class FloorInteractionReceiver : MonoBehaviour
	{
	    [SerializeField]
	    private UnityEvent m_action;

		public void onTouch ()
		{
			if (m_action != null)
				m_action.Invoke();
		}
	}
}
