using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Class FlagAction_SaveTutorialPlayed.
    /// </summary>
    public class FlagAction_SaveTutorialPlayed : MonoBehaviour, FlagController.IFlagAction
    {
		/// <summary>
		/// データを更新
		/// </summary>
		private void	actionProc()
		{
			// The key and value 1 must match what FlagAction_TutorialPlayedToAction reads. Save
			// writes the value to disk at once, so it is kept if the game quits.
			PlayerPrefs.SetInt("Common_TutorialPlayed", 1);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// FlagController経由で呼び出す
		/// </summary>
		/// <param name="actionsType"></param>
		public void     doAction(FlagControllerActionType actionsType)
        {
            actionProc();
        }
    }
}
