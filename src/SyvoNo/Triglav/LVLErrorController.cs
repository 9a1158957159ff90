/*
 * Loads the saved language into Universe on wake and shows the notGooglePlayInstall panel, leaving
 * the other three panels untouched; doQuit exits the application.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav {
    public class LVLErrorController : MonoBehaviour {
        public GameObject notGooglePlayInstall;
        public GameObject notLicensed;
        public GameObject connectionError;
        public GameObject serverError;

        private void Awake() {
            Universe.Language = Gatekeeper.loadLanguage();
            notGooglePlayInstall.SetActive(true);
        }

        public void doQuit() {
            Application.Quit();
        }
    }
}
