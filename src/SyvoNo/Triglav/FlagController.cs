using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// The flags that script the floors. The saved flags belong to the character and are kept in
    /// CharacterSaveData.flagData; the work flags belong to the floor and are cleared on each floor
    /// load. Flags are handled in rows of 16: FlagController_FlagDataSet.index n means flags n*16
    /// to n*16+15, and floor n owns row n. Every change of the live arrays is told to the
    /// registered listeners (flagCheckerList).
    /// </summary>
    public static class FlagController
    {
        #region TYPES

        /// <summary>
        /// A flag action that FlagController can run (doFlagActionDispatch).
        /// </summary>
        public interface IFlagAction
        {
            void doAction(FlagControllerActionType actionsType);
        }

        /// <summary>
        /// The floors whose clear flag marks an end point of the tower. The value is the floor
        /// number; its flag is the first of the floor's row (floor * 16).
        /// </summary>
        public enum GameEndPointFlag
        {
            TriglavFloor10 = 10,
            TriglavFloor20 = 20,
            TriglavFloor30 = 30,
            TriglavFloor40 = 40,
            TriglavFloor50 = 50,
        }

        /// <summary>
        /// The listeners of the change notice. Each listener is kept once however often it is
        /// added, and one removed during a notice is not called any more.
        /// </summary>
        public class FlagChangeListeners
        {
            private readonly List<MonoBehaviour> owners = new List<MonoBehaviour>();
            private readonly List<Action> callbacks = new List<Action>();

            public void addListener(FlagChecker listener)
            {
                add(listener, listener.onChangeFlags);
            }

            public void addListener(FlagWorkMonitor listener)
            {
                add(listener, listener.onChangeFlags);
            }

            public void removeListener(MonoBehaviour listener)
            {
                int i = owners.IndexOf(listener);
                if (i >= 0)
                {
                    owners.RemoveAt(i);
                    callbacks.RemoveAt(i);
                }
            }

            private void add(MonoBehaviour owner, Action callback)
            {
                if (!owners.Contains(owner))
                {
                    owners.Add(owner);
                    callbacks.Add(callback);
                }
            }

            /// <summary>
            /// Calls every listener; destroyed ones are dropped.
            /// </summary>
            internal void notify()
            {
                MonoBehaviour[] current = owners.ToArray();
                foreach (MonoBehaviour owner in current)
                {
                    int i = owners.IndexOf(owner);
                    if (i < 0)
                    {
                        continue;
                    }
                    if (owner == null)
                    {
                        owners.RemoveAt(i);
                        callbacks.RemoveAt(i);
                        continue;
                    }
                    callbacks[i]();
                }
            }
        }

        #endregion

        #region VARIABLES

        /// <summary>
        /// 8192 flags: flagData holds 8 strings of 1024 flags each.
        /// </summary>
        private const int flagDataLength = 8;
        private const int rowsPerString = 64;
        private const int flagsLength = flagDataLength * rowsPerString * 16;

        /// <summary>
        /// The live character's saved flags.
        /// </summary>
        public static readonly BitArray flags = new BitArray(flagsLength);

        /// <summary>
        /// The work flags of the floor, cleared on each floor load.
        /// </summary>
        public static readonly BitArray flags_work = new BitArray(flagsLength);

        /// <summary>
        /// True once the System scene has started (SystemRoot).
        /// </summary>
        public static bool initialized = false;

        public static readonly FlagChangeListeners flagCheckerList = new FlagChangeListeners();

        #endregion

        #region LISTENERS

        /// <summary>
        /// Registers a work-flag monitor for the change notice; the same entry as
        /// flagCheckerList.addListener, so a monitor registered both ways is told once.
        /// </summary>
        public static void addFlagTrigger(FlagWorkMonitor monitor)
        {
            flagCheckerList.addListener(monitor);
        }

        public static void removeFlagTrigger(FlagWorkMonitor monitor)
        {
            flagCheckerList.removeListener(monitor);
        }

        /// <summary>
        /// Tells the listeners when target is one of the live arrays.
        /// </summary>
        private static void notifyIfLive(BitArray target)
        {
            if (ReferenceEquals(target, flags) || ReferenceEquals(target, flags_work))
            {
                flagCheckerList.notify();
            }
        }

        #endregion

        #region PATTERNS

        /// <summary>
        /// The useBit fields as a 16-bit mask; a pattern reads and writes only these bits.
        /// </summary>
        private static int getUseBits(FlagController_FlagDataSet set)
        {
            return (set.useBit0 ? 1 : 0) | (set.useBit1 ? 2 : 0) | (set.useBit2 ? 4 : 0) | (set.useBit3 ? 8 : 0)
                | (set.useBit4 ? 16 : 0) | (set.useBit5 ? 32 : 0) | (set.useBit6 ? 64 : 0) | (set.useBit7 ? 128 : 0)
                | (set.useBit8 ? 256 : 0) | (set.useBit9 ? 512 : 0) | (set.useBit10 ? 1024 : 0) | (set.useBit11 ? 2048 : 0)
                | (set.useBit12 ? 4096 : 0) | (set.useBit13 ? 8192 : 0) | (set.useBit14 ? 16384 : 0) | (set.useBit15 ? 32768 : 0);
        }

        /// <summary>
        /// The flag fields as a 16-bit value.
        /// </summary>
        private static int getFlagBits(FlagController_FlagDataSet set)
        {
            return (set.flag0 ? 1 : 0) | (set.flag1 ? 2 : 0) | (set.flag2 ? 4 : 0) | (set.flag3 ? 8 : 0)
                | (set.flag4 ? 16 : 0) | (set.flag5 ? 32 : 0) | (set.flag6 ? 64 : 0) | (set.flag7 ? 128 : 0)
                | (set.flag8 ? 256 : 0) | (set.flag9 ? 512 : 0) | (set.flag10 ? 1024 : 0) | (set.flag11 ? 2048 : 0)
                | (set.flag12 ? 4096 : 0) | (set.flag13 ? 8192 : 0) | (set.flag14 ? 16384 : 0) | (set.flag15 ? 32768 : 0);
        }

        /// <summary>
        /// A pattern matches when every used bit equals its flag; one with no used bit matches.
        /// </summary>
        private static bool matchPattern(BitArray target, FlagController_FlagDataSet set)
        {
            int use = getUseBits(set);
            int bits = getFlagBits(set);
            int baseIndex = set.index * 16;
            for (int n = 0; n < 16; n++)
            {
                if ((use & (1 << n)) != 0 && target.Get(baseIndex + n) != ((bits & (1 << n)) != 0))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool matchAll(BitArray target, FlagController_FlagDataSet[] patterns)
        {
            if (patterns != null)
            {
                foreach (FlagController_FlagDataSet set in patterns)
                {
                    if (!matchPattern(target, set))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool matchAny(BitArray target, FlagController_FlagDataSet[] patterns)
        {
            if (patterns != null)
            {
                foreach (FlagController_FlagDataSet set in patterns)
                {
                    if (matchPattern(target, set))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes each used bit of the patterns: flags on are set, flags off are cleared.
        /// </summary>
        public static void SetFlags(BitArray target, FlagController_FlagDataSet[] patterns)
        {
            if (patterns != null)
            {
                foreach (FlagController_FlagDataSet set in patterns)
                {
                    int use = getUseBits(set);
                    int bits = getFlagBits(set);
                    int baseIndex = set.index * 16;
                    for (int n = 0; n < 16; n++)
                    {
                        if ((use & (1 << n)) != 0)
                        {
                            target.Set(baseIndex + n, (bits & (1 << n)) != 0);
                        }
                    }
                }
            }
            notifyIfLive(target);
        }

        /// <summary>
        /// Inverts each used bit of the patterns; the flag fields are not read.
        /// </summary>
        public static void InvertFlags(BitArray target, FlagController_FlagDataSet[] patterns)
        {
            if (patterns != null)
            {
                foreach (FlagController_FlagDataSet set in patterns)
                {
                    int use = getUseBits(set);
                    int baseIndex = set.index * 16;
                    for (int n = 0; n < 16; n++)
                    {
                        if ((use & (1 << n)) != 0)
                        {
                            target.Set(baseIndex + n, !target.Get(baseIndex + n));
                        }
                    }
                }
            }
            notifyIfLive(target);
        }

        /// <summary>
        /// True when every AND pattern matches (saved patterns on flags, work patterns on
        /// flags_work) and, if any OR pattern is given, at least one OR pattern matches.
        /// </summary>
        public static bool CheckFlags(BitArray flags, BitArray flags_work, FlagController_FlagDataSet[] OR_Flags, FlagController_FlagDataSet[] OR_WorkFlags, FlagController_FlagDataSet[] AND_Flags, FlagController_FlagDataSet[] AND_WorkFlags)
        {
            if (!matchAll(flags, AND_Flags) || !matchAll(flags_work, AND_WorkFlags))
            {
                return false;
            }

            bool hasOR = (OR_Flags != null && OR_Flags.Length > 0) || (OR_WorkFlags != null && OR_WorkFlags.Length > 0);
            return !hasOR || matchAny(flags, OR_Flags) || matchAny(flags_work, OR_WorkFlags);
        }

        /// <summary>
        /// True when at least one pattern matches; false for none.
        /// </summary>
        public static bool CheckFlags_OR(BitArray flags, FlagController_FlagDataSet[] patterns)
        {
            return matchAny(flags, patterns);
        }

        #endregion

        #region SINGLE FLAGS

        /// <summary>
        /// A saved flag.
        /// </summary>
        public static bool CheckFlag(int index)
        {
            return flags.Get(index);
        }

        /// <summary>
        /// The end point's flag: the first flag of the floor's row, floor * 16 (floor 10 is 160).
        /// </summary>
        public static bool CheckFlag(GameEndPointFlag endPoint)
        {
            return CheckFlag((int)endPoint * 16);
        }

        /// <summary>
        /// Sets one saved flag.
        /// </summary>
        public static void setByIndex(int index, bool value)
        {
            flags.Set(index, value);
            notifyIfLive(flags);
        }

        /// <summary>
        /// Clears the work flags for the next floor; the saved flags stay.
        /// </summary>
        public static void clearWorkFlags()
        {
            flags_work.SetAll(false);
            notifyIfLive(flags_work);
        }

        #endregion

        #region SAVE DATA

        /// <summary>
        /// Reads flagData into dest. Every bit of dest is cleared first, so nothing is left from
        /// an earlier character when one array is reused. Entry k holds flags k*1024 to
        /// k*1024+1023 as 64 groups of four hex digits, group r being row k*64+r with flag 0 of
        /// the row in the lowest bit (the bits of FlagController_FlagDataSet(index, bits)).
        /// Missing, short or unreadable text reads as flags off.
        /// </summary>
        public static void convertStrToBitArray(string[] flagData, BitArray dest)
        {
            dest.SetAll(false);
            if (flagData != null)
            {
                for (int k = 0; k < flagData.Length && k < flagDataLength; k++)
                {
                    string text = flagData[k];
                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }
                    for (int r = 0; r < rowsPerString && (r + 1) * 4 <= text.Length; r++)
                    {
                        int bits;
                        if (!int.TryParse(text.Substring(r * 4, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bits))
                        {
                            continue;
                        }
                        int baseIndex = (k * rowsPerString + r) * 16;
                        for (int n = 0; n < 16 && baseIndex + n < dest.Length; n++)
                        {
                            dest.Set(baseIndex + n, (bits & (1 << n)) != 0);
                        }
                    }
                }
            }
            notifyIfLive(dest);
        }

        /// <summary>
        /// Writes src as flagData, in the form convertStrToBitArray reads, into the passed
        /// 8-entry array; a missing or wrongly sized array is replaced. Flags past the 8192 that
        /// flagData holds are not written.
        /// </summary>
        public static void convertBitArrayToStr(BitArray src, ref string[] flagData)
        {
            if (flagData == null || flagData.Length != flagDataLength)
            {
                flagData = new string[flagDataLength];
            }

            StringBuilder sb = new StringBuilder(rowsPerString * 4);
            for (int k = 0; k < flagDataLength; k++)
            {
                sb.Length = 0;
                for (int r = 0; r < rowsPerString; r++)
                {
                    int baseIndex = (k * rowsPerString + r) * 16;
                    int bits = 0;
                    for (int n = 0; n < 16 && baseIndex + n < src.Length; n++)
                    {
                        if (src.Get(baseIndex + n))
                        {
                            bits |= 1 << n;
                        }
                    }
                    sb.Append(bits.ToString("X4", CultureInfo.InvariantCulture));
                }
                flagData[k] = sb.ToString();
            }
        }

        #endregion

        #region TRIGGERS

        /// <summary>
        /// True when the collider's tag is one of tags.
        /// </summary>
        public static bool CompareTags(Collider2D col, string[] tags)
        {
            if (col == null || tags == null)
            {
                return false;
            }
            foreach (string tag in tags)
            {
                if (col.CompareTag(tag))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool CompareTags(Collider2D col, string tag)
        {
            return col != null && col.CompareTag(tag);
        }

        #endregion

        #region INSTANTIATION

        /// <summary>
        /// Spawns the set's prefab under parent; an entry without a prefab spawns nothing.
        /// </summary>
        public static void InstantiationPrefab(FlagController_InstantiationSet set, Transform parent)
        {
            if (set.prefab != null)
            {
                InstantiationPrefab(set.prefab, set.instName, set.position, null, parent, set.worldPositionStays);
            }
        }

        /// <summary>
        /// Spawns prefab under parent and names it instName (the prefab's name when empty).
        /// position is the spawn point: with worldPositionStays its world position is used, else
        /// its local position is taken under parent; null keeps the prefab's own placement, in
        /// world space or local as worldPositionStays says. rotation, when given, lends its world
        /// rotation; null keeps the prefab's.
        /// </summary>
        public static GameObject InstantiationPrefab(GameObject prefab, string instName, Transform position, Transform rotation, Transform parent, bool worldPositionStays)
        {
            GameObject go;
            if (position != null)
            {
                Vector3 point = position.position;
                if (!worldPositionStays)
                {
                    point = parent != null ? parent.TransformPoint(position.localPosition) : position.localPosition;
                }
                go = UnityEngine.Object.Instantiate(prefab, point, rotation != null ? rotation.rotation : prefab.transform.rotation, parent);
            }
            else
            {
                go = UnityEngine.Object.Instantiate(prefab, parent, worldPositionStays);
                if (rotation != null)
                {
                    go.transform.rotation = rotation.rotation;
                }
            }
            go.name = !string.IsNullOrEmpty(instName) ? instName : prefab.name;
            return go;
        }

        /// <summary>
        /// Spawns the set's treasure box at its position (owner when none). A fixed itemID wins;
        /// otherwise the drop lists are rolled, and an empty roll spawns no box.
        /// </summary>
        public static void InstantiationTreasuryBox(FlagController_InstantiationTreasuryBoxSet set, Transform owner)
        {
            string itemID = set.itemID;
            if (string.IsNullOrEmpty(itemID) && set.itemDropper != null)
            {
                itemID = set.itemDropper.doItemRoll();
            }
            if (!string.IsNullOrEmpty(itemID))
            {
                TreasuryBoxController.doInstantiate(itemID, set.position != null ? set.position : owner);
            }
        }

        #endregion

        #region FLAG ACTIONS

        /// <summary>
        /// Fills result with the active IFlagAction components of root and its children; nothing
        /// for no root.
        /// </summary>
        public static void getFlagActions(Transform root, List<IFlagAction> result)
        {
            if (root != null)
            {
                result.AddRange(root.GetComponentsInChildren<IFlagAction>());
            }
        }

        /// <summary>
        /// Runs each action with actionsType; destroyed ones are skipped.
        /// </summary>
        public static void doFlagActionDispatch(List<IFlagAction> actions, FlagControllerActionType actionsType)
        {
            if (actions == null)
            {
                return;
            }
            foreach (IFlagAction action in actions.ToArray())
            {
                UnityEngine.Object unityObject = action as UnityEngine.Object;
                if (action == null || (!ReferenceEquals(unityObject, null) && unityObject == null))
                {
                    continue;
                }
                action.doAction(actionsType);
            }
        }

        #endregion
    }
}
