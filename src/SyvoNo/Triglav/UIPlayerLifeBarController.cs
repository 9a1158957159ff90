using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// The player's life bar. It follows the player's vitality charge: a loss shows at once, a
    /// gain fills in at recoverPerSecond. Setting quantity puts the bar there immediately (a
    /// revive uses it so the bar does not creep up from empty).
    /// </summary>
    public class UIPlayerLifeBarController : MonoBehaviour
    {
        #region variable

        public UIBarGaugeController gauge;
        /// <summary>
        /// How much of the bar (0..1) refills per second while it is below the real charge.
        /// </summary>
        public float recoverPerSecond = 0.5f;

        private static float _quantity = 1f;
        private static UIPlayerLifeBarController _instance;

        #endregion

        #region method

        public static float quantity
        {
            set
            {
                _quantity = Mathf.Clamp01(value);
                if (_instance != null)
                {
                    _instance.updateGauge();
                }
            }
        }

        private void Awake()
        {
            _instance = this;
            updateGauge();
        }

        private void FixedUpdate()
        {
            PlayerController pc = PlayerController.instance;
            if (pc == null || pc.stats == null || pc.stats.vitality == null)
            {
                return;
            }

            float charge = Mathf.Clamp01(pc.stats.vitality.getCharge());
            if (charge < _quantity)
            {
                _quantity = charge;
            }
            else if (charge > _quantity)
            {
                _quantity = Mathf.Min(charge, _quantity + recoverPerSecond * Time.deltaTime);
            }
            updateGauge();
        }

        private void updateGauge()
        {
            if (gauge != null)
            {
                gauge.quantity = _quantity;
            }
        }

        #endregion
    }
}
