using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace SyvoNo.Triglav {
    [DisallowMultipleComponent]
    public class InputController:MonoBehaviour {
        /// <summary>
        /// Static and shared by every reader; refreshed once per frame from Update.
        /// </summary>
        public static Touch[] touches;
        /** instance Universeオブジェクトへの参照 */
        private static InputController _instance;
        public static InputController instance {
            get {
                // On first read before Awake has run, the component is looked up on the object of
                // Universe.instance; the result is cached and stays null if that object lacks the
                // component.
                if (_instance == null) {
                    Universe universe = Universe.instance;
                    _instance = universe.GetComponent<InputController>();
                }
                return _instance;
            }
            set {
                _instance = value;
            }
        }
        /// <summary>
        /// <para>初期化前処理専用Start関数</para>
        /// <para>MethodFlow(Awake→Start→Update)の1:Awake部分</para>
        /// </summary>
        void Awake() {
            // Registering here lets later reads of instance skip the lookup.
            instance = this;
        }
        void Start() {

        }
        /// <summary>
        /// <ul>毎フレーム呼び出されます。(Awake→Start→Update)の3:Update部分</ul>
        /// </summary>
        void Update() {
            touchProc();
        }
        void touchProc() {
            // When user control is off, an empty array replaces the touches, so readers never see
            // the previous frame's touches.
            if (Universe.isUserControllEnabled) {
                touches = InputHelper.GetTouches();
            } else {
                touches = new Touch[0];
            }
        }
    }
}
