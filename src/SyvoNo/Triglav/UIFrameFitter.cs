/*
 * Fits the main camera and a framed UI area to the current screen, refitting only when the
 * resolution changes. Awake stores the active scene name and publishes the component through a
 * static instance. Start waits before the first fit, and LateUpdate then calls doFit every frame.
 * Each call returns at once while there is no main camera or the size matches the last fit. In
 * ordinary scenes the bottom bar takes its height from Universe and the frame fills the space
 * above it, while the two named system scenes stretch the frame and set fixed camera sizes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SyvoNo.Triglav;

namespace SyvoNo.Triglav
{
	[DisallowMultipleComponent]
	public class UIFrameFitter : MonoBehaviour 
	{
		public RectTransform bottom;
		public RectTransform frame;
		public RectTransform stageTouchArea;

		/// <summary>
		/// Bottom values applied to the stage touch area by changeStageTouchArea: the first when not
		/// raised, the second when raised.
		/// </summary>
		private static float defaultStageTouchAreaBottom = 170f;
		private static float upStageTouchAreaBottom = 206f+50;

		[HideInInspector]
		public Rect windowRect = new Rect();
		private float baseHoleSize = 0;
		private Universe universe;

		private Vector2 		currentScreenSize = new Vector2();
		/// <summary>
		/// Static, so it holds the scene name from the latest Awake of any instance and decides
		/// which branch doFit takes.
		/// </summary>
		private static string	currentSceneName = null;

		private static UIFrameFitter _instance;
		public static UIFrameFitter instance{
			get{
				return _instance;
			}
		}

		private CanvasScaler canvasScaler;

		private void Awake(){
			_instance = this;
			init ();
		}

		/// <summary>
		/// Fitting waits until SystemRoot reports state 0 (Init), so Universe values are read only
		/// after that.
		/// </summary>
		IEnumerator Start(){
			while (SystemRoot.state != 0) yield return null;
			doFit ();
		}

		private void init (){
			currentSceneName = SceneManager.GetActiveScene().name;
		}

		private void LateUpdate(){
			doFit ();
		}

		private void doFit(){
			if (Camera.main == null) return;

			var currentSize = new Vector2(Screen.width,Screen.height);
			// currentScreenSize starts at zero, so the first call that has a camera always fits.
			// The early return on a missing camera skips the update at the end, so that fit is
			// retried on the next frame.
			if (currentScreenSize == currentSize) return;

			if (currentSceneName != "_System_googleplay" && currentSceneName != "_System_appstore") {
				if (universe == null) {
					universe = Universe.instance;
				}

				// Ratio of a 9:16 width to this screen's width at its own height. Example:
				// 1080x1920 gives 1920/16 = 120, 1080/120 = 9, rate 1; 1080x2160 gives 135, then
				// 8, rate 1.125, so taller screens get a larger orthographic size and frame
				// height.
				float fitRate = 9f / (Screen.width / (Screen.height / (16f)));

				var dpScale = ScreenScale;

				bottom.sizeDelta = new Vector2( bottom.sizeDelta.x, universe.inventryHeight);
				Camera.main.orthographicSize = universe.cameraDefaultSize * fitRate;

				// Raises the frame by half the bottom bar's height and shrinks it by the full bar
				// height, so it sits just above the bar.
				frame.anchoredPosition = new Vector2 (0, bottom.sizeDelta.y / 2);
				frame.sizeDelta = new Vector2(Screen.width*dpScale.x,Screen.height*dpScale.y*fitRate-bottom.sizeDelta.y);
				windowRect = frame.rect;
			} else if (currentSceneName == "_System_googleplay") {
				frame.anchoredPosition = new Vector2 ();
				frame.anchorMin = new Vector2 (0, 0);
				frame.anchorMax = new Vector2 (1, 1);
				frame.sizeDelta = new Vector2 (0, 0);

				bottom.pivot = new Vector2 (0.5f, 1f);
				bottom.anchoredPosition = new Vector3 ();
				Camera.main.orthographicSize = 240f;
				CameraVibrationController cameraVibrationController = Camera.main.GetComponent<CameraVibrationController> ();
				// Only the y of the vibration controller's resting position is zeroed; x and z are
				// kept.
				cameraVibrationController.defaultLocalPosition = new Vector3 (cameraVibrationController.defaultLocalPosition.x, 0f, cameraVibrationController.defaultLocalPosition.z);

			} else if (currentSceneName == "_System_appstore") {
				frame.anchoredPosition = new Vector2 ();
				frame.anchorMin = new Vector2 (0, 0);
				frame.anchorMax = new Vector2 (1, 1);
				frame.sizeDelta = new Vector2 (0, 0);

				bottom.pivot = new Vector2 (0.5f, 1f);
				bottom.anchoredPosition = new Vector3 ();
				Camera.main.orthographicSize = 400f;
				CameraVibrationController cameraVibrationController = Camera.main.GetComponent<CameraVibrationController> ();
				cameraVibrationController.defaultLocalPosition = new Vector3 (cameraVibrationController.defaultLocalPosition.x, 0f, cameraVibrationController.defaultLocalPosition.z);
			}

			currentScreenSize = currentSize;
		}


		private static RectTransform[] getChildRectTransforms(RectTransform current){
			return current.GetComponentsInChildren<RectTransform>();
		}

		/// <summary>
		/// Looks up the CanvasScaler on this object or a parent once and caches it;
		/// Universe.UIScreenScale turns it into the per-axis factors that doFit multiplies the
		/// pixel screen size by.
		/// </summary>
		private Vector2 ScreenScale{
			get{
				if(canvasScaler == null){
					canvasScaler = GetComponentInParent<CanvasScaler >();
				}
				return Universe.UIScreenScale(canvasScaler);
			}
		}

		public void changeStageTouchArea(bool isUp){
			float l,t,r,b;
			// Keeps left, top and right of the touch area and replaces only the bottom value.
			CommonHelper.getRectTransformRect (stageTouchArea, out l, out t, out r, out b);
			b = !isUp? defaultStageTouchAreaBottom: upStageTouchAreaBottom;
			CommonHelper.setRectTransformRect (stageTouchArea, l,t,r,b);
		}
	}
}
