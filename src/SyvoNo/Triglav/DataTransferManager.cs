/*
 * Defines the serializable records used for player status, transfer packets, backups and storage,
 * plus the helpers around them. RijndaelDataConverter encrypts and decrypts strings as Base64, and
 * each decrypt method only undoes its own paired encrypt method when given the same key and IV
 * strings. StorageDataSet items sort by type priority and then by ID, and a list of them is saved
 * as a JSON array of IDs; on load, each item's type is looked up again through
 * ItemStatsDataSetClassSet for a player class. Patcher keeps one instance and passes its patch
 * list to Gatekeeper, and AutoDestroyByNotPlayingAudio removes its object once its audio stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace SyvoNo.Triglav
{

    [System.Serializable]
    public class UserCommonStatus
    {
        public string version;

        /// <summary>
        /// The Init constants are what the first two constructors assign, and the Max constants
        /// exist only as documentation, since nothing in this class clamps a count; the
        /// four-argument constructor stores its counts exactly as given.
        /// </summary>
        public const int InitCharacterSlotCount = 1;
        public const int CharacterSlotMax = 6;

        public const int InitStorageSlotCount = 15;
        public const int StorageSlotMax = 200;

        /// <summary>
        /// initial value: <see cref="InitCharacterSlotCount"/><br />
        /// maximum value: <see cref="CharacterSlotMax"/>
        /// </summary>
        public int characterSlotCount = InitCharacterSlotCount;

        /// <summary>
        /// initial value: <see cref="InitStorageSlotCount"/><br />
        /// maximum value: <see cref="StorageSlotMax"/>
        /// </summary>
        public int storageSlotCount = InitStorageSlotCount;

        public int gemCount;

        public bool isReviewed;
        public float lastReviewRequestTime;

        public System.DateTime lastServerTriglavTime;

        /// <summary>
        /// Records Application.version, so a status created by this constructor carries the version
        /// of the running build.
        /// </summary>
        public UserCommonStatus()
        {
            version = Application.version;
            this.characterSlotCount = InitCharacterSlotCount;
            this.storageSlotCount = InitStorageSlotCount;
            this.gemCount = 0;
        }
        public UserCommonStatus(string version)
        {
            this.version = version;
            this.characterSlotCount = InitCharacterSlotCount;
            this.storageSlotCount = InitStorageSlotCount;
            this.gemCount = 0;
        }
        public UserCommonStatus(string version, int characterSlotCount, int storageSlotCount, int gemCount)
        {
            this.version = version;
            this.characterSlotCount = characterSlotCount;
            this.storageSlotCount = storageSlotCount;
            this.gemCount = gemCount;
        }
    }

    [System.Serializable]
    public class DataTransferPacketDataSet
    {
        public string version;
        public string[] patched;
        public UserCommonStatus status;
        public string[] storage;
        public CharacterSaveData[] characters;

        public DataTransferPacketDataSet() { }
        public DataTransferPacketDataSet(string version, string[] patched, UserCommonStatus status, string[] storage, CharacterSaveData[] characters)
        {
            this.version = version;
            this.patched = patched;
            this.status = status;
            this.storage = storage;
            this.characters = characters;
        }
    }

    [System.Serializable]
    public class DataTransferBackupDataSet
    {
        public string email;
        public string pass;
        public string deviceID;
        public string encedData;
        public DataTransferBackupDataSet() { }
        public DataTransferBackupDataSet(string email, string pass, string deviceID, string encedData) {
            this.email = email;
            this.pass = pass;
            this.deviceID = deviceID;
            this.encedData = encedData;
        }
    }

    public class BlackPurchaseResultSet
    {
        public List<string> result;
        public int statusCode;
        public BlackPurchaseResultSet() { }
    }

    [System.Serializable]
    public class GoogleLVLSaveDataSet {
        public System.DateTime timestamp;
        public System.DateTime VT;
        public System.DateTime GT;
        public int GR;
        public GoogleLVLSaveDataSet(System.DateTime timestamp, System.DateTime VT, System.DateTime GT, int GR) {
            this.timestamp = timestamp;
            this.VT = VT;
            this.GT = GT;
            this.GR = GR;
        }
    }

    public class BackupResultData
    {
        public int resultCode;
        public BackupResultData() { }
    }

    [System.Serializable]
    public class SaveDataSet
    {
        public Dictionary<string, CharacterSummary> characters = new Dictionary<string, CharacterSummary>();

        public SaveDataSet() { }
    }

    /// <summary>
    /// Every method turns its key and IV strings into UTF-8 bytes, so the byte count decides
    /// validity rather than the character count. The IV must be as many bytes as the block size: 16
    /// for the AES256 pair and 32 for the RJ256 pair. The key must come to a length that Rijndael
    /// accepts.
    /// </summary>
    public class RijndaelDataConverter {
        /// <summary>
        /// Characters stripped from the end of decrypted text. The '\0' entry removes zero padding
        /// and unused buffer bytes. Plaintext that really ends in a space, tab or newline also
        /// loses those characters on the way back.
        /// </summary>
        static char[] trimDic = new char[] { ' ', '\0', '\n', '\r', '\t' };

        /// <summary>
        /// 文字列が指定の長さより長い場合、文字列の中央から指定の長さだけ切り出します。
        /// 指定の長さ以下の場合はそのまま返します。
        /// </summary>
        public static string makeIV(string code_, int length_)
        {
            // Worked example: code length 10 and length_ 4 give pos (10-4)/2 = 3, so characters 3
            // to 6 come back. With length 9, pos is 2 because of integer division, so the odd
            // extra character is dropped on the right. Input that is not longer than length_ is
            // returned whole, so the result can be shorter than length_.
            int codeLength = code_.Length;

            if (codeLength > length_)
            {
                int pos = (codeLength - length_) / 2;
                return code_.Substring(pos, length_);
            }
            else
            {
                return code_;
            }
        }
        /// <summary>
        /// 包む
        /// </summary>
        public static string EncryptAES256(string key_, string iv_, string encText_)
        {
            // Rijndaelオブジェクトの作成
            RijndaelManaged rijndael = new RijndaelManaged();
            // PKCS7 padding in CBC mode with a 128-bit block is standard AES. Padding always adds
            // 1 to 16 bytes, so 5 plaintext bytes become one 16-byte block, which encodes to 24
            // Base64 characters.
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = 256;
            rijndael.BlockSize = 128;

            // キー、暗号化する文字列、IVをバイト配列に変換
            byte[] key = System.Text.Encoding.UTF8.GetBytes(key_);
            byte[] iv = System.Text.Encoding.UTF8.GetBytes(iv_);

            ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
            byte[] src = System.Text.Encoding.UTF8.GetBytes(encText_);
            MemoryStream ms = new MemoryStream();

            CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
            cs.Write(src, 0, src.Length);
            // Writes the padded final block into ms. Without this call, ToArray would be missing
            // the last block and the result could not be decrypted.
            cs.FlushFinalBlock();
            return System.Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 包み解く
        /// </summary>
        public static string DecryptAES256(string key_, string iv_, string decText_)
        {
            // Rijndael
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = 256;
            rijndael.BlockSize = 128;

            byte[] key = System.Text.Encoding.UTF8.GetBytes(key_);
            byte[] iv = System.Text.Encoding.UTF8.GetBytes(iv_);

            ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);
            byte[] decode = System.Convert.FromBase64String(decText_);
            // The buffer is as long as the ciphertext, which is always longer than the plaintext
            // because of the padding. Any tail the decryptor does not fill stays zero.
            byte[] decByteText = new byte[decode.Length];
            MemoryStream ms = new MemoryStream(decode);
            CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
            // Passing the full buffer length as the minimum, with throwOnEndOfStream false, makes
            // the call keep reading until the stream ends. This collects all of the plaintext even
            // when CryptoStream returns it in several pieces. For the 16-byte ciphertext of
            // "hello", 5 bytes arrive and the other 11 stay zero until TrimEnd removes them.
            cs.ReadAtLeast(decByteText, decByteText.Length, false);
            return System.Text.Encoding.UTF8.GetString(decByteText).TrimEnd(trimDic);
        }

        /// <summary>
        /// nullで埋めして（PaddingMode.Zeros）暗号化する。
        /// 復号側では終端のnullを探して消す処理が必要になる。
        /// </summary>
        public static string EncryptRJ256(string key_, string iv_, string encText_)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            // With zero padding, the last 256-bit (32-byte) block is filled with zero bytes, so 40
            // bytes of text become 64 bytes of ciphertext, and a 32-byte text gets no padding at
            // all. The decryptor cannot tell these zeros from data, which is why DecryptRJ256 ends
            // with TrimEnd.
            rijndael.Padding = PaddingMode.Zeros;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = 256;
            rijndael.BlockSize = 256;

            // キー、暗号化する文字列、IVをバイト配列に変換
            byte[] key = System.Text.Encoding.UTF8.GetBytes(key_);
            byte[] iv = System.Text.Encoding.UTF8.GetBytes(iv_);

            ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
            byte[] src = System.Text.Encoding.UTF8.GetBytes(encText_);
            MemoryStream ms = new MemoryStream();

            CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
            cs.Write(src, 0, src.Length);
            cs.FlushFinalBlock();
            return System.Convert.ToBase64String(ms.ToArray());
        }

        public static string DecryptRJ256(string key_, string iv_, string decText_)
        {
            RijndaelManaged rijndael = new RijndaelManaged();

            rijndael.Padding = PaddingMode.Zeros;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = 256;
            rijndael.BlockSize = 256;

            byte[] key = System.Text.Encoding.UTF8.GetBytes(key_);
            byte[] iv = System.Text.Encoding.UTF8.GetBytes(iv_);

            ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);
            byte[] decode = System.Convert.FromBase64String(decText_);
            byte[] decByteText = new byte[decode.Length];
            MemoryStream ms = new MemoryStream(decode);
            CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
            // A single Read into a buffer the size of the ciphertext. With PaddingMode.Zeros the
            // decryptor removes nothing, so the padding zeros stay in the buffer until the trim on
            // the next line.
            cs.Read(decByteText, 0, decByteText.Length);
            return System.Text.Encoding.UTF8.GetString(decByteText).TrimEnd(trimDic);
        }
    }

    /// <summary>
    /// <para>
    /// アイテム格納箱に格納するだけのデータは、他の部分のセーブデータでは、
    /// 扱いが難しいため、別の構造として存在させることにしましょう。
    /// </para>
    /// </summary>
    [System.Serializable]
    public class StorageDataSet: IComparable<StorageDataSet> 
    {
        /// <summary>
        /// UniqueID
        /// </summary>
        public string itemID;

        /// <summary>
        /// Decides where the item falls in CompareTo, and jsonToItemList fills it in from the item
        /// library.
        /// </summary>
        public ItemType itemType;

        public StorageDataSet() { }
        /// <summary>
        /// Resolves the type at once through autoSetItemType, so PlayerController.instance and
        /// ItemLiblary.instance must already exist when this constructor runs.
        /// </summary>
        public StorageDataSet(string itemID)
        {
            this.itemID = itemID;
            autoSetItemType();
        }
        public StorageDataSet(string itemID, ItemType itemType)
        {
            this.itemID = itemID;
            this.itemType = itemType;
        }
        /// <summary>
        /// Uses the current player's class to choose the stats. An ID that is not in the library
        /// leaves itemType unchanged, which for a new object is the enum default.
        /// </summary>
        public void autoSetItemType()
        {
            Universe.PlayerClass pcClass = PlayerController.instance.playerClass;
            Dictionary<string, ItemStatsDataSetClassSet> dic = ItemLiblary.instance.items;

            if(dic.ContainsKey(itemID))
            {
                ItemStatsDataSet stats = dic[itemID].getItemStats(pcClass);
                itemType = stats.itemType;
            }
        }

        /// <summary>
        /// A null other sorts before this item. Items of the same type order by ID string
        /// comparison. Otherwise the priority difference decides, so priorities 2 and 5 give -3 and
        /// this item sorts first.
        /// </summary>
        public int CompareTo(StorageDataSet other)
        {
            if (other == null)
            {
                return 1;
            }
            if (this.itemType == other.itemType)
            {
                return this.itemID.CompareTo(other.itemID);
            }
            else
            {
                return ItemLiblary.getItemSortPriority(this.itemType) - ItemLiblary.getItemSortPriority(other.itemType);
            }
        }

        /// <summary>
        /// Builds the array by hand and writes only IDs, so the item type is worked out again on
        /// load. Empty or null IDs are skipped, and each ID is followed by a comma: IDs a and b
        /// give ["a","b",], and an empty list gives []. IDs are written without escaping.
        /// </summary>
        public static string listConvertToJson(List<StorageDataSet> list)
        {
            StringBuilder strBld = new StringBuilder();
            strBld.Append('[');

            foreach (StorageDataSet item in list)
            {
                if (string.IsNullOrEmpty(item.itemID) == false)
                {
                    strBld.Append('"');
                    strBld.Append(item.itemID);
                    strBld.Append('"');
                    strBld.Append(',');
                }
            }

            strBld.Append(']');

            return strBld.ToString();
        }

        /// <summary>
        /// Clears the caller's list and refills it in place, so any existing reference to the list
        /// sees the result. IDs missing from items are dropped, and the type of each kept item is
        /// resolved for pcClass.
        /// </summary>
        public static void jsonToItemList(string json, Dictionary<string, ItemStatsDataSetClassSet> items, Universe.PlayerClass pcClass, List<StorageDataSet> list)
        {
            if (list.Count > 0)
            {
                list.Clear();
            }
            string[] itemIDList = JsonConvert.DeserializeObject<string[]>(json);

            foreach (string id in itemIDList)
            {
                if (items.ContainsKey(id))
                {
                    // An item with no stats for this class stays in the shared storage, as Other.
                    ItemStatsDataSet stats = items[id].getItemStats(pcClass);
                    list.Add(new StorageDataSet(id, stats != null ? stats.itemType : ItemType.Other));
                }
            }
        }
    }

    /// <summary>
    /// <para>
    /// クラス別に分かれたItemStatsの種類の情報を保持して
    /// 要求されたクラスに該当するものを返す
    /// </para>
    /// <para>
    /// No prespective data -> set null
    /// </para>
    /// </summary>
    [System.Serializable]
    public class ItemStatsDataSetClassSet
    {
        public ItemStatsDataSet common;
        public ItemStatsDataSet sword;
        public ItemStatsDataSet axe;
        public ItemStatsDataSet dagger;

        public ItemStatsDataSetClassSet()
        {

        }

        /// <summary>
        /// commonがセットされていなければ、Class固有のもの
        /// のItemStatsを返す。
        /// </summary>
        public ItemStatsDataSet getItemStats(Universe.PlayerClass playerClass)
        {
            // Stats in common apply to every class and take priority. The class-specific field is
            // used only when common is null, so with common null and Axe the result is axe. A
            // class not handled in the switch gets null.
            ItemStatsDataSet result = common;

            if(result == null)
            {
                switch(playerClass)
                {
                    case Universe.PlayerClass.Sword:
                        result = sword;
                        break;
                    case Universe.PlayerClass.Axe:
                        result = axe;
                        break;
                    case Universe.PlayerClass.Dagger:
                        result = dagger;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// 武器保存庫ではそもそもアイテムクラス自体を持てない。
        /// 判定するにはstatsを取り出して判定する必要がある。
        /// </summary>
        public bool isNosave(Universe.PlayerClass playerClass)
        {
            // Missing stats count as no-save. Otherwise the result is whatever
            // CommonHelper.checkItemType returns for the item's type against the combined Nosave
            // and Freshy flags.
            ItemStatsDataSet stats = getItemStats(playerClass);
            return stats == null || CommonHelper.checkItemType(stats.itemType, ItemType.Nosave | ItemType.Freshy);
        }

        /// <summary>
        /// 武器保存庫にアップロードできないならtrue
        /// 具体的にはPuppetタイプ、noSaveタイプ、Freshyタイプ、NoStorageタイプ
        /// </summary>
        public bool cantStorageUpload(Universe.PlayerClass playerClass)
        {
            // Uses the same null rule as isNosave, but checks against a wider combined flag set
            // that also includes Puppet and NoStorage.
            ItemStatsDataSet stats = getItemStats(playerClass);
            return stats == null || CommonHelper.checkItemType(stats.itemType, ItemType.Puppet | ItemType.Nosave | ItemType.Freshy | ItemType.NoStorage);
        }
    }

    /// <summary>
    /// パッチファイルの構造を定義。
    /// </summary>
    [System.Serializable]
    public class PatchDataSet
    {
        public string patchID;

        public string version;

        /// <summary>
        /// 通常のキャラのセーブデータと同じフォーマットのフラグの情報をここに入れる
        /// </summary>
        public FlagController_FlagDataSet[] list;

    }

    /// <summary>
    /// パッチの一覧を保持し、全キャラのフラグに適用する。
    /// </summary>
    public class Patcher : MonoBehaviour
    {
        /// <summary>
        /// Public, so Unity serializes this field and the patches can be set on the component.
        /// </summary>
        public PatchDataSet[] patchList;

        /// <summary>
        /// Singletonパターンです
        /// </summary>
        private static Patcher _instance;

        /// <summary>
        /// Singletonパターンです
        /// </summary>
        public static Patcher instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Each Awake overwrites _instance, so if several Patchers exist, the one that woke last is
        /// the one used.
        /// </summary>
        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// Static, but it reads _instance, so a Patcher's Awake must have run before this call. A
        /// null or empty list applies nothing.
        /// </summary>
        public static void doPatch()
        {
            if (_instance.patchList != null && _instance.patchList.Length > 0)
            {
                Gatekeeper.allCharacterFlagsPatch(_instance.patchList);
            }
        }
    }

    public class AutoDestroyByNotPlayingAudio : MonoBehaviour
    {
        bool played = false;

        /// <summary>
        /// Looks up the AudioSource on every fixed step, and with none present it does nothing. On
        /// the first step with a source, it only sets played. From the next step on, the object is
        /// destroyed as soon as the source is not playing, so audio that has not started by the
        /// second fixed step also causes destruction.
        /// </summary>
        private void FixedUpdate()
        {
            AudioSource source = GetComponent<AudioSource>();

            if (source != null)
            {
                if (played && source.isPlaying == false)
                {
                    Destroy(gameObject);
                }
                else
                {
                    played = true;
                }
            }
        }
    }
}
