/*
 * Opens the storage panel singleton and passes itself as the owner.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
	public class StorageController : MonoBehaviour
	{
		public void doOpenStorage ()
		{
			UIStoragePanelController.instance.doOpen(this);
		}
	}
}
