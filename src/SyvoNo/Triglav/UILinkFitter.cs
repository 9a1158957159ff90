/*
 * Every frame, in edit mode too, copies the parent's sizeDelta width, height or both onto this
 * RectTransform and leaves unchecked axes as they are.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class UILinkFitter : MonoBehaviour {
		public RectTransform parent;
		public bool isFitScaleWidth;
		public bool isFitScalHeight;

		private void LateUpdate(){
			var current = (this.transform as RectTransform);
			current.sizeDelta = new Vector2(isFitScaleWidth?parent.sizeDelta.x:current.sizeDelta.x,isFitScalHeight?parent.sizeDelta.y:current.sizeDelta.y);
		}
	}
}
