/*
 * Stores all local game state in PlayerPrefs: per-character saves and their summary index, shared
 * storage, player status, purchase records, patch history, options and license data. Most values
 * go through encryptAES and decryptAES, which prefix the ciphertext with the text its IV was made
 * from. Methods for one kind of data share a key and a load-or-create pattern: a missing key
 * yields a default, and for the status, purchase list and summary that default is saved at once.
 * The character summary is cached in a static field that later calls rely on. Coroutines talk to
 * servers for a server-based clock, a purchase block list, and save-data upload and download; the
 * save-data ones rewrite or wipe local state on success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using Newtonsoft.Json;

namespace SyvoNo.Triglav
{
    public class Gatekeeper : MonoBehaviour {

        #region Common        
        public const string commonTutorialPlayKey = "Common_TutorialPlayed";
        public const int sessionKeyLength = 40;
        private const string commonKey = "COMMON_AES_KEY_PLACEHOLDER______";
        private const string storageKeyName = "Common_PlayerSharedStorage";
        public const string FirstInstallVersionKeyName = "Common_fastInstallVersion";
        private const string purchaseCompleteListKey = "Z94zbYU0Q18P2YrbZ4tJ6M2g51NQDgnA";
        private const string triglavPrivacyPolicyURL = "http://www.studio.example/triglav/policy.asp";
        private const string updateServerURL = "https://api.studio.example/update.html";        
        /// <summary>
        /// True when the clock in triglavTime has been confirmed against the server, the editor
        /// debug time, or the device clock in the editor; checkTriglavTime exposes it.
        /// </summary>
        private static bool isTriglavTime;
        /// <summary>
        /// Real device time at which triglavTime was last advanced, so getTriglavTime can add only
        /// the elapsed interval.
        /// </summary>
        private static DateTime triglavTimeUpdatedTime;
        /// <summary>
        /// Hours subtracted by getTriglavTime, so a game day runs from 15:00 to 15:00 of the next
        /// day.
        /// </summary>
        private const int triglavTimeDayStartTime = 15;
        /// <summary>
        /// Running game clock, seeded from the server Date header, the debug string or
        /// DateTime.Now, then advanced by elapsed real time.
        /// </summary>
        private static DateTime triglavTime;
        /// <summary>
        /// Value of triglavTime at the last confirmation; getTriglavTime measures whole days from
        /// it to decide when to call createTriglavTime again.
        /// </summary>
        private static DateTime lastTrueTriglavTime;
        private const string blackPurchaseServerUserID = "BLACK_PURCHASE_USER_PLACEHOLDER";
        private const string blackPurchaseServerPassword = "BLACK_PURCHASE_PASSWORD_PLACEHOLDER";
        private const string blackPurchaseServerURL = "https://api.studio.example/fixedaddon.dat";
        private const string savedataUploadAccessCode = "UPLOAD_ACCESS_CODE_PLACEHOLDER";
        private const string savedataUploadServerURL = "https://api.studio.example/player_saveddata_upload.php";
        private const string savedataDownloadAccessCode = "DOWNLOAD_ACCESS_CODE_PLACEHOLDER";
        private const string savedataDownloadServerURL = "https://api.studio.example/player_saveddata_download.php";
        private const string savedataEmailFieldName = "email";
        private const string savedataPassFieldName = "pass";
        private const string savedataTerminalIDFieldName = "deviceID";
        private const string savedataDataFieldName = "savedata";
        private const string savedataKeyCodeFieldName = "keyCode";
        private const string uploadBackupKey = "L5RVvzcpV57zy_iuytWNWB6_NM_5SmJR";

        /// <summary>
        /// Returns the IV source text followed by the ciphertext, so the IV can be rebuilt when
        /// decrypting; a fresh random IV is used on every save.
        /// </summary>
        private static string encryptAES(string str)
        {
            string iv = Mathfx.makeRandomText(sessionKeyLength / 2);
            string encedString = RijndaelDataConverter.EncryptAES256(commonKey, RijndaelDataConverter.makeIV(iv, 16), str);
            string saveString = iv + encedString;
            return saveString;
        }

        /// <summary>
        /// Expects the layout encryptAES writes: IV source text first, then ciphertext. A string
        /// shorter than sessionKeyLength makes Substring throw.
        /// </summary>
        private static string decryptAES(string str)
        {
            // The first sessionKeyLength (40) characters are taken as the IV text, and everything
            // after them as the ciphertext.
            string iv = str.Substring(0, sessionKeyLength);
            string encedString = str.Substring(sessionKeyLength);
            string ivString = RijndaelDataConverter.makeIV(iv, 16);
            string dataString = RijndaelDataConverter.DecryptAES256(commonKey, ivString, encedString);

            return dataString;
        }

        /// <summary>
        /// A missing key and an empty stored string both return defaultValue without decrypting;
        /// anything else has to be valid output of encryptAES.
        /// </summary>
        private static string loadDataAndDecrypt(string key, string defaultValue)
        {
            string savedString = PlayerPrefs.GetString(key);
            return !string.IsNullOrEmpty(savedString) ? decryptAES(savedString) : defaultValue;
        }
        #endregion

        #region Player Common Status
        private static string userCommonStatusKey = "ss2SG_jYAMlLRFEQsjCBlPj4nw6wM1SlICRq9bvbJW";

        /// <summary>
        /// The "[]" default gives callers an empty JSON array when no storage has been saved.
        /// </summary>
        private static string loadStorageItemsJson()
        {
            return loadDataAndDecrypt(storageKeyName, "[]");
        }

        /// <summary>
        /// Needs ItemLiblary.instance and PlayerController.instance to exist, since jsonToItemList
        /// resolves items and the player class through them and fills the caller's list.
        /// </summary>
        public static void loadStorageItems(List<StorageDataSet> list)
        {
            string storageString = loadStorageItemsJson();
            StorageDataSet.jsonToItemList(storageString, ItemLiblary.instance.items, PlayerController.instance.playerClass, list);
        }

        public static void saveStorageItems(List<StorageDataSet> list)
        {
            string storageString = StorageDataSet.listConvertToJson(list);
            saveStorageItemsJson(storageString);
        }

        private static void saveStorageItemsJson(string json)
        {
            PlayerPrefs.SetString(storageKeyName, encryptAES(json));
        }

        private static void removeStorageData()
        {
            PlayerPrefs.DeleteKey(storageKeyName);
        }

        /// <summary>
        /// Writes the current Application.version only when nothing is stored yet, so the key keeps
        /// the version from the first run.
        /// </summary>
        public static void checkFirstInstallVersion()
        {
            string firstInstallVersion = PlayerPrefs.GetString(FirstInstallVersionKeyName);
            if (string.IsNullOrEmpty(firstInstallVersion))
            {
                PlayerPrefs.SetString(FirstInstallVersionKeyName, Application.version);
            }
        }

        /// <summary>
        /// StringEnumConverter writes enum values as names, and Save flushes to disk right away
        /// instead of waiting for the next PlayerPrefs.Save.
        /// </summary>
        public static void saveUserCommonStatus(UserCommonStatus ucs)
        {
            string json = JsonConvert.SerializeObject(ucs, Formatting.None, new Newtonsoft.Json.Converters.StringEnumConverter());
            PlayerPrefs.SetString(userCommonStatusKey, encryptAES(json));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// With no saved status, a new one stamped with the current app version is created and
        /// persisted at once, so later loads find it.
        /// </summary>
        public static UserCommonStatus loadUserCommonStatus()
        {
            UserCommonStatus ucs;
            string json = loadDataAndDecrypt(userCommonStatusKey, string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                ucs = new UserCommonStatus(Application.version);
                saveUserCommonStatus(ucs);
            }
            else
            {
                ucs = JsonConvert.DeserializeObject<UserCommonStatus>(json);
            }
            return ucs;
        }

        private static void removeUserCommonStatus()
        {
            PlayerPrefs.DeleteKey(userCommonStatusKey);
        }

        #endregion

        #region PurchaseComplete

        /// <summary>
        /// Read-modify-write of the whole encrypted list; every call reloads, appends and
        /// re-encrypts all entries.
        /// </summary>
        public static void addPurchaseComplete(IAP_Manager.PurchaseCompleteDataSet data)
        {
            List<IAP_Manager.PurchaseCompleteDataSet> list = loadPurchaseCompleteList();
            list.Add(data);
            savePurchaseCompleteList(list);
        }

        public static void savePurchaseCompleteList(List<IAP_Manager.PurchaseCompleteDataSet> list)
        {
            string json = JsonConvert.SerializeObject(list, Formatting.None, new Newtonsoft.Json.Converters.StringEnumConverter());
            PlayerPrefs.SetString(purchaseCompleteListKey, encryptAES(json));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Like loadUserCommonStatus, a missing list is replaced by an empty one that is written
        /// back immediately.
        /// </summary>
        public static List<IAP_Manager.PurchaseCompleteDataSet> loadPurchaseCompleteList()
        {
            List<IAP_Manager.PurchaseCompleteDataSet> list;
            string json = loadDataAndDecrypt(purchaseCompleteListKey, string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                list = new List<IAP_Manager.PurchaseCompleteDataSet>();
                savePurchaseCompleteList(list);
            }
            else {
                list = JsonConvert.DeserializeObject<List<IAP_Manager.PurchaseCompleteDataSet>>(json);
            }

            return list;
        }
        #endregion

        public static void openPrivacyPolicy()
        {
            Application.OpenURL(triglavPrivacyPolicyURL);
        }

        /// <summary>
        /// Coroutine that sets triglavTime and isTriglavTime. Once triglavTime holds a value, or
        /// the editor debug time was applied, no request is made and the clock is only advanced,
        /// with the refetch trigger turned off so getTriglavTime cannot start this coroutine again
        /// from here.
        /// </summary>
        public static IEnumerator createTriglavTime()
        {
            if (initTriglavTime())
            {
                if (!Application.isEditor)
                {
                    // The device clock seeded by initTriglavTime stays in triglavTime; the server
                    // Date header replaces it only if the request below succeeds.
                    triglavTimeUpdatedTime = DateTime.Now;
                    DateTime dateDefault = new DateTime();

                    UserCommonStatus ucs = loadUserCommonStatus();
                    TimeSpan span = triglavTime - ucs.lastServerTriglavTime;
                    // Asks the server only when no server time was stored, or when the stored one
                    // is at least a whole day away in either direction. TimeSpan.Days truncates,
                    // so a gap of 23 hours gives 0 and the stored time counts as fresh.
                    if (ucs.lastServerTriglavTime.CompareTo(dateDefault) == 0 || span.Days >= 1 || span.Days <= -1)
                    {
                        // A HEAD request is enough, because only the HTTP Date response header is
                        // read.
                        using (UnityWebRequest www = UnityWebRequest.Head(updateServerURL))
                        {
                            yield return www.Send();

                            if (!www.isError)
                            {
                                string httpDateString = www.GetResponseHeader("date");
                                // On success the server time becomes the new clock, the
                                // confirmation point and the stored lastServerTriglavTime. If the
                                // header is missing or does not parse, isTriglavTime is left
                                // unchanged.
                                if (!string.IsNullOrEmpty(httpDateString) && DateTime.TryParse(httpDateString, out triglavTime))
                                {
                                    lastTrueTriglavTime = triglavTime;
                                    ucs.lastServerTriglavTime = triglavTime;
                                    saveUserCommonStatus(ucs);
                                    isTriglavTime = true;
                                }
                            }
                            else
                            {
                                // On a network error, the clock counts as confirmed only if a
                                // server time was stored before and the gap is exactly one whole
                                // day either way. Example: Days = 1 (say 1 day 5 hours) gives
                                // true; Days = 2 or no stored time gives false.
                                isTriglavTime = !(ucs.lastServerTriglavTime.CompareTo(dateDefault) == 0 || (ucs.lastServerTriglavTime.CompareTo(dateDefault) != 0 && (span.Days > 1 || span.Days < -1)));
                            }
                        }
                    }
                    else
                    {
                        // A server time from less than a whole day ago is accepted, and the device
                        // clock counts as confirmed without a request.
                        isTriglavTime = true;
                        lastTrueTriglavTime = triglavTime;
                    }
                }
                else
                {
                    // In the editor without a debug time, the device clock is trusted and no
                    // request is made.
                    isTriglavTime = true;
                    lastTrueTriglavTime = triglavTime;
                }
            }
            else
            {
                // Passing true advances the clock without setting off another createTriglavTime
                // run from getTriglavTime.
                getTriglavTime(true);
            }

        }

        /// <summary>
        /// Returns true only outside debug-time mode and only while triglavTime is still default,
        /// i.e. the first time the clock is set up. The device time is seeded then, and true tells
        /// the caller to check with the server.
        /// </summary>
        private static bool initTriglavTime()
        {
            bool isServerFetch = false;
            if (initDebugModeTriglavTime())
            {
                if (triglavTime.Equals(default(DateTime)))
                {
                    triglavTimeUpdatedTime = DateTime.Now;
                    triglavTime = DateTime.Now;
                    isServerFetch = true;
                }
            }

            return isServerFetch;
        }

        /// <summary>
        /// In the editor, a parsable Universe.instance.debugTriglavTime sets the clock, marks it
        /// confirmed, and returns false so no server fetch happens. Every other case returns true.
        /// </summary>
        private static bool initDebugModeTriglavTime()
        {
            if (Application.isEditor && !string.IsNullOrEmpty(Universe.instance.debugTriglavTime) && DateTime.TryParse(Universe.instance.debugTriglavTime, out triglavTime))
            {
                triglavTimeUpdatedTime = DateTime.Now;
                lastTrueTriglavTime = triglavTime;
                isTriglavTime = true;
                return false;
            }

            return true;
        }

        public static DateTime getTriglavTime()
        {
            return getTriglavTime(false);
        }

        /// <summary>
        /// Moves triglavTime forward by the real time since the last call, so repeated calls keep
        /// it advancing like a clock without new requests.
        /// </summary>
        private static DateTime getTriglavTime(bool isCallFromCreate)
        {
            DateTime now = DateTime.Now;
            TimeSpan span = now - triglavTimeUpdatedTime;
            triglavTime = triglavTime.AddSeconds(span.TotalSeconds);
            triglavTimeUpdatedTime = now;
            TimeSpan sinceLastTrue = triglavTime - lastTrueTriglavTime;
            // When at least one whole day has passed since the last confirmation, the clock is
            // marked unconfirmed and createTriglavTime is started again on Universe's coroutine
            // runner.
            if (!isCallFromCreate && sinceLastTrue.Days >= 1)
            {
                isTriglavTime = false;
                Universe.GlobalStartCoroutine(createTriglavTime());
            }

            // Returns the clock shifted back by triglavTimeDayStartTime hours. Example: 14:00
            // becomes 23:00 of the previous day, and 16:00 becomes 01:00 of the same day.
            return triglavTime.AddHours(-triglavTimeDayStartTime);
        }

        public static bool checkTriglavTime()
        {
            return isTriglavTime;
        }

        /// <summary>
        /// Fills resultSet instead of returning a value, since coroutines cannot return one.
        /// statusCode is -13 on a network error, -10 on a non-200 response, -65535 when the
        /// decrypted body is not a JSON string list, and 0 with result set on success.
        /// </summary>
        public static IEnumerator getBlackPurchaseIDListByOnline(BlackPurchaseResultSet resultSet)
        {
            string authorization = CommonHelper.createHTTPBaseAuthenticate(blackPurchaseServerUserID, blackPurchaseServerPassword);
        
            using (UnityWebRequest www = UnityWebRequest.Get(blackPurchaseServerURL))
            {
                www.SetRequestHeader("AUTHORIZATION", authorization);
                yield return www.Send();
                if (www.isError)
                {
                    resultSet.statusCode = -13;
                } else {
                    if (www.responseCode == 200)
                    {
                        // The server body uses the same IV-prefixed format that decryptAES
                        // expects.
                        string json = decryptAES(www.downloadHandler.text);
                        try
                        {
                            resultSet.result = JsonConvert.DeserializeObject<List<string>>(json);
                        } catch {
                            resultSet.statusCode = -65535;
                            yield break;
                        }

                        resultSet.statusCode = 0;
                    } else {
                        resultSet.statusCode = -10;
                    }
                }
            }
        }

        /// <summary>
        /// Appends a value for each block-listed ID that matches a stored purchase, and returns
        /// true if there was at least one match. The list is reloaded from PlayerPrefs for every
        /// ID.
        /// </summary>
        public static bool getBlackTransactionIds(string[] blackList, List<string> resultTransactionId)
        {
            bool result = false;
            foreach (string blackID in blackList)
            {
                string transactionId;
                if (checkPurchaseID(blackID, out transactionId))
                {
                    result = true;
                    resultTransactionId.Add(transactionId);
                }
            }

            return result;
        }

        /// <summary>
        /// Matching is ordinal, so case has to be equal. The first match ends the search; with no
        /// match the out value is string.Empty and the result is false.
        /// </summary>
        public static bool checkPurchaseID(string blackID, out string resultTransactionId)
        {
            bool result = false;
            resultTransactionId = string.Empty;
            List<IAP_Manager.PurchaseCompleteDataSet> purchaseCompleteDataSetList = loadPurchaseCompleteList();
            foreach (var purchaseData in purchaseCompleteDataSetList)
            {
                if (string.Equals(blackID, purchaseData.transactionId, StringComparison.Ordinal))
                {
                    // The out value is the matching record's productID, not the transactionId that
                    // was compared.
                    resultTransactionId = purchaseData.productID;
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Packs and encrypts all local save data with the same key used for local storage, then
        /// hands it to the form upload, which also identifies the device by
        /// SystemInfo.deviceUniqueIdentifier.
        /// </summary>
        public static IEnumerator uploadSavedDatas(string email, string pass, BackupResultData result)
        {
            DataTransferPacketDataSet dataSet = createUploadDataSet();
            string json = JsonConvert.SerializeObject(dataSet, Formatting.None, new Newtonsoft.Json.Converters.StringEnumConverter());
            string encedData = encryptAES(json);
            yield return uploadSavedDatas(email, pass, SystemInfo.deviceUniqueIdentifier, encedData, result);
        }

        /// <summary>
        /// Builds one packet out of the app version, patch history, status, storage items and full
        /// character records. Character records are loaded by summary id, in the order of the
        /// summary dictionary.
        /// </summary>
        private static DataTransferPacketDataSet createUploadDataSet()
        {
            UserCommonStatus ucs = loadUserCommonStatus();
            string[] patched = loadPatched();
            // Expects the stored storage JSON to be an array of strings; with nothing stored, the
            // "[]" default gives an empty array.
            string[] items = JsonConvert.DeserializeObject<string[]>(loadStorageItemsJson());
            SaveDataSet csd = loadCharactersSummury();
            // The array is sized from the summary count. An entry is null if its character key is
            // missing, because loadCharacterData returns null then.
            int max = csd.characters.Count;
            CharacterSaveData[] characters = new CharacterSaveData[max];
            int nowCharacter = 0;
            foreach (CharacterSummary cs in csd.characters.Values)
            {
                characters[nowCharacter] = loadCharacterData(cs.id);
                nowCharacter++;
            }

            return new DataTransferPacketDataSet(
                Application.version,
                patched,
                ucs,
                items,
                characters);
        }

        /// <summary>
        /// Sets result.resultCode to -13 on a network error, -10 on a non-200 response, -1 to -6
        /// for those server replies, -255 for any other reply, and 0 on success.
        /// </summary>
        private static IEnumerator uploadSavedDatas(string email, string pass, string deviceID, string encedData, BackupResultData result)
        {
            WWWForm form = new WWWForm();
            form.AddField(savedataEmailFieldName, email);
            form.AddField(savedataPassFieldName, pass);
            form.AddField(savedataTerminalIDFieldName, deviceID);
            form.AddField(savedataDataFieldName, encedData);
            form.AddField(savedataKeyCodeFieldName, savedataUploadAccessCode);
            // The encrypted packet is kept locally before sending, with an empty password field,
            // so uploadFaildRestoreFromBackup can rebuild the data from it.
            DataTransferBackupDataSet backup = new DataTransferBackupDataSet(email, string.Empty, deviceID, encedData);
            uploadDataBackup(backup);
            using (UnityWebRequest www = UnityWebRequest.Post(savedataUploadServerURL, form))
            {
                www.chunkedTransfer = false;
                yield return www.Send();

                if (www.isError)
                {
                    Debug.Log(www.error);
                    result.resultCode = -13;
                } else {
                    if (www.responseCode == 200)
                    {
                        // Only a body of exactly "0" counts as success; the comparison is ordinal
                        // and whole-string.
                        if (!string.Equals(www.downloadHandler.text, "0"))
                        {
                            // 失敗対応
                            switch (www.downloadHandler.text)
                            {
                                case "-1":
                                    result.resultCode = -1;
                                    break;
                                case "-2":
                                    result.resultCode = -2;
                                    break;
                                case "-3":
                                    result.resultCode = -3;
                                    break;
                                case "-4":
                                    result.resultCode = -4;
                                    break;
                                case "-5":
                                    result.resultCode = -5;
                                    break;
                                case "-6":
                                    result.resultCode = -6;
                                    break;
                                default:
                                    result.resultCode = -255;
                                    break;
                            }
                        } else {
                            // After a successful upload, all local save data is deleted and
                            // flushed, and Universe's in-memory user data is cleared, so the saves
                            // then exist only on the server.
                            result.resultCode = 0;
                            removeUserCommonStatus();
                            removeStorageData();
                            removeAllCharacterSaveData();
                            removePatched();
                            PlayerPrefs.Save();
                            Universe.clearUserData();
                        }
                    } else {
                        //処理失敗
                        Debug.Log(www.responseCode);
                        result.resultCode = -10;
                    }
                }
            }
        }

        public static IEnumerator downloadSavedDatas(string email, string pass, BackupResultData result)
        {
            yield return downloadSavedDatas(email, pass, SystemInfo.deviceUniqueIdentifier, result);
        }

        /// <summary>
        /// Sets result.resultCode to -13 on a network error, -10 on a non-200 response, a negative
        /// code for short server replies, -65535 when the decrypted body is not a packet, and 0
        /// after restoring.
        /// </summary>
        public static IEnumerator downloadSavedDatas(string email, string pass, string deviceID, BackupResultData result)
        {
            WWWForm form = new WWWForm();
            form.AddField(savedataEmailFieldName, email);
            form.AddField(savedataPassFieldName, pass);
            form.AddField(savedataTerminalIDFieldName, deviceID);
            form.AddField(savedataKeyCodeFieldName, savedataDownloadAccessCode);
            using (UnityWebRequest www = UnityWebRequest.Post(savedataDownloadServerURL, form))
            {
                
                yield return www.Send();

                if (www.isError)
                {
                    Debug.Log(www.error);
                    result.resultCode = -13;
                } else {
                    if (www.responseCode == 200)
                    {
                        // A body of two characters or fewer is taken as a status code, such as
                        // "-3"; anything longer is taken as the encrypted packet.
                        if (www.downloadHandler.text.Length <= 2)
                        {
                            // 失敗対応
                            switch (www.downloadHandler.text)
                            {
                                case "-1":
                                    result.resultCode = -1;
                                    break;
                                case "-2":
                                    result.resultCode = -2;
                                    break;
                                case "-3":
                                    result.resultCode = -3;
                                    break;
                                case "-4":
                                    result.resultCode = -4;
                                    break;
                                case "-5":
                                    result.resultCode = -5;
                                    break;
                                case "-6":
                                    result.resultCode = -6;
                                    break;
                                case "-7":
                                    result.resultCode = -7;
                                    break;
                                case "-9":
                                    result.resultCode = -9;
                                    break;
                                default:
                                    result.resultCode = -255;
                                    break;
                            }
                        } else {
                            // resultCode is set to 0 before decrypting, and the JSON failure path
                            // below replaces it with -65535.
                            result.resultCode = 0;
                            string json = decryptAES(www.downloadHandler.text);
                            DataTransferPacketDataSet dataSet = null;
                            try
                            {
                                dataSet = JsonConvert.DeserializeObject<DataTransferPacketDataSet>(json);
                            } catch {
                                result.resultCode = -65535;
                                yield break;
                            }

                            // Local data is replaced only after the packet has deserialized, so a
                            // bad body leaves the existing saves untouched.
                            restorePlayerAllData(dataSet);
                        }
                    } else {
                        //処理失敗
                        Debug.Log(www.responseCode);
                        result.resultCode = -10;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all local save data with the packet's contents; a null packet changes nothing.
        /// </summary>
        private static void restorePlayerAllData(DataTransferPacketDataSet dataSet)
        {
            if (dataSet != null)
            {
                // This deletes every character key and the summary key and sets the cache to null.
                // The next call then builds a fresh empty summary and saves it, so a restore
                // starts from an empty index.
                removeAllCharacterSaveData();
                loadCharactersSummury();
                saveCharactersSummury();
                saveUserCommonStatus(dataSet.status);
                saveStorageItemsJson(CommonHelper.listConvertToJson(dataSet.storage));
                savePatched(dataSet.patched);
                // Each restored character gets a summary built from its own record, keyed by name.
                // Two records with the same name make Dictionary.Add throw partway through the
                // restore.
                foreach (CharacterSaveData data in dataSet.characters)
                {
                    CharacterSummary cs = new CharacterSummary();
                    cs.copyFrom(data);
                    _characterSummarys.characters.Add(data.name, cs);
                    // Passing true skips the summary update and PlayerPrefs.Save for each
                    // character; the summary is written once after the loop and everything is
                    // flushed together.
                    saveCharacterData(data, true);
                }
                saveCharactersSummury();
                PlayerPrefs.Save();
                Universe.clearUserData();
            }
        }

        /// <summary>
        /// Overwrites any earlier backup, so only the most recent upload attempt is kept.
        /// </summary>
        private static void uploadDataBackup(DataTransferBackupDataSet dataSet)
        {
            string json = JsonConvert.SerializeObject(dataSet, Formatting.None, new Newtonsoft.Json.Converters.StringEnumConverter());
            string encedData = encryptAES(json);
            PlayerPrefs.SetString(uploadBackupKey, encedData);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns false when no backup exists. Otherwise the backup is decrypted twice, first its
        /// wrapper and then the inner packet, restored in full and deleted, so it can be used only
        /// once.
        /// </summary>
        public static bool uploadFaildRestoreFromBackup()
        {
            bool result = false;
            string encedData = PlayerPrefs.GetString(uploadBackupKey);
            if (!string.IsNullOrEmpty(encedData))
            {
                string json = decryptAES(encedData);
                DataTransferBackupDataSet dataSet = JsonConvert.DeserializeObject<DataTransferBackupDataSet>(json);
                json = decryptAES(dataSet.encedData);
                DataTransferPacketDataSet restoreSet = JsonConvert.DeserializeObject<DataTransferPacketDataSet>(json);
                restorePlayerAllData(restoreSet);
                PlayerPrefs.DeleteKey(uploadBackupKey);
                result = true;
            }

            return result;
        }

        #region CharacterData
        private static string characterSummarysKey = "SyvoNo_Triglav_CharactersSummary";
        private static string adminCharacterID = "SyvoNo_Triglav_DebugCharacterData";
        /// <summary>
        /// Cache filled by loadCharactersSummury. removeCharacter and the private
        /// saveCharacterSummary only touch it when it is not null, and removeAllCharacterSaveData
        /// sets it back to null.
        /// </summary>
        private static SaveDataSet _characterSummarys;
        private const string patchedKay = "SyvoNo_Triglav_Patched";
        private const string backup_NextEnableUploadDateTimeKey = "K8hCIMVHToIUPbNU";
        /// <summary>
        /// Works on the cached summary: each listed character's data is deleted, then the summary
        /// key itself. The cache is set to null so the next load starts empty.
        /// </summary>
        private static void removeAllCharacterSaveData()
        {
            SaveDataSet sd = loadCharactersSummury();
            if (sd != null)
            {
                // Keys are copied out first because removeCharacter removes entries from the same
                // dictionary, which would break a foreach over it.
                string[] deleteKeys = new string[sd.characters.Count];
                int nowDeleteItems = 0;
                foreach (var data in sd.characters)
                {
                    deleteKeys[nowDeleteItems] = data.Key;
                    nowDeleteItems++;
                }

                foreach (var d in deleteKeys)
                {
                    if (!string.IsNullOrEmpty(d))
                    {
                        removeCharacter(d);
                    }
                }

                // Deleting the summary key here also discards the summary that removeCharacter
                // saved after each removal.
                removeCharactersSummury();
            }

            _characterSummarys = null;
        }

        public static void removeCharactersSummury()
        {
            PlayerPrefs.DeleteKey(characterSummarysKey);
        }

        /// <summary>
        /// The dictionary key is the character name, and the data key is the id stored in its
        /// summary. The summary entry is removed only if the data key actually existed; otherwise
        /// nothing changes and the result is false.
        /// </summary>
        public static bool removeCharacter(string id)
        {
            bool result = false;
            if (_characterSummarys != null && _characterSummarys.characters.ContainsKey(id))
            {
                // If the summary lists a character whose data key is already gone, the entry
                // stays, and the method keeps returning false for it.
                if (removeCharacterData(_characterSummarys.characters[id].id))
                {
                    _characterSummarys.characters.Remove(id);
                    saveCharactersSummury();
                    result = true;
                    PlayerPrefs.Save();
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the summary straight from PlayerPrefs, not from the cache, and returns zeros when
        /// there is no summary or no character. Characters with missing data are skipped.
        /// </summary>
        public static void getSavedCharactersMaxFloorAndPlaytime(out int floorMax, out float playtimeMax, out float playtimeTotal)
        {
            playtimeTotal = 0.0f;
            playtimeMax = 0.0f;
            floorMax = 0;
            string savedString = loadDataAndDecrypt(characterSummarysKey, string.Empty);
            
            if (!string.IsNullOrEmpty(savedString))
            {
                SaveDataSet sd = JsonConvert.DeserializeObject<SaveDataSet>(savedString);
                if (sd != null && sd.characters != null)
                {
                    if (sd.characters.Count > 0)
                    {
                        // One 10000-bit array is refilled for each character through
                        // convertStrToBitArray.
                        System.Collections.BitArray _maximumFlags = new System.Collections.BitArray(10000);
                        foreach (var data in sd.characters.Values)
                        {
                            CharacterSaveData characterSaveData = loadCharacterData(data.id);
                            if (characterSaveData != null)
                            {
                                playtimeTotal += characterSaveData.playTime;
                                if (characterSaveData.playTime > playtimeMax)
                                {
                                    playtimeMax = characterSaveData.playTime;
                                }

                                FlagController.convertStrToBitArray(characterSaveData.flagData, _maximumFlags);
                                // Checks floor flags at i = 1, 5, 10, …, 50 (i = 0 is mapped to
                                // 1), each at bit index i * 16. Example: bits 16 and 80 set means
                                // floors 1 and 5 are set, so floorMax becomes 5 unless a higher
                                // one is found.
                                for (int i = 0; i <= 50; i += 5)
                                {
                                    int addIndex = i != 0 ? i : 1;
                                    if (_maximumFlags.Get(addIndex * 16))
                                    {
                                        if (addIndex > floorMax)
                                        {
                                            floorMax = addIndex;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the cached summary as it is. It does not load first, so it should follow
        /// loadCharactersSummury or an edit to the cache.
        /// </summary>
        public static void saveCharactersSummury()
        {
            string json = JsonConvert.SerializeObject(_characterSummarys, Formatting.None, new Newtonsoft.Json.Converters.StringEnumConverter());
            PlayerPrefs.SetString(characterSummarysKey, encryptAES(json));
        }

        /// <summary>
        /// Lazy load: the first call reads and caches the summary, and later calls return the same
        /// object. If nothing is stored, an empty set is created and saved.
        /// </summary>
        public static SaveDataSet loadCharactersSummury()
        {
            if (_characterSummarys == null)
            {

                string json = loadDataAndDecrypt(characterSummarysKey, string.Empty);
                if (string.IsNullOrEmpty(json))
                {
                    _characterSummarys = new SaveDataSet();
                    saveCharactersSummury();
                }
                else {
                    _characterSummarys = JsonConvert.DeserializeObject<SaveDataSet>(json);
                }
            }

            return _characterSummarys;
        }

        /// <summary>
        /// Upsert by character name: an existing entry is replaced, otherwise one is added. The
        /// summary is saved afterwards without PlayerPrefs.Save.
        /// </summary>
        public static void saveCharacterSummary(CharacterSummary characterSummary)
        {
            SaveDataSet sd = loadCharactersSummury();
            if (sd.characters.ContainsKey(characterSummary.name))
            {
                sd.characters[characterSummary.name] = characterSummary;
            }
            else {
                sd.characters.Add(characterSummary.name, characterSummary);
            }

            saveCharactersSummury();
        }

        public static CharacterSummary loadCharacterSummary(string name)
        {
            CharacterSummary cs = null;
            SaveDataSet sd = loadCharactersSummury();
            if (sd.characters.ContainsKey(name))
            {
                cs = sd.characters[name];
            }

            return cs;
        }

        /// <summary>
        /// Only refreshes an entry that is already present in the loaded cache; a new character is
        /// not added here, and nothing happens if the cache is null.
        /// </summary>
        private static void saveCharacterSummary(CharacterSaveData characterSaveData)
        {
            if (_characterSummarys != null && _characterSummarys.characters.ContainsKey(characterSaveData.name))
            {
                _characterSummarys.characters[characterSaveData.name].update(characterSaveData);
                saveCharactersSummury();
            }
        }

        public static void saveCharacterData(CharacterSaveData characterSaveData)
        {
            saveCharacterData(characterSaveData, false);
        }

        public static void saveCharacterData(CharacterSaveData characterSaveData, bool isCharacterSaveDataOnly)
        {
            // A record with an empty id is stored under adminCharacterID instead of its own key.
            string saveDataKey = !string.IsNullOrEmpty(characterSaveData.id) ? characterSaveData.id : adminCharacterID;
            string json = JsonConvert.SerializeObject(characterSaveData, Formatting.None, new Newtonsoft.Json.Converters.StringEnumConverter());
            PlayerPrefs.SetString(saveDataKey, encryptAES(json));
            // When false, the matching summary entry is refreshed and everything is flushed to
            // disk. Batch callers pass true and save the summary themselves.
            if (!isCharacterSaveDataOnly)
            {
                saveCharacterSummary(characterSaveData);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Returns null if the key has no value; a key holding an empty string makes
        /// loadDataAndDecrypt return an empty string, which is then passed to the deserializer.
        /// </summary>
        public static CharacterSaveData loadCharacterData(string characterID)
        {
            CharacterSaveData loadCharacter = null;
            if (PlayerPrefs.HasKey(characterID))
            {
                string loadData = loadDataAndDecrypt(characterID, string.Empty);
                loadCharacter = JsonConvert.DeserializeObject<CharacterSaveData>(loadData);
            }

            return loadCharacter;
        }

        private static bool removeCharacterData(string characterID)
        {
            bool result = false;
            if (PlayerPrefs.HasKey(characterID))
            {
                PlayerPrefs.DeleteKey(characterID);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// For each patch whose ID is not yet recorded, sets the patch's flags on every character
        /// whose version is older than the patch version, by loading, changing and re-saving its
        /// flag data.
        /// </summary>
        public static void allCharacterFlagsPatch(PatchDataSet[] patchList)
        {
            SaveDataSet sd = loadCharactersSummury();
            if (sd != null && sd.characters != null)
            {
                System.Collections.BitArray _patchFlags = new System.Collections.BitArray(FlagController.flags.Length);
                string[] resultFlagsData = new string[8];
                // One slot per character, kept aligned with the dictionary's Values order. That
                // order holds because only character keys are rewritten inside the loop, never the
                // dictionary.
                string[] patchVersions = new string[sd.characters.Count];
                List<string> patchIDList = new List<string>();
                string[] patched = loadPatched();
                for (int i = 0; i < patchList.Length; i++)
                {
                    // Patches already recorded in the stored list are skipped for every character.
                    if (!checkPatched(patched, patchList[i].patchID))
                    {
                        int c = 0;
                        foreach (CharacterSummary data in sd.characters.Values)
                        {
                            // Versions are captured on the first patch not yet applied, so
                            // later patches compare with the version from before this run.
                            if (patchVersions[c] == null)
                            {
                                patchVersions[c] = data.lastUpdateDataVersion;
                            }

                            // A character is patched only when compareVersionNumber returns a
                            // positive result for the patch version against the version captured
                            // for it.
                            if (CommonHelper.compareVersionNumber(patchList[i].version, patchVersions[c]) > 0)
                            {
                                CharacterSaveData patchData = loadCharacterData(data.id);
                                FlagController.convertStrToBitArray(patchData.flagData, _patchFlags);
                                FlagController.SetFlags(_patchFlags, patchList[i].list);
                                // resultFlagsData is one array shared by all characters; each
                                // character is serialized right after being given it, so the reuse
                                // does not carry data between characters.
                                FlagController.convertBitArrayToStr(_patchFlags, ref resultFlagsData);
                                patchData.flagData = resultFlagsData;
                                saveCharacterData(patchData, true);
                            }

                            c++;
                        }
                    }

                    // Every patch ID in patchList is recorded, whether applied now or earlier.
                    patchIDList.Add(patchList[i].patchID);
                }

                // The stored list is overwritten with exactly this call's patch IDs, so IDs
                // recorded earlier that are not in patchList are dropped.
                savePatched(patchIDList.ToArray());
                PlayerPrefs.Save();
                _patchFlags = null;
                resultFlagsData = null;
                patchVersions = null;
            }
        }

        private static bool checkPatched(string[] patchedAry, string patchID)
        {
            if (patchedAry == null) return false;

            foreach (var patchedID in patchedAry)
            {
                if (patchedID == patchID) return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null, not an empty array, when nothing has been saved; checkPatched and the
        /// upload packet accept that.
        /// </summary>
        private static string[] loadPatched()
        {
            string[] result = null;
            if (PlayerPrefs.HasKey(patchedKay))
            {
                string json = loadDataAndDecrypt(patchedKay, "[]");
                result = JsonConvert.DeserializeObject<string[]>(json);
            }

            return result;
        }

        private static void savePatched(string[] patched)
        {
            string json = CommonHelper.listConvertToJson(patched);
            PlayerPrefs.SetString(patchedKay, encryptAES(json));
        }

        private static void removePatched()
        {
            PlayerPrefs.DeleteKey(patchedKay);
        }

        /// <summary>
        /// Sets the next allowed upload to seven days after the current day-shifted clock and
        /// stores it as a "G" string, which follows the current culture's date format.
        /// </summary>
        public static void saveBackupNextEnableUploadDateTime()
        {
            DateTime nextEnableUploadDateTime = getTriglavTime();
            nextEnableUploadDateTime = nextEnableUploadDateTime.AddDays(7);
            // The "G" format follows the current culture, and checkEnableBackupNextUpload parses
            // it back the same way, so both calls need the same culture.
            PlayerPrefs.SetString(backup_NextEnableUploadDateTimeKey, nextEnableUploadDateTime.ToString("G"));
        }

        public static void deleteBackupNextEnableUploadDateTime()
        {
            if (PlayerPrefs.HasKey(backup_NextEnableUploadDateTimeKey))
            {
                PlayerPrefs.DeleteKey(backup_NextEnableUploadDateTimeKey);
            }
        }

        /// <summary>
        /// Returns true when no limit is stored. It returns false only while the stored time parses
        /// and is still later than getTriglavTime.
        /// </summary>
        public static bool checkEnableBackupNextUpload()
        {
            bool result = true;
            string savedDateTimeString = PlayerPrefs.GetString(backup_NextEnableUploadDateTimeKey);
            if (!string.IsNullOrEmpty(savedDateTimeString))
            {
                DateTime savedDateTime;
                if (DateTime.TryParse(savedDateTimeString, out savedDateTime) && savedDateTime > getTriglavTime())
                {
                    result = false;
                }
                else
                {
                    // A limit that has passed, or one that cannot be parsed, is deleted so later
                    // checks skip it.
                    PlayerPrefs.DeleteKey(backup_NextEnableUploadDateTimeKey);
                }
            }

            return result;
        }

        #endregion Character Data
        #region Common Options
        private const string languageSaveKey = "SyvoNo_Triglav_common_language";
        private const string notificationSaveKey = "SyvoNo_Triglav_common_notification";
        private const string playerAutoHealSaveKey = "SyvoNo_Triglav_common_player_autoHeal";
        private const string playerAutoTargetSaveKey = "SyvoNo_Triglav_common_player_autoTarget";
        private const string playerDeleteChestSaveKey = "SyvoNo_Triglav_common_player_deleteChest";
        private const string masterVolumeSaveKey = "SyvoNo_Triglav_common_audio_masterVolume";
        private const string bgmVolumeSaveKey = "SyvoNo_Triglav_common_audio_bgmVolume";
        private const string seVolumeSaveKey = "SyvoNo_Triglav_common_audio_seVolume";

        /// <summary>
        /// Stored by enum name rather than number, so loadLanguage parses it back by name.
        /// </summary>
        public static void saveLanguage(SystemLanguage language)
        {
            PlayerPrefs.SetString(languageSaveKey, Enum.GetName(typeof(SystemLanguage), language));
        }

        public static SystemLanguage loadLanguage()
        {
            SystemLanguage result;
            string language = PlayerPrefs.GetString(languageSaveKey);
            if (string.IsNullOrEmpty(language))
            {
                result = CommonHelper.autoLanguageSelect();
                Gatekeeper.saveLanguage(result);
            } else {
                // Enum.Parse throws if the stored name is not a SystemLanguage member.
                result = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language);
            }

            return result;
        }

        public static void saveNotification(bool isEnable)
        {
            PlayerPrefs.SetInt(notificationSaveKey, !isEnable ? 0 : 1);
        }

        public static bool loadNotification()
        {
            // デフォルトON
            return PlayerPrefs.GetInt(notificationSaveKey, 1) > 0;
        }

        public static void savePlayerAutoHeal(bool isAutoHeal)
        {
            PlayerPrefs.SetInt(playerAutoHealSaveKey, !isAutoHeal ? 0 : 1);
        }

        public static bool loadPlayerAutoHeal()
        {
            int param = PlayerPrefs.GetInt(playerAutoHealSaveKey, 1); // default 1(ON)
            return param == 1;
        }

        public static void savePlayerAutoTarget(bool isAutoTarget)
        {
            PlayerPrefs.SetInt(playerAutoTargetSaveKey, !isAutoTarget ? 0 : 1);
        }

        public static bool loadPlayerAutoTarget()
        {
            int param = PlayerPrefs.GetInt(playerAutoTargetSaveKey, 1); // default 1(ON)
            return param == 1;
        }

        public static void saveDeleteChest(bool isDeleteChest)
        {
            PlayerPrefs.SetInt(playerDeleteChestSaveKey, !isDeleteChest ? 0 : 1);
        }

        public static bool loadDeleteChest()
        {
            int param = PlayerPrefs.GetInt(playerDeleteChestSaveKey, 0); // default 0(OFF)
            return param == 1;
        }

        public static void saveMasterVolume(float volume)
        {
            PlayerPrefs.SetFloat(masterVolumeSaveKey, volume);
        }

        public static float loadMasterVolume()
        {
            return PlayerPrefs.GetFloat(masterVolumeSaveKey, 0.0f);
        }

        public static void saveBGMVolume(float volume)
        {
            PlayerPrefs.SetFloat(bgmVolumeSaveKey, volume);
        }

        /// <summary>
        /// Unlike the master and SE volumes, which default to 0, BGM defaults to -10 when nothing
        /// has been saved.
        /// </summary>
        public static float loadBGMVolume()
        {
            return PlayerPrefs.GetFloat(bgmVolumeSaveKey, -10.0f);
        }

        public static void saveSEVolume(float volume)
        {
            PlayerPrefs.SetFloat(seVolumeSaveKey, volume);
        }

        public static float loadSEVolume()
        {
            return PlayerPrefs.GetFloat(seVolumeSaveKey, 0.0f);
        }

        #endregion Common Options
        #region Common Onetime

        private const string commonOnetimeKeyHead = "SyvoNo_Triglav_common_onetime_";

        /// <summary>
        /// The caller's key is appended to a fixed prefix, so these flags cannot collide with other
        /// settings; a missing flag loads as false.
        /// </summary>
        public static void saveCommonOnetime(string key, bool isEnd)
        {
            PlayerPrefs.SetInt(commonOnetimeKeyHead + key, !isEnd ? 0 : 1);
        }

        public static bool loadCommonOnetime(string key)
        {
            int result = PlayerPrefs.GetInt(commonOnetimeKeyHead + key, 0);
            return result > 0;
        }
        #endregion
        #region Google License Verification
        public const string GLVLKeyName = "AWZ8w_4XjhmMnssU2sin68eSGZfUzmw4";
        /// <summary>
        /// The data set built from these values is stored encrypted and flushed to disk right away.
        /// </summary>
        public static void saveGLVL(DateTime timestamp, DateTime VT, DateTime GT, int GR)
        {
            GoogleLVLSaveDataSet _dataSet = new GoogleLVLSaveDataSet(timestamp, VT, GT, GR);
            string json = JsonConvert.SerializeObject(_dataSet, Formatting.None, new Newtonsoft.Json.Converters.StringEnumConverter());
            PlayerPrefs.SetString(GLVLKeyName, encryptAES(json));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Gives null when nothing is stored. The saved data is returned only if its timestamp is
        /// earlier than the current device time.
        /// </summary>
        public static void loadGLVL(out GoogleLVLSaveDataSet result)
        {
            result = null;
            string encedGLVLString = PlayerPrefs.GetString(GLVLKeyName, string.Empty);
            if (!string.IsNullOrEmpty(encedGLVLString))
            {
                string json = decryptAES(encedGLVLString);
                GoogleLVLSaveDataSet _dataSet = JsonConvert.DeserializeObject<GoogleLVLSaveDataSet>(json);
                // Data whose timestamp is now or later than the device clock is ignored, and the
                // result stays null.
                if (_dataSet.timestamp < DateTime.Now)
                {
                    result = _dataSet;
                }
            }
        }
        #endregion
    }
}
