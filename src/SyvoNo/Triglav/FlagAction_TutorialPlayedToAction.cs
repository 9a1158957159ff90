/*
 * Reads the saved tutorial-played flag from PlayerPrefs when triggered. It fires m_Actions only if
 * that flag equals isPlayed and isMatching is set. flagMatching and flagUnmatching toggle that
 * gate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav {
	/// <summary>
	/// Class FlagAction_TutorialPlayedToAction.
	/// </summary>
	public class FlagAction_TutorialPlayedToAction : MonoBehaviour, FlagController.IFlagAction {
		/// <summary>
		/// trueでチュートリアルがプレイされているか。
		/// </summary>
		public bool isPlayed = true;
		[SerializeField]
		protected FlagActionEvent	m_Actions = new FlagActionEvent();

		/// <summary>
		/// マッチしているか
		/// </summary>
		public bool	isMatching = true;

		public void	flagMatching()
		{
			isMatching = true;
		}

		public void	flagUnmatching()
		{
			isMatching = false;
		}
		
		/// <summary>
		/// 具体的な実行を記述
		/// </summary>
		private void	actionProc()
		{
			int	value = PlayerPrefs.GetInt("Common_TutorialPlayed", 0);

			// A missing key reads as 0, so before anything is saved the tutorial counts as not
			// played, and only components with isPlayed false fire.
			if((value > 0) == isPlayed && isMatching)
				m_Actions.Invoke(FlagControllerActionType.match);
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
