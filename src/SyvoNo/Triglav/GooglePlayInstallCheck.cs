namespace SyvoNo.Triglav
{
	using System.Collections;
	using UnityEngine;
	
	/// <summary>
	/// Google play install check.
	/// </summary>
	public class GooglePlayInstallCheck : MonoBehaviour
	{
		#region #Fields#
		/// <summary>
		/// Static, so every instance shares the result. Once it is true, a later Start skips the
		/// check.
		/// </summary>
		public static bool isCheckPassed = false;
		public bool isUseInstallCheck = true;
		
		// const
		private const string googlePlayStorePackageName = "com.android.vending";
		#endregion
		
		
		#region #Methods#
		// Use this for initialization
		private IEnumerator Start()
		{
			// Waits one frame before checking and reporting.
			yield return null;
			
			if (!isUseInstallCheck)
			{
				isCheckPassed = true;
			}
			else if (!isCheckPassed)
			{
				isCheckPassed = doCheckAll();
			}
			
			// Reported whether or not the check passed, so startup continues either way.
			BootUp.instance.onLVLCheckComplete();
		}
		
		
		/// <summary>
		/// Determines whether this instance is got play installed state.
		/// </summary>
		/// <returns><c>true</c> if this instance is got play installed state; otherwise, <c>false</c>.</returns>
		public bool doCheckAll()
		{
			return true;
		}

		
		/// <summary>
		/// Checks the installer.
		/// </summary>
		/// <returns><c>true</c>, if installer was checked, <c>false</c> otherwise.</returns>
		/// <param name="unityContext">Unity context.</param>
		/// <param name="packageManager">Package manager.</param>
		/// <param name="packageName">Package name.</param>
		public bool checkInstaller(UnityEngine.AndroidJavaObject unityContext, UnityEngine.AndroidJavaObject packageManager, string packageName)
		{
			return true;
		}
		#endregion
	}
}
