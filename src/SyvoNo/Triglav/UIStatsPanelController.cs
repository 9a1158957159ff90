/*
 * Drives a slide-out stats panel. Each FixedUpdate copies the static CommonStats into the Text
 * fields, but only while the panel is open, opening, or being dragged, or while running in the
 * Editor. A side tab drags the panel: the offset is kept in reference-resolution pixels and
 * converted to an anchor fraction. On release the panel snaps open or closed with DOTween anchor
 * tweens. The floor caption fades in only after the open tween finishes and is hidden on every
 * close. Nothing is shown until stats is assigned through the static setter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace SyvoNo.Triglav
{
	public class UIStatsPanelController : MonoBehaviour
	{
		public bool isOpen;

		public Sprite SwordMasterIcon;
		public Sprite AxeMasterIcon;
		public Sprite daggerMasterIcon;
		public Text floorNumberBaseText;
		public CanvasGroup floorSet;
		public Text floorNumberText;
		public Text floorNameText;

		public Image classIcon;
		public Text characterName;

		public Text damageLowValue;
		public Text damageHighValue;
	
		public Text attackSpeed;
		public Text attackRange;

		public Text strengthValue;
		public Text defenceValue;
		public Text dexterityValue;
		public Text vitalityNowValue;
		public Text vitalityValue;
		public Text speedValue;
		public Text specialValue;
		public Text specialUnitText;
		public Text vitalityOnHitValue;
		public Text reflectionValue;
		public Text experienceValue;
		public Text goldValue;
		public Text killValue;

		public int tabWidth = 90;	// px

		/// <summary>
		/// closedAnchorMin has no initializer, so it is 0. Closed spans anchors 0 to 1 and open
		/// spans 1 to 2, a shift of one full reference width.
		/// </summary>
		float closedAnchorMin, closedAnchorMax = 1.0f;
		float closeDuration = 0.2f;
		Ease closeEase = Ease.OutQuad;
		float openedAnchorMin = 1.0f, openedAnchorMax = 2.0f;
		float openDuration = 0.4f;
		Ease openEase = Ease.OutExpo;

		bool isOpening;
		bool isSlideing;
		/// <summary>
		/// This default is replaced in Start by the CanvasScaler's reference width.
		/// </summary>
		float referenceResolutionX = 1080;

		/// <summary>
		/// Static and write-only, so stats can be assigned through the class; it is read in
		/// FixedUpdate.
		/// </summary>
		static CommonStats _stats;
		public static CommonStats stats {
			set { _stats = value; } 
		}
		static UIStatsPanelController _instance;
		public static UIStatsPanelController instance {
			get { return _instance; } 
		}

		/// <summary>
		/// Shown when the special total is zero or less; the unit text is then hidden.
		/// </summary>
		const string specialZeroText = "No Delay";

		void Awake ()
		{
			_instance = this;
		}
	
		void Start ()
		{	
			// Stops any fade and hides the floor caption until the panel finishes opening.
			floorSet.DOKill();
			CommonHelper.setEnableCanvasGroup(floorSet, false);

			// Expects a CanvasScaler on a parent, because drag and slide maths divide by its
			// reference width.
			CanvasScaler cs = GetComponentInParent<CanvasScaler>();
			referenceResolutionX = cs.referenceResolution.x;
		}

		void FixedUpdate ()
		{
			doUpdateStatsValues(_stats);
		}
	
		void updateClassIcon ()
		{
			// Each case compares before assigning, so the sprite is written only when the class
			// changes, not every FixedUpdate.
			switch (PlayerController.instance.playerClass) {
			case Universe.PlayerClass.Sword:
				if (classIcon.sprite != SwordMasterIcon)
					classIcon.sprite = SwordMasterIcon;
				break;
			case Universe.PlayerClass.Axe:
				if (classIcon.sprite != AxeMasterIcon)
					classIcon.sprite = AxeMasterIcon;
				break;
			case Universe.PlayerClass.Dagger:
				if (classIcon.sprite != daggerMasterIcon)
					classIcon.sprite = daggerMasterIcon;
				break;
			}
		}

		public void updateFloor (string sceneName)
		{
			// An unknown scene name clears all three floor texts.
			if (FloorNameDefine.names.ContainsKey(sceneName)) {
				var nameSet = FloorNameDefine.names[sceneName];
				string floorNumber = nameSet.getFloorNumberString();
				floorNumberText.text = floorNumber;
				floorNumberBaseText.text = floorNumber;
				setFloorName(floorNameText, nameSet);
			} else {
				floorNumberText.text = string.Empty;
				floorNumberBaseText.text = string.Empty;
				floorNameText.text = string.Empty;
			}
		}

		static void setFloorName (Text nameText, FloorNameDataSet nameSet)
		{
			// Japanese gets the jp name; every other language falls back to en.
			switch (Universe.Language) {
			case SystemLanguage.Japanese:
				nameText.text = nameSet.jp;
				break;
			default:
				nameText.text = nameSet.en;
				break;
			}
		}

		void doUpdateStatsValues (CommonStats stats)
		{
			// Skips the text updates while the panel is fully closed and idle, except in the
			// Editor.
			if (isSlideing || isOpening || isOpen || Application.isEditor) {
				if (stats != null) {
					updateClassIcon();
		
					characterName.text = stats.dispName;
					attackSpeed.text = Mathf.RoundToInt(stats.attackTime.mathTotal()).ToString();
					attackRange.text = Mathf.RoundToInt(stats.attackDistance.mathTotal()).ToString();
			
					float strc = stats.strength.mathTotal();
					strengthValue.text = Mathf.RoundToInt(strc).ToString();
					defenceValue.text = Mathf.RoundToInt(stats.defense.mathTotal()).ToString();
					dexterityValue.text = Mathf.RoundToInt(stats.dexterity.mathTotal()).ToString();
					vitalityNowValue.text = Mathf.RoundToInt(stats.vitality.getCharged()).ToString();
					vitalityValue.text = Mathf.RoundToInt(stats.vitality.mathTotal()).ToString();
					// Low damage adds half of strength and high damage adds all of it. Example:
					// strength 20 with a base of 5 to 10 shows 15 to 30.
					damageLowValue.text = Mathf.RoundToInt(stats.damage.mathTotalLow() + strc / 2f).ToString();
					damageHighValue.text = Mathf.RoundToInt(stats.damage.mathTotalHigh() + strc).ToString();
					// Shows speed in tenths of dTriglavSpeed, rounded down: exactly dTriglavSpeed
					// shows 10, and 1.25 times it shows 12.
					speedValue.text = string.Format("{0:0}", Mathf.FloorToInt(stats.speed.mathTotal() / CommonStats.dTriglavSpeed * 10f));
					updateSpecialParam(stats);
					// Fractions are shown as percentages, so 0.05 displays as 5.
					vitalityOnHitValue.text = Mathf.RoundToInt(stats.leech.getCharged() * 100f).ToString();
					reflectionValue.text = Mathf.RoundToInt(stats.reflect.mathTotal() * 100f).ToString();
					experienceValue.text = stats.experience.read().ToString();
					goldValue.text = stats.gold.read().ToString();
					killValue.text = stats.kill.read().ToString();
				}
			}
		}

		void updateSpecialParam(CommonStats stats) {
			if (stats.special.mathTotal() <= 0) {
				specialValue.text = specialZeroText;
				specialUnitText.gameObject.SetActive(false);
			} else {
				float st = PlayerController.mathSpecialTime(stats);
				specialValue.text = string.Format("{0:0}", st);
				specialUnitText.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Pressing the tab jumps the slide to tabWidth; for example, 90 out of 1080 shifts the
		/// anchors by about 0.083.
		/// </summary>
		public void onDownSideButtton (BaseEventData data)
		{
            RectTransform rt = transform as RectTransform;
            panelSlide = tabWidth;
			setSidePanelSlide(rt, panelSlide);
		}

		public void onUpSideButtton (BaseEventData data)
		{
            RectTransform rt = transform as RectTransform;
			// Snaps open when the panel has moved past 30% of the reference width (324 px at
			// 1080); otherwise it snaps closed.
			if (rt.anchorMin.x > 0.3) {
				doOpenTween();
			} else {
				doCloseTween();
			}
			isSlideing = false;
		}

		/// <summary>
		/// Slide offset in reference pixels. Open, close and forceClose keep it in sync so the next
		/// drag starts from the right place.
		/// </summary>
		float panelSlide = 0;
		public void onDragSideButtton (BaseEventData data)
		{
			isSlideing = true;
            PointerEventData ped = data as PointerEventData;
            RectTransform rt = transform as RectTransform;
			
			panelSlide += ped.delta.x;
			// Clamping keeps the anchors between the closed position (0) and the open position
			// (1).
			panelSlide = Mathf.Clamp(panelSlide, 0, referenceResolutionX);
			setSidePanelSlide(rt, panelSlide);
		}

		void setSidePanelSlide (RectTransform rt, float pSlide)
		{
			// Example: a slide of 540 with a reference width of 1080 gives anchorMin 0.5 and
			// anchorMax 1.5.
			float dSlide = (pSlide / referenceResolutionX);
			rt.anchorMin = new Vector2(dSlide, rt.anchorMin.y);
			rt.anchorMax = new Vector2(1 + dSlide, rt.anchorMax.y);
		}

		public void doOpenTween ()
		{
			// isOpening keeps the stats updating during the tween. Only the anchorMax tween's
			// completion clears it and starts the one-second-class 0.6 s caption fade.
			isOpening = true;
			floorSet.DOKill();
			CommonHelper.setEnableCanvasGroup(floorSet, false);
            RectTransform rt = transform as RectTransform;
			rt.DOAnchorMin(new Vector2(openedAnchorMin, rt.anchorMin.y), openDuration).SetEase(openEase);
            rt.DOAnchorMax(new Vector2(openedAnchorMax, rt.anchorMax.y), openDuration).SetEase(openEase).OnComplete(() => {
                floorSet.DOKill();
				floorSet.DOFade(1f, 0.6f);
				isOpening = false;
			});
			// isOpen and panelSlide are set immediately, before the tween ends, so a drag during
			// the animation starts from the open offset.
			panelSlide = referenceResolutionX;
			isOpen = true;
		}

		public void doCloseTween ()
		{
			// Clearing isOpening here and killing the caption fade stops a half-finished open from
			// keeping the caption visible.
			isOpening = false;
			floorSet.DOKill();
			CommonHelper.setEnableCanvasGroup(floorSet, false);
            RectTransform rt = transform as RectTransform;
			rt.DOAnchorMin(new Vector2(closedAnchorMin, rt.anchorMin.y), closeDuration).SetEase(closeEase);
			rt.DOAnchorMax(new Vector2(closedAnchorMax, rt.anchorMax.y), closeDuration).SetEase(closeEase);
			panelSlide = 0;
			isOpen = false;
		}

		public void forceClose ()
		{
			// Same end state as doCloseTween, but the anchors are set immediately with no
			// animation.
			isOpening = false;
			floorSet.DOKill();
			CommonHelper.setEnableCanvasGroup(floorSet, false);
            RectTransform rt = transform as RectTransform;
			rt.anchorMin = new Vector2(closedAnchorMin, rt.anchorMin.y);
            rt.anchorMax = new Vector2(closedAnchorMax, rt.anchorMax.y);
			panelSlide = 0;
			isOpen = false;
		}

		public void doOpenRecordPanel ()
		{
			// Does nothing when no record panel instance has been registered.
			if (UIRecordPanelController.instance != null)
				UIRecordPanelController.instance.doOpen();
		}
	}
}
