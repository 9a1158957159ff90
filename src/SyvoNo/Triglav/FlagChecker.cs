using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Base of the components that act when the flags match their patterns. While enabled it is
    /// registered for FlagController's change notice and checks the patterns on every notice; it
    /// calls sendFlagMatchingMessage once each time the check turns from unmatched to matched, which
    /// can happen before Start when the flags change early.
    /// </summary>
    public abstract class FlagChecker : MonoBehaviour
    {
        #region SERIALIZED VARIABLES

        /// <summary>
        /// Every AND pattern must match, and when OR patterns are given at least one of them too
        /// (FlagController.CheckFlags). The *Work* patterns read the floor's work flags.
        /// </summary>
        public FlagController_FlagDataSet[] AND_FlagsPattern;
        public FlagController_FlagDataSet[] AND_WorkFlagsPattern;
        public FlagController_FlagDataSet[] OR_FlagsPattern;
        public FlagController_FlagDataSet[] OR_WorkFlagsPattern;

        #endregion

        /// <summary>
        /// Set by Start.
        /// </summary>
        protected bool initialized;

        /// <summary>
        /// The result of the last check, so a match that holds on sends no second message.
        /// </summary>
        private bool isMatched;

        protected void OnEnable()
        {
            FlagController.flagCheckerList.addListener(this);

            // A checker enabled again after Start catches up at once.
            if (initialized && FlagController.initialized)
            {
                checkFlags();
            }
        }

        protected void OnDisable()
        {
            FlagController.flagCheckerList.removeListener(this);
        }

        /// <summary>
        /// The first check runs here, once every object of the scene is awake, if the flags are
        /// ready; otherwise the first change notice does it.
        /// </summary>
        protected void Start()
        {
            initialized = true;
            if (FlagController.initialized)
            {
                checkFlags();
            }
        }

        /// <summary>
        /// The change notice.
        /// </summary>
        public void onChangeFlags()
        {
            checkFlags();
        }

        private void checkFlags()
        {
            bool match = FlagController.CheckFlags(
                FlagController.flags,
                FlagController.flags_work,
                OR_FlagsPattern,
                OR_WorkFlagsPattern,
                AND_FlagsPattern,
                AND_WorkFlagsPattern
            );

            if (match && !isMatched)
            {
                isMatched = true;
                sendFlagMatchingMessage();
            }
            else if (!match)
            {
                isMatched = false;
            }
        }

        protected abstract void sendFlagMatchingMessage();
    }
}
