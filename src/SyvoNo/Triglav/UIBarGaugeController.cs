using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// A horizontal gauge: quantity 0..1 is the fill of the bar image.
    /// </summary>
    public class UIBarGaugeController : MonoBehaviour
    {
        #region variable

        public Image bar;

        #endregion

        #region method

        /// <summary>
        /// Clamped to 0..1.
        /// </summary>
        public float quantity
        {
            set
            {
                if (bar != null)
                {
                    bar.fillAmount = Mathf.Clamp01(value);
                }
            }
        }

        #endregion
    }
}
