/*
 * A placement puzzle. Each call to onEnter takes one "Disk" item from the inventory and puts its
 * disk prefab into the chosen space, and each space holds one disk. After each placement, the
 * names in the spaces are compared in order with _answer. On a full match, all spaces are cleared
 * and onClear is invoked with match.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    public class MagicSquareController : MonoBehaviour
    {
        public GameObject[] attachedDiskPrefabs;    // "Disk1", "Disk2", "Disk3"... インベントリ参照する「Disk0」は取り除いて。
        public Transform[] numberSpaces;
        public String[] _answer = new string[] { "Disk9", "Disk7", "Disk1", "Disk3" };   //置く場所の配列（外から指定する）
        public AudioClip diskSE;
        [SerializeField]
        private FlagActionEvent onClear;

        /// <summary>
        /// Parallel to numberSpaces. Each entry holds the placed item's name, such as "Disk7", and
        /// an empty string marks a free space.
        /// </summary>
        private string[] attachedDisks;
        private const string diskItemNameStart = "Disk";


        #region unity and events

        private void Awake()
        {
            // Sized from numberSpaces, which must be assigned before Awake runs.
            attachedDisks = new string[numberSpaces.Length];

            doReset(FlagControllerActionType.enter);
        }

        #endregion
        #region public method

        public void onEnter(int spaceNumber)
        {
            doNumberEnter(spaceNumber);
        }
        #endregion
        #region private method


        /// <summary>
        /// Destroys every placed disk object and empties every record; the actionsType argument is
        /// not used.
        /// </summary>
        public void doReset(FlagControllerActionType actionsType)
        {
            // 必要であれば消す
            for (int i = 0; i < numberSpaces.Length; i++)
            {
                CommonHelper.AllDestroyChilds(numberSpaces[i]);
                attachedDisks[i] = string.Empty;
            }
        }

        private void doNumberEnter(int spaceNumber)
        {
            // Takes whichever item name the inventory helper returns for the "Disk" prefix;
            // nothing happens if the inventory has none.
            string itemName = UIInventoryController.checkItemByNameStartsWith(diskItemNameStart);
            if (!string.IsNullOrEmpty(itemName)
                && spaceNumber >= 0
                && spaceNumber < attachedDisks.Length
                && string.IsNullOrEmpty(attachedDisks[spaceNumber]))  // 空の処理もあるので、nullチェック後に。
            {
                int diskNumber;
                // The number is the text after the prefix, so "Disk7" parses to 7; names that do
                // not parse, or give 0 or less, place nothing.
                if (int.TryParse(itemName.Substring(diskItemNameStart.Length), out diskNumber)
                    && diskNumber > 0 // ありえないはずだけど念のため
                    && doPutDisk(spaceNumber, diskNumber))
                {
                    // The item leaves the inventory only after a matching prefab was actually
                    // placed.
                    UIInventoryController.removeItem(itemName, true);

                    attachedDisks[spaceNumber] = itemName;

                    //クリア判定
                    if (checkClear())
                    {
                        // The spaces are cleared before onClear runs, so listeners see an empty
                        // board.
                        doReset(FlagControllerActionType.exit);

                        onClear.Invoke(FlagControllerActionType.match);
                    }
                }
            }
        }

        /// <summary>
        /// Compares space by space, so _answer needs an entry for each space. With the default
        /// answer and four spaces, the puzzle clears only for Disk9, Disk7, Disk1 and Disk3 in
        /// spaces 0 to 3.
        /// </summary>
        private bool checkClear()
        {
            bool ret = true;
            for (int i = 0; i < attachedDisks.Length; i++)
            {
                if (attachedDisks[i] != _answer[i])
                {
                    ret = false;
                    break;
                }
            }

            return ret;
        }

        private bool doPutDisk(int spaceNum, int diskNumber)
        {
            bool ret = false;

            GameObject prefab = getDiskPrefab(diskNumber);
            if (prefab != null)
            {
                var instance = Instantiate(prefab, numberSpaces[spaceNum]);
                if (diskSE != null)
                {
                    StartCoroutine(CommonHelper.audioSEPlayOneShot(diskSE, instance.transform));
                }

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Returns the first prefab whose name after "Disk" parses to diskNumber, or null if there
        /// is none.
        /// </summary>
        private GameObject getDiskPrefab(int diskNumber)
        {
            GameObject ret = null;

            foreach (GameObject prefab in attachedDiskPrefabs)
            {
                string num = prefab.name.Substring(diskItemNameStart.Length);
                int intNum = 0;
                if (int.TryParse(num, out intNum) && intNum == diskNumber)
                {
                    ret = prefab;
                    break;
                }
            }

            return ret;
        }

        #endregion
    }
}
