/*
 * Hides the item info panel's remove button while this component is loaded, and shows it again
 * when a scene unloads. Start waits one physics step at a time until the panel instance exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace SyvoNo.Triglav {
	/// <summary>
	/// Class ItemInfoInventoryRemoveButtonDiableInteractible.
	/// </summary>
	public class ItemInfoInventoryRemoveButtonDiableInteractible : MonoBehaviour {
		void OnEnable()
		{
			SceneManager.sceneUnloaded += OnSceneUnloaded;
		}

		IEnumerator Start()
		{
			while(UIItemInfoPanelController.instance == null)yield return new WaitForFixedUpdate();

			UIItemInfoPanelController.instance.setRemoveButtonActive(false);
		}

		void OnSceneUnloaded(Scene current)
		{
			// The name is compared in lower case. Unloading the system scene is ignored and keeps
			// the handler subscribed. Any other unload restores the button once and then
			// unsubscribes.
			if(current.name.ToLower() != "system")
			{
				if(UIItemInfoPanelController.instance != null)UIItemInfoPanelController.instance.setRemoveButtonActive(true);

				SceneManager.sceneUnloaded -= OnSceneUnloaded;
			}
		}
	}
}
