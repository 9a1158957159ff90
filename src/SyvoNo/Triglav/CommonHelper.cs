/*
 * Static helpers shared across the game: target checks (active, alive, enemy, NPC), physics layer
 * masks, child object creation and clearing, reusable scratch buffers, CanvasGroup fades through
 * DOTween, weighted and shuffled random picks, 2D overlap searches, coroutine-driven one-shot
 * sounds, floor names, language choice, and small string, version, HTTP auth and email utilities.
 * Most methods are independent and read only their arguments or scene state. Shared state is
 * limited to the two weakly held scratch buffers and the static direction and default-audio
 * tables.
 */
using UnityEngine;
using System;
using System.Text;
using AsyncOperation = UnityEngine.AsyncOperation;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;

#pragma warning disable 0618

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Derives from UnityEngine.Object so the unqualified Instantiate calls below resolve; every
    /// member is static.
    /// </summary>
    public class CommonHelper : UnityEngine.Object
    {
        /// <summary>
        /// Weak references let the scratch buffers be reclaimed by the garbage collector when no
        /// caller holds them; the getters recreate them on demand.
        /// </summary>
        static System.WeakReference _stringBuilderTemp = null;
        static System.WeakReference _intsTemp = null;
        const string AudioSEPrefabPath = "AudioSE";
        const string AudioUIPrefabPath = "AudioUI";

        /// <summary>
        /// False for a null or inactive object; otherwise the result depends on the stats found on
        /// an EnemyController or PlayerController.
        /// </summary>
        public static bool checkTargetLive(GameObject target)
        {
            var ret = false;
            if (checkActiveTarget(target))
            {
                CommonStats stats = getCommonStats(target);
                ret = CommonStats.checkLive(stats);
            }
            return ret;
        }

        public static bool checkActiveTarget(GameObject target)
        {
            return target != null && target.activeInHierarchy;
        }

        /// <summary>
        /// An enemy counts as in combat whenever it has any target object assigned.
        /// </summary>
        public static bool checkTargetInCombat(EnemyController ec)
        {
            return ec.targetGameObject != null;
        }

        public static bool checkEnemy(GameObject target)
        {
            return (target.tag == "Enemy");
        }

        public static bool checkNPC(GameObject target)
        {
            return (target.tag == "NPC");
        }

        public static int getPlayerLayer()
        {
            return LayerMask.NameToLayer("Player");
        }

        /// <summary>
        /// Each mask helper ORs its layer bits into the given mask and returns it, so calls can be
        /// chained, e.g. getWallLayerMask(getPlayerLayerMask(0)).
        /// </summary>
        public static int getPlayerLayerMask(int mask)
        {
            mask |= 1 << getPlayerLayer();
            return mask;
        }

        public static int getCharacterLayer()
        {
            return LayerMask.NameToLayer("Character");
        }

        public static int getCharacterLayerMask(int mask)
        {
            mask |= 1 << getCharacterLayer();
            return mask;
        }

        public static int getTreasuryBoxLayerMask(int mask)
        {
            mask |= 1 << LayerMask.NameToLayer("TreasuryBox");
            return mask;
        }

        public static int getUILayerMask(int mask)
        {
            mask |= 1 << LayerMask.NameToLayer("UI");
            return mask;
        }

        public static int getWallLayerMask(int mask)
        {
            mask |= 1 << LayerMask.NameToLayer("Wall");
            mask |= 1 << LayerMask.NameToLayer("DynamicWall");
            return mask;
        }

        /// <summary>
        /// Sets z to y divided by the stage height, so depth follows vertical position and objects
        /// lower on the stage get a smaller z.
        /// </summary>
        public static void set25D(Transform transform)
        {
            transform.position =
                new Vector3(transform.position.x, transform.position.y,
                    transform.position.y / Universe.instance.stageSize.y);
        }

        /// <summary>
        /// True when the layer's bit is set in the mask, e.g. layer 3 with mask 0b1000 gives 8 &gt;
        /// 0.
        /// </summary>
        public static bool checkTargetLayer(int layer, int mask)
        {
            return ((1 << layer) & mask) > 0;
        }

        public static bool checkTargetLayer(int layer, LayerMask targetLayers)
        {
            return ((1 << layer) & targetLayers) > 0;
        }

        /// <summary>
        /// An EnemyController is checked first; a PlayerController is used only when none exists,
        /// and null is returned when neither is present.
        /// </summary>
        public static CommonStats getCommonStats(GameObject target)
        {
            CommonStats stats = null;
            EnemyController ec = target.GetComponent<EnemyController>();
            if (ec != null)
            {
                stats = ec.stats;
            }
            else
            {
                PlayerController pc = target.GetComponent<PlayerController>();
                if (pc != null)
                {
                    stats = pc.stats;
                }
            }
            return stats;
        }

        public static GameObject AddChildObject(Transform parent, string name)
        {
            var go = new GameObject(name);

            // SetParent keeps world placement, so the local transform is reset afterwards to sit
            // exactly at the parent's origin with unit scale.
            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            return go;
        }

        public static Component AddChildObjectWithComponent(Transform parent, string name, Type compo)
        {
            GameObject g = AddChildObject(parent, name);
            return g.AddComponent(compo);
        }

        /// <summary>
        /// The component is added in the GameObject constructor, so it exists before the object is
        /// parented.
        /// </summary>
        public static T AddChildObjectWithComponent<T>(Transform parent, string name)
        {
            GameObject go = new GameObject(name, typeof(T));

            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            return go.GetComponent<T>();
        }

        public static void AllDestroyChilds(Transform target)
        {
            // Destroy is deferred until the end of the frame, so children stay enumerable while
            // this loop runs and are still present until then.
            foreach (Transform trs in target)
            {
                UnityEngine.Object.Destroy(trs.gameObject);
            }
        }

        public static void AllDestroyChilds(Transform target, Transform ignore)
        {
            foreach (Transform trs in target)
            {
                if (trs != ignore)
                {
                    UnityEngine.Object.Destroy(trs.gameObject);
                }
            }
        }

        /// <summary>
        /// Returns one shared builder, emptied on every call, so a caller must finish with the text
        /// before any other code calls this again. The initial capacity is 250 characters.
        /// </summary>
        public static System.Text.StringBuilder getStringBuilderTemp()
        {
            System.Text.StringBuilder stringBuilder;
            if (_stringBuilderTemp == null)
            {
                stringBuilder = new System.Text.StringBuilder(250);
                _stringBuilderTemp = new System.WeakReference(stringBuilder);
            }
            else if (_stringBuilderTemp.Target == null)
            {
                stringBuilder = new System.Text.StringBuilder(250);
                _stringBuilderTemp.Target = stringBuilder;
            }
            else
            {
                stringBuilder = _stringBuilderTemp.Target as System.Text.StringBuilder;
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Length = 0;
                }
            }
            return stringBuilder;
        }

        /// <summary>
        /// Strips one quote from each end, e.g. "\"abc\"" becomes "abc". A lone quote character
        /// matches both checks, and Math.Max clamps the length to 0, so the result is empty.
        /// </summary>
        public static String trimStartEndDoublequote(String s)
        {
            if (stringStartsWith(s, "\"") && stringEndsWith(s, "\""))
            {
                s = s.Substring(1, Math.Max(s.Length - 2, 0));
            }
            return s;
        }

        /// <summary>
        /// Same pattern as getStringBuilderTemp: one shared list, cleared before it is handed out.
        /// </summary>
        public static List<int> getIntsTemp()
        {
            List<int> intsTemp;
            if (_intsTemp == null)
            {
                intsTemp = new List<int>();
                _intsTemp = new System.WeakReference(intsTemp);
            }
            else if (_intsTemp.Target == null)
            {
                intsTemp = new List<int>();
                _intsTemp.Target = intsTemp;
            }
            else
            {
                intsTemp = _intsTemp.Target as List<int>;
                if (intsTemp.Count > 0)
                {
                    intsTemp.Clear();
                }
            }
            return intsTemp;
        }

        /// <summary>
        /// Clears the mask's bits from itemType, e.g. 0b0110 with mask 0b0010 gives 0b0100.
        /// </summary>
        public static ItemType itemTypeMask(ItemType itemType, ItemType mask)
        {
            return (ItemType)((int)itemType & ~(int)mask);
        }

        /// <summary>
        /// True when the two flag sets share at least one bit.
        /// </summary>
        public static bool checkItemType(ItemType targetItemType, ItemType checkType)
        {
            return (targetItemType & checkType) > 0;
        }

        public static Tweener canvasGroupFader(CanvasGroup target, bool isIn, float time, Ease ease)
        {
            return canvasGroupFader(target, isIn, isIn, isIn, time, ease);
        }

        /// <summary>
        /// The raycast and interactable flags change at once, so a fade-out stops input immediately
        /// rather than when the alpha reaches 0.
        /// </summary>
        public static Tweener canvasGroupFader(CanvasGroup target, bool blocksRaycasts, bool interactable, bool isIn,
            float time, Ease ease)
        {
            target.blocksRaycasts = blocksRaycasts;
            target.interactable = interactable;
            return target.DOFade(isIn ? 1 : 0, time).SetEase(ease);
        }

        public static void setEnableCanvasGroup(CanvasGroup canvasGroup, bool isEnable)
        {
            canvasGroup.alpha = isEnable ? 1 : 0;
            setEnableInteractableCanvasGroup(canvasGroup, isEnable);
        }

        public static void setEnableInteractableCanvasGroup(CanvasGroup canvasGroup, bool isEnable)
        {
            canvasGroup.interactable = isEnable;
            canvasGroup.blocksRaycasts = isEnable;
        }

        /// <summary>
        /// Ordinal character-by-character prefix test: true when b is a prefix of a. An empty b
        /// always matches, and a shorter a never matches a longer b.
        /// </summary>
        public static bool stringStartsWith(String a, String b)
        {
            int sLenA = a.Length;
            int sLenB = b.Length;
            int i = 0, j = 0;
            while (i < sLenA && j < sLenB && a[i] == b[j])
            {
                i++;
                j++;
            }
            return j == sLenB && sLenA >= sLenB || i == sLenA && !(sLenB > sLenA);
        }

        /// <summary>
        /// Suffix test that walks both strings from their last character; it mirrors
        /// stringStartsWith.
        /// </summary>
        public static bool stringEndsWith(String a, String b)
        {
            int i = a.Length - 1, j = b.Length - 1;
            while (i >= 0 && j >= 0 && a[i] == b[j])
            {
                i--;
                j--;
            }
            return j < 0 && a.Length >= b.Length || i < 0 && !(b.Length > a.Length);
        }

        /// <summary>
        /// Null and empty entries are skipped, and a comma is written only once something follows
        /// the opening bracket. For example, {"a", "", "b"} gives ["a","b"], and a null array gives
        /// [].
        /// </summary>
        public static string listConvertToJson(string[] list)
        {
            string ret;
            if (list != null)
            {
                var sb = new System.Text.StringBuilder();
                sb.Append('[');
                foreach (var l in list)
                {
                    if (!string.IsNullOrEmpty(l))
                    {
                        if (sb.Length > 1)
                        {
                            sb.Append(',');
                        }
                        sb.Append('\"');
                        sb.Append(l);
                        sb.Append('\"');
                    }
                }
                sb.Append(']');

                ret = sb.ToString();
            }
            else
            {
                ret = "[]";
            }
            return ret;
        }

        /// <summary>
        /// Returns the first overlapping collider's object whose layer is in the mask, or null when
        /// nothing overlaps.
        /// </summary>
        public static GameObject detectTarget(Vector2 position, float radius, int targetLayerMask)
        {
            GameObject go = null;
            Collider2D[] hits = Physics2D.OverlapCircleAll(position, radius, targetLayerMask);
            for (int i = 0; i < hits.Length; ++i)
            {
                if (checkTargetLayer(hits[i].gameObject.layer, targetLayerMask))
                {
                    go = hits[i].gameObject;
                    break;
                }
            }
            return go;
        }

        /// <summary>
        /// Picks an index with probability proportional to its weight. With weights [3,1], the sum
        /// is 4 and the draw falls in 1..4: values 1–3 select index 0, and 4 becomes 1 after
        /// subtracting 3, which selects index 1. When every weight is 0, the draw is 1, nothing
        /// matches, and -1 is returned.
        /// </summary>
        public static int GetRandomIndex(WithWeightBase[] weightTable)
        {
            int sum = weightTable.Sum(wt => wt.weight);
            int randomValue = UnityEngine.Random.Range(1, sum + 1);
            int index = -1;
            for (int i = 0; i < weightTable.Length; ++i)
            {
                if (weightTable[i].weight >= randomValue)
                {
                    index = i;
                    break;
                }
                randomValue -= weightTable[i].weight;
            }
            return index;
        }

        /// <summary>
        /// Swaps each slot with a random slot from the whole array, in place.
        /// </summary>
        public static void Shuffle(GameObject[] deck)
        {
            for (int i = 0; i < deck.Length; i++)
            {
                GameObject temp = deck[i];
                int randomIndex = UnityEngine.Random.Range(0, deck.Length);
                deck[i] = deck[randomIndex];
                deck[randomIndex] = temp;
            }
        }

        public static void Shuffle(Transform[] deck)
        {
            for (int i = 0; i < deck.Length; i++)
            {
                Transform temp = deck[i];
                int randomIndex = UnityEngine.Random.Range(0, deck.Length);
                deck[i] = deck[randomIndex];
                deck[randomIndex] = temp;
            }
        }

        /// <summary>
        /// Eight candidate directions around a point, with the vertical parts halved before
        /// normalizing.
        /// </summary>
        static Vector2[] aroundDirs = new Vector2[]
        {
            new Vector2(-1f, 0.5f).normalized,
            new Vector2(0f, 0.5f).normalized,
            new Vector2(1f, 0.5f).normalized,
            new Vector2(1f, 0f).normalized,
            new Vector2(1f, -0.5f).normalized,
            new Vector2(0f, -0.5f).normalized,
            new Vector2(-1f, -0.5f).normalized,
            new Vector2(-1f, 0f).normalized
        };

        public static Vector2 findSpaceAround(Vector2 position, float aroundRadius, float spaceRadius,
            int targetLayerMask)
        {
            // The directions are reordered randomly on each call, so repeated searches don't
            // always favour the same side.
            Vector2[] shuffledArray = aroundDirs.OrderBy(i => UnityEngine.Random.value).ToArray();
            for (int i = 0; i < shuffledArray.Length; ++i)
            {
                Vector2 posCheck = position + shuffledArray[i] * aroundRadius;
                Collider2D[] hits = Physics2D.OverlapCircleAll(posCheck, spaceRadius, targetLayerMask);
                if (hits.Length == 0)
                {
                    // Returns the first candidate point at aroundRadius whose spaceRadius circle
                    // touches no collider in the mask; if all eight are blocked, the original
                    // position is returned.
                    return posCheck;
                }
            }
            return position;
        }

        /// <summary>
        /// Default sounds use a fixed volume of 0.8 and a pitch of 1, since min equals max.
        /// </summary>
        static MinMaxFloat defaultSERandomVolume = new MinMaxFloat(0.8f, 0.8f);
        static MinMaxFloat defaultSERandomPitch = new MinMaxFloat(1f, 1f);

        public static IEnumerator audioSEPlayOneShot(AudioClip clip, Transform owner)
        {
            yield return audioPlayOneShot(clip, defaultSERandomVolume, defaultSERandomPitch, owner, AudioSEPrefabPath);
        }

        public static IEnumerator audioSEPlayOneShot(AudioClipDataSet clipData, Transform owner)
        {
            yield return audioPlayOneShot(clipData.clip, clipData.randomVolume, clipData.randomPitch, owner,
                AudioSEPrefabPath);
        }

        public static IEnumerator audioUIPlayOneShot(AudioClip clip, Transform owner)
        {
            yield return audioPlayOneShot(clip, defaultSERandomVolume, defaultSERandomPitch, owner, AudioUIPrefabPath);
        }

        /// <summary>
        /// A coroutine: it loads the audio prefab from Resources asynchronously and yields one
        /// frame at a time until loading finishes. It does nothing if the clip or owner is null.
        /// </summary>
        public static IEnumerator audioPlayOneShot(AudioClip clip, MinMaxFloat randomVolume, MinMaxFloat randomPitch,
            Transform owner, string prefabPath)
        {
            if (clip != null && owner != null)
            {
                ResourceRequest hLoad = Resources.LoadAsync<GameObject>(prefabPath);
                while (!hLoad.isDone)
                {
                    yield return null;
                }
                // The owner may have been destroyed during the load, so it is checked again before
                // spawning.
                if (owner != null)
                {
                    GameObject AudioSEPrefab = hLoad.asset as GameObject;
                    // The prefab is created at the owner's position, then moved to the owner's
                    // parent with its world position kept, so destroying the owner doesn't cut off
                    // the sound.
                    AudioSEPrefab = Instantiate(AudioSEPrefab, owner, false);
                    AudioSEPrefab.transform.SetParent(owner.parent);
                    AudioSource source = AudioSEPrefab.GetComponent<AudioSource>();
                    // Volume and pitch are drawn independently from their min–max ranges on each
                    // play.
                    source.volume = UnityEngine.Random.Range(randomVolume.min, randomVolume.max);
                    source.pitch = UnityEngine.Random.Range(randomPitch.min, randomPitch.max);
                    source.PlayOneShot(clip);
                }
            }
        }

        /// <summary>
        /// progress is written to the Image fill amount (0–1); hiding sets the fill to 0 and leaves
        /// the object and its position alone.
        /// </summary>
        public static void updateHoldPointer(Image holdPointer, bool visible, Vector2 position, float progress)
        {
            if (visible)
            {
                holdPointer.fillAmount = progress;
                RectTransform rect = holdPointer.transform as RectTransform;
                rect.position = position;
            }
            else
            {
                holdPointer.fillAmount = 0f;
            }
        }

        public static void updateHoldPointer(Image holdPointer, RectTransform rectTransform, Vector2 pos, bool visible,
            float progress)
        {
            Vector3 worldPoint;
            // The null camera converts the screen point for an overlay canvas before delegating to
            // the other overload.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, pos, null, out worldPoint);
            updateHoldPointer(holdPointer, visible, worldPoint, progress);
        }

        /// <summary>
        /// A RIP flag overrides the class choice; a class outside the three cases leaves the result
        /// null.
        /// </summary>
        public static GameObject setCharacterPrefab(Universe.PlayerClass playerClass, Transform parent, bool isRIP,
            GameObject swordCharacterPrefabs, GameObject axeCharacterPrefabs, GameObject daggerCharacterPrefabs,
            GameObject RIPPrefab)
        {
            GameObject go = null;
            if (isRIP)
            {
                go = Instantiate(RIPPrefab, parent);
                go.name = "RIPPreview";
            }
            else
            {
                switch (playerClass)
                {
                    case Universe.PlayerClass.Sword:
                        go = Instantiate(swordCharacterPrefabs, parent);
                        go.name = "SwordMasterPreview";
                        break;

                    case Universe.PlayerClass.Axe:
                        go = Instantiate(axeCharacterPrefabs, parent);
                        go.name = "AxeMasterPreview";
                        break;

                    case Universe.PlayerClass.Dagger:
                        go = Instantiate(daggerCharacterPrefabs, parent);
                        go.name = "DaggerMasterPreview";
                        break;
                }
            }
            return go;
        }

        /// <summary> Make the floor name from id. </summary>
        public static string makeFloorName(string id)
        {
            string floorName = string.Empty;
            if (FloorNameDefine.names.ContainsKey(id))
            {
                string strNum;

                // The absolute floor number is padded to two digits, e.g. 3 gives "03" and -2
                // gives "02".
                strNum = Mathf.Abs(FloorNameDefine.names[id].number).ToString("00");

                if (FloorNameDefine.names[id].number > 0)
                {
                    // A positive number gets an "F" suffix, except floor 1 under any id other than
                    // "floor01". So number 3 gives "03F", and number 1 under another id gives
                    // "01".
                    if (FloorNameDefine.names[id].number != 1 || id == "floor01")
                    {
                        strNum += "F";
                    }
                }
                else if (FloorNameDefine.names[id].number < 0)
                {
                    // Negative numbers become basement labels, e.g. -2 gives "B02". A zero number
                    // drops the number entirely, which leaves a leading space before the name.
                    strNum = "B" + strNum;
                }
                else
                {
                    strNum = string.Empty;
                }

                floorName = strNum + " " + getFloorName(id);
            }
            // An unknown id returns an empty string.
            return floorName;
        }

        /// <summary> Get the floor name that matches the language setting. </summary>
        public static string getFloorName(string id)
        {
            var name = string.Empty;

            // Japanese uses the jp text; every other language falls back to the en text.
            switch (Universe.Language)
            {
                case SystemLanguage.Japanese:
                    name = FloorNameDefine.names[id].jp;
                    break;

                default:
                    name = FloorNameDefine.names[id].en;
                    break;
            }
            return name;
        }

        /// <summary>
        /// Select the language of mode auto conforming to the system language.
        /// </summary>
        /// <returns>The language select.</returns>
        public static SystemLanguage autoLanguageSelect()
        {
            SystemLanguage language;
            // Nine supported system languages map to themselves; any other falls back to English.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Polish:
                    language = SystemLanguage.Polish;
                    break;

                case SystemLanguage.Portuguese:
                    language = SystemLanguage.Portuguese;
                    break;

                case SystemLanguage.Russian:
                    language = SystemLanguage.Russian;
                    break;

                case SystemLanguage.Spanish:
                    language = SystemLanguage.Spanish;
                    break;

                case SystemLanguage.French:
                    language = SystemLanguage.French;
                    break;

                case SystemLanguage.German:
                    language = SystemLanguage.German;
                    break;

                case SystemLanguage.ChineseSimplified:
                    language = SystemLanguage.ChineseSimplified;
                    break;

                case SystemLanguage.ChineseTraditional:
                    language = SystemLanguage.ChineseTraditional;
                    break;

                case SystemLanguage.Japanese:
                    language = SystemLanguage.Japanese;
                    break;

                default:
                    language = SystemLanguage.English;
                    break;
            }
            return language;
        }

        /// <summary> set the point of the RectTransoform (Radiation direction).</summary>
        /// <param name="trs">RectTransform</param>
        /// <param name="left">LEFT</param>
        /// <param name="bottom">BOTTOM</param>
        /// <param name="right">RIGHT</param>
        /// <param name="top">TOP</param>
        public static void setRectTransformRect(RectTransform trs, float left, float top, float right, float bottom)
        {
            // Values are insets from the parent's edges in the order left, top, right, bottom.
            // offsetMax is negated so positive right and top values move inward.
            trs.offsetMin = new Vector2(left, bottom);
            trs.offsetMax = new Vector2(-right, -top);
        }

        /// <summary> Get the RectTransform. </summary>
        public static void getRectTransformRect(RectTransform trs, out float left, out float top, out float right,
            out float bottom)
        {
            // The inverse of setRectTransformRect, with the max offsets negated back into positive
            // insets.
            left = trs.offsetMin.x;
            bottom = trs.offsetMin.y;

            right = -trs.offsetMax.x;
            top = -trs.offsetMax.y;
        }

        /// <summary>
        /// Returns the difference of the first differing numeric component, e.g. "1.2.10" vs
        /// "1.3.0" gives 2 - 3 = -1. It returns 0 when the versions are equal, when either is
        /// empty, or when the component counts differ. int.Parse throws on a non-numeric component.
        /// </summary>
        public static int compareVersionNumber(string versionA, string versionB)
        {
            if (!string.IsNullOrEmpty(versionA) && !string.IsNullOrEmpty(versionB))
            {
                var splitA = versionA.Split('.');
                var splitB = versionB.Split('.');
                if (splitA.Length > 0 && splitA.Length == splitB.Length)
                {
                    for (int i = 0; i < splitA.Length; ++i)
                    {
                        int vA = int.Parse(splitA[i]);
                        int vB = int.Parse(splitB[i]);
                        if (vA != vB)
                        {
                            return vA - vB;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds an HTTP Basic Authorization header value: "user:pass" encoded as ISO-8859-1
        /// bytes, then Base64, prefixed with "Basic ".
        /// </summary>
        public static string createHTTPBaseAuthenticate(string username, string password)
        {
            string output = username + ":" + password;
            output = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(output));
            output = "Basic " + output;
            return output;
        }

        /// <summary>
        /// The parsed address must equal the input exactly, so inputs with a display name or
        /// surrounding text fail. Null or malformed input throws inside MailAddress and is reported
        /// as false.
        /// </summary>
        public static bool isValidEmail(string email)
        {
            bool ret = false;
            try
            {
                System.Net.Mail.MailAddress addr = new System.Net.Mail.MailAddress(email);
                ret = (addr.Address == email);
            }
            catch
            {
                ret = false;
            }
            return ret;
        }
    }
}
