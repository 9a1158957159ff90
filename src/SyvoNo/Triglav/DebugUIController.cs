/*
 * Handles a code-entry panel: a submitted code that matches one of two constants calls the
 * matching Gatekeeper routine, and any code, matched or not, then closes the panel and clears the
 * input.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav {
    public class DebugUIController : MonoBehaviour {
        private const string code_UploadUnblock = "uploadunblock";
        private const string code_UploadFailer = "uploadrestore";

        public InputField codeInput;

        public void doClose() {
            CanvasGroup cg = this.GetComponent<CanvasGroup>();
            CommonHelper.setEnableCanvasGroup(cg, false);
            codeInput.text = string.Empty;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, since a switch on a string compares it ordinally.
        /// </summary>
        public void onEndEnterCode(string code) {
            switch(code) {
                case code_UploadUnblock:
                    Gatekeeper.deleteBackupNextEnableUploadDateTime();
                    break;

                case code_UploadFailer:
                    Gatekeeper.uploadFaildRestoreFromBackup();
                    break;
            }

            doClose();
        }
    }
}
