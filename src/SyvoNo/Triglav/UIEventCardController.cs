/*
 * Decides which event card applies today and shows it as a popup. Awake indexes the enabled events
 * by ID and registers the singleton; under a root named systemroot, Start waits for an initialized
 * PlayerController before showing or hiding the card button. getCurrentEventData prefers a
 * seasonal event for the current game time and falls back to the calendar slot for the day of the
 * month. It then gates the event by floor-clear flags and records the day in the player's save
 * data. doOpen and doClose drive the popup, setEventCradNotification schedules the next seven
 * days' cards as local notifications, and public helpers let other code read or complete the
 * current event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SyvoNo.Triglav {
    public class UIEventCardController : MonoBehaviour {
        [HideInInspector]
        public bool initialized = false;
        [HideInInspector]
        public bool isOpen = false;
        /// <summary>
        /// Makes checkCurrentEventID report a match for any ID.
        /// </summary>
        public bool isDebugForceActiveAllEventCard = false;
        /// <summary>
        /// Skips the floor-clear gate in getCurrentEventData, but only when running in the editor.
        /// </summary>
        public bool isDebugForceBypassClearFloorCheck = false;



        /// <summary>
        /// all has the value 0 and the other members carry their floor number, which the
        /// two-argument checkClearFloor compares with a saved maximum floor.
        /// </summary>
        public enum EventCardClearFloor {
            all,
            clear5 = 5,
            clear10 = 10,
            clear15 = 15,
            clear20 = 20,
            clear25 = 25,
            clear30 = 30,
            clear35 = 35,
            clear40 = 40,
            clear45 = 45,
            clear50 = 50
        }
        [Serializable]
        public class EventCardDataSet {
            public string eventID;
            public EventCardClearFloor clear;
            [Multiline (2)]
            public string floorText;
            public Sprite eventTypeSprite;
            public Sprite targetSprite;
            [Multiline (2)]
            public string description_jp;
            [Multiline (2)]
            public string description_en;
            [Multiline (2)]
            public string description_sp;
            [Multiline (2)]
            public string description_ru;
            [Multiline (2)]
            public string description_fr;
            [Multiline (2)]
            public string description_pl;
            [Multiline (2)]
            public string description_pt;
            [Multiline (2)]
            public string description_de;
            [Multiline (2)]
            public string description_cn_sm;
            [Multiline (2)]
            public string description_cn_td;
            public bool isEnable = true;
        }
        [Serializable]
        public class SeasonalDataSet {
            public string eventID;
            [MinValue (1), MaxValue (12)]
            public int startMonth = 1;
            [MaxValue (31), MinValue (1)]
            public int startDay = 1;
            [MinValue (1), MaxValue (12)]
            public int endMonth = 1;
            [MaxValue (31), MinValue (1)]
            public int endDay = 1;

            /// <summary>
            /// Builds the start at 00:00:00 in dt's year and clamps the day to the month's length.
            /// For example, startMonth 2 with startDay 31 gives 28 February, or the 29th in a leap
            /// year.
            /// </summary>
            private DateTime getStartDT (DateTime now) {
                int maxDay = DateTime.DaysInMonth (now.Year, this.startMonth);
                int day = this.startDay <= maxDay ? this.startDay : maxDay;
                return new DateTime (now.Year, this.startMonth, day, 0, 0, 0);
            }
            /// <summary>
            /// The end bound is set to 23:59:59 so the whole end day falls inside the window; the
            /// day is clamped the same way as the start.
            /// </summary>
            private DateTime getEndDT (DateTime now) {
                int maxDay = DateTime.DaysInMonth (now.Year, this.endMonth);
                int day = this.endDay <= maxDay ? this.endDay : maxDay;
                return new DateTime (now.Year, this.endMonth, day, 23, 59, 59);
            }

            /// <summary>
            /// Tests the window against Gatekeeper's game time.
            /// </summary>
            public bool isSeason {
                get {
                    DateTime dt = Gatekeeper.getTriglavTime ();
                    return this.checkSeason (dt);
                }
            }

            /// <summary>
            /// Both bounds are built in dt's own year, so a window has to start and end within one
            /// calendar year; 20 December to 5 January would never match. An empty eventID never
            /// matches.
            /// </summary>
            public bool checkSeason (DateTime dt) {
                return (!string.IsNullOrEmpty (this.eventID)) && (dt >= getStartDT (dt)) && (dt <= getEndDT (dt));
            }
        }

        /// <summary>
        /// Indexed directly by DateTime.Day (1–31), so the array needs at least 32 slots and slot 0
        /// is never read. Each slot holds an eventID, or stays empty for a day with no event.
        /// </summary>
        public string[] eventsCalender = new string[32];
        public float popupTime = 1.2f;
        public Ease closeEase = Ease.InExpo;
        public float closeTime = 0.2f;

        public Text floorText;
        public Image eventTypeImage;
        public Image targetIconImage;
        public Text description_cnText;
        public string openSEName;
        public Button eventCardButton;
        public EventCardDataSet[] eventData;
        /// <summary>
        /// Enabled events keyed by ID, built in Awake. All lookups go through it, so disabled or
        /// duplicate entries are never returned.
        /// </summary>
        private Dictionary<string, EventCardDataSet> eventDic;
        public SeasonalDataSet[] seasonals;
        /// <summary>
        /// Filtered by the current event ID in getSeasonalItemDropList.
        /// </summary>
        public SeasonalItemDropListSet[] seasonalItemDrops;
        [SerializeField]
        private AnimationCurve popupEase;
        private static UIEventCardController _instance;
        public static UIEventCardController instance { get { return _instance; } }
        /// <summary>
        /// The lookup is filled before the instance is published.
        /// </summary>
        private void Awake () {
            this.initEventDic ();
            _instance = this;
        }

        /// <summary>
        /// Only the copy under a root named systemroot, in any letter case, initializes. It polls
        /// each fixed step until PlayerController exists and reports initialized, because
        /// getCurrentEventData reads the player's save data. Other copies keep initialized false.
        /// </summary>
        private IEnumerator Start () {
            if (this.transform.root.name.ToLower () == "systemroot") {
                while (PlayerController.instance == null || !PlayerController.instance.initialized) {
                    yield return new WaitForFixedUpdate ();
                }

                this.init ();
            }
        }
        /// <summary>
        /// initialized becomes true only after the button state has been refreshed.
        /// </summary>
        private void init () {
            this.updateCurrentEventButton ();
            this.initialized = true;
        }

        /// <summary>
        /// Skips disabled entries and empty IDs; when IDs repeat, the first entry in eventData
        /// wins.
        /// </summary>
        private void initEventDic () {
            this.eventDic = new Dictionary<string, EventCardDataSet> ();
            foreach (EventCardDataSet v in this.eventData) {
                if (v.isEnable && !string.IsNullOrEmpty (v.eventID) && !this.eventDic.ContainsKey (v.eventID)) {
                    this.eventDic.Add (v.eventID, v);
                }
            }
        }

        /// <summary>
        /// Shows the card button only while an event is current. This call also runs the save data
        /// bookkeeping in getCurrentEventData.
        /// </summary>
        public void updateCurrentEventButton () {
            EventCardDataSet eventData = this.getCurrentEventData ();
            this.eventCardButton.gameObject.SetActive (eventData != null);
        }

        /// <summary>
        /// Returns the event to show now, or null, and as a side effect updates the saved event
        /// day. The button refresh, doOpen and getCurrentEventID all go through here, so each of
        /// them can write save data.
        /// </summary>
        private EventCardDataSet getCurrentEventData () {
            bool isDebugForce = this.isDebugForceBypassClearFloorCheck && Application.isEditor;
            EventCardDataSet eventData = null;
            DateTime triglavDT = Gatekeeper.getTriglavTime ();
            // When Gatekeeper rejects the game time, no event is shown and the save data is left
            // unchanged.
            if (Gatekeeper.checkTriglavTime ()) {
                int day = triglavDT.Day;
                //まずは季節限定か
                EventCardDataSet seasonalEvent = this.getSeasonalEvent (triglavDT);
                if (seasonalEvent == null) { //なければその日のイベント
                    seasonalEvent = this.getEvent (day);
                }

                CharacterSaveData chara = PlayerController.instance.getSaveData ();
                // The event stays available unless today's day number has already been recorded
                // and marked complete. Example: lastEventDay 5 with lastEventComplete true hides
                // the card for all of day 5, and on day 6 the check passes again. Only the day of
                // the month is stored and compared.
                if ((chara.lastEventDay == 0) || (chara.lastEventDay != day) || !chara.lastEventComplete) { //イベントを受けた日の前日以前ならイベント発生、または未クリア
                    // A null candidate still enters this block, so the day rollover is recorded
                    // even on days with no event. A candidate blocked by the floor check leaves
                    // the saved day unchanged.
                    if (seasonalEvent == null || isDebugForce || checkClearFloor (seasonalEvent.clear)) { //クリア済みのフロア以下なら発生
                        eventData = seasonalEvent;
                        if (chara.lastEventDay != day) { //記録している日時が違うなら
                            chara.lastEventComplete = false; //リセット
                            chara.lastEventDay = day; //記録
                            PlayerController.instance.getUpdatedSaveData (); //データに反映
                        }
                    }
                }
            }
            return eventData;
        }
        /// <summary>
        /// Reads the calendar slot for the given day of the month and returns its event when that
        /// ID is enabled; an empty or unknown ID gives null.
        /// </summary>
        private EventCardDataSet getEvent (int day) {
            EventCardDataSet eventData = null;
            if (this.eventsCalender.Length > 0) {
                string eventID = this.eventsCalender[day];
                if (!string.IsNullOrEmpty (eventID) && this.eventDic.ContainsKey (eventID)) {
                    eventData = this.eventDic[eventID];
                }
            }
            return eventData;
        }
        /// <summary>
        /// Seasonals are tried in array order, and the first in-window entry whose ID is in the
        /// lookup wins. An in-window entry with a disabled ID falls through to the next one.
        /// </summary>
        private EventCardDataSet getSeasonalEvent (DateTime dt) {
            foreach (SeasonalDataSet v in this.seasonals) {
                if (v.checkSeason (dt)) {
                    string eventID = v.eventID;
                    if (!string.IsNullOrEmpty (eventID) && this.eventDic.ContainsKey (eventID)) {
                        return this.eventDic[eventID];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gates live play on progress flags. Each floor value maps to one fixed flag index passed
        /// to FlagController.CheckFlag, all always passes, and any value outside the enum fails.
        /// </summary>
        private static bool checkClearFloor (EventCardClearFloor clear) {
            bool b = false;
            switch (clear) {
                case EventCardClearFloor.all:
                    b = true;
                    break;
                case EventCardClearFloor.clear5:
                    b = FlagController.CheckFlag (80);
                    break;
                case EventCardClearFloor.clear10:
                    b = FlagController.CheckFlag (160);
                    break;
                case EventCardClearFloor.clear15:
                    b = FlagController.CheckFlag (240);
                    break;
                case EventCardClearFloor.clear20:
                    b = FlagController.CheckFlag (320);
                    break;
                case EventCardClearFloor.clear25:
                    b = FlagController.CheckFlag (400);
                    break;
                case EventCardClearFloor.clear30:
                    b = FlagController.CheckFlag (480);
                    break;
                case EventCardClearFloor.clear35:
                    b = FlagController.CheckFlag (560);
                    break;
                case EventCardClearFloor.clear40:
                    b = FlagController.CheckFlag (640);
                    break;
                case EventCardClearFloor.clear45:
                    b = FlagController.CheckFlag (720);
                    break;
                case EventCardClearFloor.clear50:
                    b = FlagController.CheckFlag (800);
                    break;
                default:
                    b = false;
                    break;
            }
            return b;
        }
        /// <summary>
        /// Numeric variant used for notifications. For example, clear15 (15) passes when floorMax
        /// is 15 or more, and all (0) passes for any non-negative floorMax.
        /// </summary>
        private static bool checkClearFloor (int floorMax, EventCardClearFloor clear) {
            return (int) clear <= floorMax;
        }

        /// <summary>
        /// Picks the description for Universe's current language. An empty string for that
        /// language, or a language not listed here, falls back to description_en, which can itself
        /// be empty.
        /// </summary>
        private static string descriptionSelect (EventCardDataSet eventData) {
            SystemLanguage l = Universe.instance.language;
            string str = string.Empty;
            switch (l) {
                case SystemLanguage.Japanese:
                    str = eventData.description_jp;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;
                case SystemLanguage.English:
                    str = eventData.description_en;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;
                case SystemLanguage.Spanish:
                    str = eventData.description_sp;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;
                case SystemLanguage.Russian:
                    str = eventData.description_ru;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;
                case SystemLanguage.French:
                    str = eventData.description_fr;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;
                case SystemLanguage.Polish:
                    str = eventData.description_pl;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;
                case SystemLanguage.Portuguese:
                    str = eventData.description_pt;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;
                case SystemLanguage.German:
                    str = eventData.description_de;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;

                case SystemLanguage.ChineseSimplified:
                    str = eventData.description_cn_sm;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;

                case SystemLanguage.ChineseTraditional:
                    str = eventData.description_cn_td;
                    if (string.IsNullOrEmpty (str)) {
                        goto default;
                    }
                    break;

                default:
                    str = eventData.description_en;
                    break;
            }
            return str;
        }



        //通知設定をセットする
        public void setEventCradNotification () {
            this.setEventCradNotification (this.eventsCalender, this.eventDic);
        }
        /// <summary>
        /// When notifications are on and the game time is valid, cancels every scheduled
        /// notification and registers one per qualifying day for the next seven days at 05:55.
        /// Repeated calls therefore replace the schedule rather than add to it.
        /// </summary>
        private void setEventCradNotification (string[] eventsCalender, Dictionary<string, EventCardDataSet> eventDic) {
            if (Gatekeeper.loadNotification ()) { //通知オンなら

                DateTime triglavDT = Gatekeeper.getTriglavTime ();
                if (Gatekeeper.checkTriglavTime ()) { //有効な時間なら通知予約開始
                    // The base time is 05:55:00 on today's date and days are added to it below, so
                    // the first notice is tomorrow at 05:55 even when today's 05:55 is still
                    // ahead.
                    DateTime nextnotice = new DateTime (triglavDT.Year, triglavDT.Month, triglavDT.Day, 5, 55, 0);

                    LocalNotificationManager.init ();
                    LocalNotificationManager.CancelAll ();

                    //セーブデータからフロア取る
                    int maxStage;
                    float playTime, lastClearPlayTime;
                    // Future days are gated on this saved maximum floor through the numeric
                    // checkClearFloor, not on live flags.
                    Gatekeeper.getSavedCharactersMaxFloorAndPlaytime (out maxStage, out playTime, out lastClearPlayTime);

                    // Unlike getCurrentEventData, this loop ignores lastEventDay and
                    // lastEventComplete, so a day is scheduled whenever it has an event and the
                    // floor check passes.
                    for (int i = 1; i <= 7; i++) {
                        DateTime setDt = nextnotice.AddDays (i);
                        EventCardDataSet eventData = this.getSeasonalEvent (setDt);
                        //季節限定を条件抜きで採択するかわからないので
                        if (eventData == null) { //なければその日のイベント
                            eventData = this.getEvent (setDt.Day);
                        }

                        //あとはクリアフロア調べて
                        if (eventData != null && checkClearFloor (maxStage, eventData.clear)) {
                            // Delay from now until the notice. Example: at 22:00 on the 10th, i =
                            // 1 gives 05:55 on the 11th, which is 7 h 55 min, or 28500 seconds.
                            var seconds = (int) (setDt - triglavDT).TotalSeconds;
                            string str = descriptionSelect (eventData);
                            LocalNotificationManager.Register (Universe.instance.language, str, seconds);
                        }

                    }
                } else if (!Gatekeeper.loadNotification ()) {
                    LocalNotificationManager.init ();
                    LocalNotificationManager.CancelAll ();
                }

            } else { //通知オフならキャンセルしておく
                LocalNotificationManager.init ();
                LocalNotificationManager.CancelAll ();
            }
        }


        /// <summary>
        /// DOKill(false) stops any running scale tween without completing it. The window then grows
        /// from zero to full size over popupTime along popupEase.
        /// </summary>
        private void tweenPopupWindow () {
            this.transform.DOKill (false);
            this.transform.localScale = new Vector3 (0f, 0f, 0f);
            this.transform.DOScale (1f, this.popupTime).SetEase (this.popupEase);
        }
        /// <summary>
        /// Shrinks the window to zero from its current scale over closeTime with closeEase; the
        /// canvas group itself stays enabled.
        /// </summary>
        private void tweenCloseWindow () {
            this.transform.DOKill (false);
            this.transform.DOScale (0f, this.closeTime).SetEase (this.closeEase);
        }

        /// <summary>
        /// With a current event, fills in the texts and sprites, enables the canvas group, animates
        /// the window in, plays the sound and marks the card open. Without one, it only hides the
        /// button and leaves isOpen unchanged.
        /// </summary>
        public void doOpen () {
            EventCardDataSet eventData = this.getCurrentEventData ();
            if (eventData != null) { //表示するものがあったとき
                //テキストやら画像差し替え
                this.floorText.text = eventData.floorText;
                this.eventTypeImage.sprite = eventData.eventTypeSprite;
                this.targetIconImage.sprite = eventData.targetSprite;
                this.description_cnText.text = descriptionSelect (eventData);

                //開いて
                CanvasGroup canvasGroup = this.GetComponent<CanvasGroup> ();
                CommonHelper.setEnableCanvasGroup (canvasGroup, true);
                tweenPopupWindow ();
                this.eventCardButton.gameObject.SetActive (true);
                this.doOpenSE ();
                this.isOpen = true;
            } else { //なければ閉じておく
                this.eventCardButton.gameObject.SetActive (false);
            }
        }
        public void doClose () {
            CanvasGroup canvasGroup = this.GetComponent<CanvasGroup> ();
            CommonHelper.setEnableInteractableCanvasGroup (canvasGroup, false); //tweenするのでinteractぶつ切りで
            tweenCloseWindow ();
            // Marked closed at once, while the shrink tween is still running.
            this.isOpen = false;
        }
        private void doOpenSE () {
            // Plays nothing when no sound name is set or no UIAudioLibrary instance exists.
            if (!string.IsNullOrEmpty (this.openSEName) && (UIAudioLibrary.instance != null)) {
                UIAudioLibrary.instance.doPlay (this.openSEName);
            }
        }

        //外部処理用
        public string getCurrentEventID () {
            // string.Empty stands for no current event.
            string id = string.Empty;
            EventCardDataSet eventData = this.getCurrentEventData ();
            if (eventData != null) {
                id = eventData.eventID;
            }
            return id;
        }
        public bool checkCurrentEventID (string eventID) {
            // Because no event gives string.Empty, an empty ID matches when nothing is current;
            // the debug flag makes every ID match.
            return this.isDebugForceActiveAllEventCard || (this.getCurrentEventID () == eventID);
        }
        /// <summary>
        /// Requires PlayerController.instance. Marks today's event done in the save data and pushes
        /// the data; getCurrentEventData then returns null until the stored day number changes.
        /// </summary>
        public void doCompleteCurrentEvent () {
            CharacterSaveData chara = PlayerController.instance.getSaveData ();
            chara.lastEventComplete = true;
            PlayerController.instance.getUpdatedSaveData ();
            this.eventCardButton.gameObject.SetActive (false);
        }

        /// <summary>
        /// Returns every drop set whose eventID equals the current event's, in array order, or an
        /// empty list when no event is current. Matching is by ID only, so calendar events can have
        /// drop sets too.
        /// </summary>
        public List<SeasonalItemDropListSet> getSeasonalItemDropList () {
            List<SeasonalItemDropListSet> results = new List<SeasonalItemDropListSet> ();
            string eventID = this.getCurrentEventID ();
            if (!string.IsNullOrEmpty (eventID)) {
                for (int i = 0; i < this.seasonalItemDrops.Length; i++) {
                    if (this.seasonalItemDrops[i].eventID == eventID) {
                        results.Add (this.seasonalItemDrops[i]);
                    }
                }
            }
            return results;
        }
    }
}
