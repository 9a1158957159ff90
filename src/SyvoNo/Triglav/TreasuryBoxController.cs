using System.Collections;
using UnityEngine;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// A treasure box on the floor, holding one item ID ("gold" for gold). A touch on it (its
	/// FloorInteractionReceiver's action, wired to doOpen) shows it in the treasure box view; once
	/// it is emptied or disposed of it stops taking touches and goes away.
	/// </summary>
	public class TreasuryBoxController : MonoBehaviour
	{
		#region variable
		private const string prefabResourcesPath = "Prefabs/TreasuryBox";

		public string itemID = string.Empty;

		/// <summary>
		/// The gold a "gold" box gives, max inclusive.
		/// </summary>
		public MinMaxInt goldRange = new MinMaxInt(20, 80);

		/// <summary>
		/// Set on boxes that must not be thrown away; the view then offers no dispose button.
		/// </summary>
		public bool isForceDisableDispose = false;

		/// <summary>
		/// Shown once the box is emptied, for emptyEndDelay seconds before it goes away.
		/// </summary>
		public Sprite emptySprite;
		public float emptyEndDelay = 0.5f;
		#endregion

		#region method
		/// <summary>
		/// Drops a box holding the item where owner stands, on the current floor (the floor's
		/// StageRoot, or owner's parent without one), so it stays when owner goes.
		/// </summary>
		public static void doInstantiate(string itemID, Transform owner)
		{
			GameObject prefab = Resources.Load<GameObject>(prefabResourcesPath);
			if (prefab == null)
			{
				Debug.LogWarning("TreasuryBoxController : prefab not found : " + prefabResourcesPath);
				return;
			}
			Transform parent = (StageRoot.instance != null) ? StageRoot.instance.transform : owner.parent;
			GameObject box = Instantiate(prefab, owner.position, Quaternion.identity, parent);
			box.GetComponent<TreasuryBoxController>().setItemID(itemID);
		}

		/// <summary>
		/// An empty ID keeps the item already set: a box placed with an item keeps it when its own
		/// drop roll comes up empty.
		/// </summary>
		public void setItemID(string itemID)
		{
			if (!string.IsNullOrEmpty(itemID))
			{
				this.itemID = itemID;
			}
		}

		/// <summary>
		/// The touch handler: shows this box in the treasure box view.
		/// </summary>
		public void doOpen()
		{
			if (!string.IsNullOrEmpty(itemID) && UITreasuryBoxViewController.instance != null)
			{
				UITreasuryBoxViewController.instance.open(this);
			}
		}

		public int goldRoll()
		{
			return goldRange.randomValue;
		}

		/// <summary>
		/// The item or gold was taken: the box shows its empty sprite, then goes away.
		/// </summary>
		public void emptyEnd()
		{
			end();
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null && emptySprite != null)
			{
				spriteRenderer.sprite = emptySprite;
			}
			StartCoroutine(destroyLater(emptyEndDelay));
		}

		/// <summary>
		/// The box was thrown away with its item: it goes away at once.
		/// </summary>
		public void disposeEnd()
		{
			end();
			Destroy(gameObject);
		}

		private void end()
		{
			itemID = string.Empty;
			foreach (Collider2D col in GetComponents<Collider2D>())
			{
				col.enabled = false;
			}
		}

		private IEnumerator destroyLater(float delay)
		{
			yield return new WaitForSeconds(delay);
			Destroy(gameObject);
		}
		#endregion
	}
}
