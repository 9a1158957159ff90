using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoNo.Triglav
{
	/// <summary>
	/// Data transfer panel of the character select: all save data goes up to the game's server
	/// under an e-mail and a password (the device's save is wiped), and comes back down onto a
	/// device. After an upload the next one waits seven days.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class UIDataTransferPanelController : MonoBehaviour
	{
		#region variable

		public InputField emailInput = null;				//メールアドレス入力
		public InputField passInput = null;				//パスワード入力
		public GameObject messageInvalidEmail = null;		//メールアドレス不正
		public GameObject messageUploadNotYet = null;		//アップロード待機中
		public GameObject messageComplete = null;			//転送完了
		public GameObject messageFailed = null;			//転送失敗
		public Text resultCodeText = null;					//失敗コード

		#endregion

		#region public method

		public bool isOpen
		{
			get
			{
				CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
				return myCanvas.interactable;
			}
			set
			{
				CanvasGroup myCanvas = this.GetComponent<CanvasGroup>();
				CommonHelper.setEnableCanvasGroup(myCanvas, value);
			}
		}

		public void doOpen()
		{
			showMessage(null);
			this.isOpen = true;
		}

		public void doClose()
		{
			this.isOpen = false;
		}

		public void onUploadButton()
		{
			if (!checkEmail())
			{
				return ;
			}
			if (!Gatekeeper.checkEnableBackupNextUpload())
			{
				showMessage(messageUploadNotYet);
				return ;
			}
			StartCoroutine(doTransfer(true));
		}

		public void onDownloadButton()
		{
			if (checkEmail())
			{
				StartCoroutine(doTransfer(false));
			}
		}

		#endregion

		#region private method

		private bool checkEmail()
		{
			bool ret = CommonHelper.isValidEmail(emailInput.text);
			showMessage(ret ? null : messageInvalidEmail);
			return ret;
		}

		private IEnumerator doTransfer(bool isUpload)
		{
			UIWaitCoverController.instance.isOpen = true;
			BackupResultData result = new BackupResultData();
			if (isUpload)
			{
				yield return Gatekeeper.uploadSavedDatas(emailInput.text, passInput.text, result);
				if (result.resultCode == 0)
				{
					Gatekeeper.saveBackupNextEnableUploadDateTime();
				}
			}
			else
			{
				yield return Gatekeeper.downloadSavedDatas(emailInput.text, passInput.text, result);
			}
			UIWaitCoverController.instance.isOpen = false;

			resultCodeText.text = result.resultCode.ToString();
			showMessage((result.resultCode == 0) ? messageComplete : messageFailed);
			LoadSceneController.instance.updateButtons();
		}

		/// <summary>
		/// Shows the one message (none for null).
		/// </summary>
		private void showMessage(GameObject message)
		{
			messageInvalidEmail.SetActive(message == messageInvalidEmail);
			messageUploadNotYet.SetActive(message == messageUploadNotYet);
			messageComplete.SetActive(message == messageComplete);
			messageFailed.SetActive(message == messageFailed);
		}

		#endregion
	}
}
