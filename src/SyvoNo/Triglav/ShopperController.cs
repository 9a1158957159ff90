/*
 * Opens the shop panel with this object's shop parameters and fires the will-open actions first.
 * When the panel closes, it fires the close actions only if at least one item was bought during
 * that visit.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SyvoNo.Triglav
{
	public class ShopperController : MonoBehaviour
	{
		public bool isInfinitySupply;
        public ShopRequestDataSet shopParams;

        [SerializeField]
        private FlagActionEvent m_onWillOpenActions = new FlagActionEvent();
        [SerializeField]
        private FlagActionEvent m_onCloseActions = new FlagActionEvent();

		public void doOpenShop ()
		{
            if (m_onWillOpenActions != null)
                m_onWillOpenActions.Invoke(FlagControllerActionType.exit);

			UIShopPanelController.instance.doOpen(shopParams, this);
		}

		public void onClose (int playerBuyCount)
		{
			// A visit with no purchases fires nothing. The panel zeroes its count right after this
			// call, so each visit is judged on its own.
			if (playerBuyCount > 0) {
                if (m_onCloseActions != null)
                    m_onCloseActions.Invoke(FlagControllerActionType.exit);
			}
		}
	}
}
