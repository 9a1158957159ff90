/*
 * Keeps a Text in the current language and dims it with a parent Button. Start waits for
 * Universe.initialized and forces one update; after that each physics step rewrites the text only
 * when Universe.instance.language changes and resets the color only when the button's interactable
 * state changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SyvoNo.Triglav {
    public class UITextChangeByLanguage : TextChangeByLanguageBase {
		private Button _button;
		private bool _isButtonInteractable = true;
		private Color defaultTextColor;
        private Text text;

        private void Awake() {
			_button = getParentButton();
			text = GetComponent<Text>();
			defaultTextColor = text.color;
        }

        private System.Collections.IEnumerator Start() {
            while(!Universe.initialized) {
                yield return null;
            }

			doUpdate(true);
        }

        private void FixedUpdate() {
			doUpdate(false);
		}
		
		private void doUpdate(bool isForceUpdate) {
            SystemLanguage termSys = Universe.instance.language;
            if (isForceUpdate || oldLang != termSys) {
                text.text = textSelect(termSys);
                oldLang = termSys;
            }
			
			if(_button != null) {
				if(_button.interactable != _isButtonInteractable || isForceUpdate) {
					_isButtonInteractable = _button.interactable;
					if(_isButtonInteractable) {
						text.color = defaultTextColor;
					}else {
						// A disabled button shows the text at half its original alpha, so 1.0
						// becomes 0.5.
						text.color = new Color(defaultTextColor.r, defaultTextColor.g, defaultTextColor.b, defaultTextColor.a / 2);
					}
				}
				
			}
		}
		
		/// <summary>
		/// Only the direct parent is checked; without a Button there, no dimming happens.
		/// </summary>
		private Button getParentButton() {
			Button btn = null;
			if(transform.parent != null) {
				btn = transform.parent.GetComponent<Button>();
			} 
			return btn;
		}
    }
}
