/*
 * Shows a popup for an opened treasury box. open scales the frame in, looks up the box's item and
 * shows the icon for the player's class. onTouch either pays out gold at once or hands the item to
 * the item info panel. close clears the state straight away but hides the canvas only when the
 * scale-out tween ends. The stage touch area is switched through UIFrameFitter on open and close.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    //--------------------------------------------------------------------------------------------------------------
	public class UITreasuryBoxViewController : MonoBehaviour
    {
		public bool isOpen = false;
		public GameObject frame;
		public Image icon;
		public GameObject goldPopupTemp;

		public TreasuryBoxController treasuryBox = null;

		public float inDuration = 0.3f;
		public Ease inEase = Ease.OutBack;
		public float outDuration = 0.6f;
		public Ease outEase = Ease.InExpo;

		private static UITreasuryBoxViewController _instance;
		public static UITreasuryBoxViewController instance { get{ return _instance; } }

		private string itemID = string.Empty;
		private ItemStatsDataSetClassSet itemDataSet = null;
		private ItemStatsDataSet itemData = null;

		void Awake()
		{
			_instance = this;
			inti();
		}

		private void inti()
		{
			itemID = string.Empty;
			itemDataSet = null;
			itemData = null;
			treasuryBox = null;
			
			RectTransform rt = frame.transform as RectTransform;
			// Starts at zero scale and hidden, so the first open can tween in from nothing.
			rt.localScale = Vector2.zero;

			CanvasGroup cg = GetComponent<CanvasGroup>();
			CommonHelper.setEnableCanvasGroup(cg, false);
			icon.sprite = null;
			icon.color = Color.clear;
		}

		public void open(TreasuryBoxController treasuryBox)
		{
			if(treasuryBox != null)
			{
				isOpen = true;

				this.treasuryBox = treasuryBox;

				var rt = frame.transform as RectTransform;
				// Kills any running close tween without completing it, so its OnComplete cannot
				// hide the canvas after this open.
				rt.DOKill();
				rt.localScale = Vector2.zero;

				var cg = GetComponent<CanvasGroup>();
				CommonHelper.setEnableCanvasGroup(cg, true);

				rt.DOScale(Vector2.one, inDuration).SetEase(inEase);

				itemID = treasuryBox.itemID;
				itemDataSet = ItemLiblary.instance.items[itemID];
				itemData = getItemData(itemDataSet);

				setItemIcon(itemData);

				UIFrameFitter.instance.changeStageTouchArea(true);
			}
		}

		private ItemStatsDataSet getItemData(ItemStatsDataSetClassSet itemDataSet)
		{
			ItemStatsDataSet data = null;
			// Class-neutral stats win. Otherwise the player's class picks a set, and any class
			// other than Axe or Dagger uses the sword set. A missing set leaves null, so no icon
			// is loaded.
			if(itemDataSet.common != null)
			{
				data = itemDataSet.common;
			}
			else
			{
				switch(PlayerController.instance.playerClass)
				{
				case Universe.PlayerClass.Axe:
					if(itemDataSet.axe != null)
					{
						data = itemDataSet.axe;
					}
					break;
				case Universe.PlayerClass.Dagger:
					if(itemDataSet.dagger != null)
					{
						data = itemDataSet.dagger;
					}
					break;
				default:
					if(itemDataSet.sword != null)
					{
						data = itemDataSet.sword;
					}
					break;
				}
			}

			return data;
		}

		private void setItemIcon(ItemStatsDataSet itemData)
		{
			if(itemData != null)
			{
				StartCoroutine(UIRoot.loadItemIcon(itemData.iconName, icon));
			}
		}

		public void close()
		{
			isOpen = false;

			// Clearing state now makes onTouch do nothing while the frame is still shrinking.
			itemID = string.Empty;
			itemDataSet = null;
			itemData = null;
			treasuryBox = null;
			
			var rt = frame.transform as RectTransform;
			rt.DOKill();
			rt.DOScale(Vector2.zero, outDuration).SetEase(outEase).OnComplete(() =>
			{
				CommonHelper.setEnableCanvasGroup(GetComponent<CanvasGroup>(), false);
				icon.sprite = null;
				icon.color = Color.clear;
			});
			
			UIFrameFitter.instance.changeStageTouchArea(false);
		}

		public void onTouch()
		{
			if(string.IsNullOrEmpty(itemID) == false)
			{
				if(itemID == "gold")
				{
					// Rolled once, so the popup, the record and the player's gold all get the same
					// amount.
					int gold = treasuryBox.goldRoll();
					doGoldPopup(gold);
					CharacterRecordData.doAddPlayerRecordGold(gold);
					PlayerController.instance.stats.gold.add(gold);
					// This must come before close, which clears treasuryBox.
					treasuryBox.emptyEnd();
					close();
				}
				else
				{
					bool isEmptyInventory = UIInventoryController.getEmptySlotIndex() >= 0;
					UIItemInfoPanelController.instance.open(itemID, ItemInfoRequestOwer.TreasuryBox, treasuryBox, isEmptyInventory);
				}
			}
		}

		private void doGoldPopup(int gold)
		{
			GameObject gp = Instantiate(goldPopupTemp);
			gp.transform.SetParent(transform.parent, false);
			Text t = gp.GetComponentInChildren<Text>();
			// Uses group separators and no decimals, so 12345 shows as 12,345.
			t.text = gold.ToString("#,0");
			// The text rises 60 units from its start over one second while fading over 1.6
			// seconds, and the popup is destroyed when the fade ends.
			t.transform.DOMoveY(60f, 1f).SetRelative().SetLoops(0).SetEase(DG.Tweening.Ease.OutQuad);
			t.DOFade(0f, 1.6f).SetLoops(0).SetEase(DG.Tweening.Ease.OutQuad).OnComplete(() =>
				{
					Destroy(gp);
				});
			gp.SetActive(true);
		}
    }
}
