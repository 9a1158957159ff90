using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// Passes on the Toggle beside it as C# events: its value changes, and the pointer down, up
	/// and move events it receives, each with the Toggle.
	/// </summary>
	[RequireComponent(typeof(Toggle))]
	public class UIToggleButtonEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IMoveHandler
	{
		public event Action<Toggle, bool> onToggleChangeEvent;
		public event Action<Toggle, PointerEventData> onToggleDownEvent;
		public event Action<Toggle, PointerEventData> onToggleUpEvent;
		public event Action<Toggle, AxisEventData> onToggleMoveEvent;

		private Toggle toggle;

		void Awake()
		{
			toggle = GetComponent<Toggle>();
			toggle.onValueChanged.AddListener(onValueChanged);
		}

		void OnDestroy()
		{
			if (toggle != null)
			{
				toggle.onValueChanged.RemoveListener(onValueChanged);
			}
		}

		private void onValueChanged(bool isOn)
		{
			if (onToggleChangeEvent != null)
			{
				onToggleChangeEvent(toggle, isOn);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (onToggleDownEvent != null)
			{
				onToggleDownEvent(toggle, eventData);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (onToggleUpEvent != null)
			{
				onToggleUpEvent(toggle, eventData);
			}
		}

		public void OnMove(AxisEventData eventData)
		{
			if (onToggleMoveEvent != null)
			{
				onToggleMoveEvent(toggle, eventData);
			}
		}
	}
}
