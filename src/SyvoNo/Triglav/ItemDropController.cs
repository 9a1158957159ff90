/*
 * Picks a dropped item by weighted roll over a set of drop lists, falling back to seasonal event
 * lists when the regular roll yields nothing. init must run before dropRoll: it totals the
 * weights, sorts each array by descending weight, and fetches the seasonal lists from
 * UIEventCardController. doItemRoll runs both steps on every call.
 */
using System;
using UnityEngine;

namespace SyvoNo.Triglav
{
    [Serializable]
    public class ItemDropController
    {
        /// <summary> ドロップする物のリスト. </summary>
        public ItemDropListSet[] lists;

        /// <summary>
        /// Sum of the regular list weights, rebuilt by init.
        /// </summary>
        int weightOverall;

        private ItemDropListSet[] seasonalLists;
        int seasonalWeightOverall;

        public void init()
        {
            weightOverall = 0;

            if (lists != null)
            {
                foreach (var l in lists)
                {
                    l.init();
                    weightOverall += l.weight;
                }

                // Sorting heaviest first means the fallback index 0 in dropRollProc is the
                // heaviest list.
                Array.Sort(lists, (a, b) => b.weight - a.weight);
            }

            // Without a UIEventCardController, seasonalLists and their total keep their earlier
            // values.
            if (UIEventCardController.instance != null)
            {
                seasonalWeightOverall = 0;
                var eventList = UIEventCardController.instance.getSeasonalItemDropList();
                if (eventList != null && eventList.Count > 0)
                {
                    seasonalLists = eventList.ToArray();
                    foreach (var sl in seasonalLists)
                    {
                        sl.init();
                        seasonalWeightOverall += sl.weight;
                    }

                    Array.Sort(seasonalLists, (a, b) => b.weight - a.weight);
                }
                else
                    seasonalLists = null;
            }
        }

        /// <summary>
        /// Treats the weights as consecutive segments of 0..weightOverall. With weights 5 and 3, a
        /// draw of 6 skips the first segment (5 &gt; 6 fails, begin becomes 5) and lands in the
        /// second (3 &gt; 1). If no segment matches, index stays 0. Null or empty lists give an
        /// empty string.
        /// </summary>
        private static string dropRollProc(ItemDropListSet[] lists, int weightOverall)
        {
            if (lists != null && lists.Length > 0)
            {
                int index = 0;
                int basePoint = Mathf.FloorToInt(UnityEngine.Random.value * weightOverall);
                int beginPoint = 0;
                for (int i = 0; i < lists.Length; ++i)
                {
                    if (lists[i].weight > basePoint - beginPoint)
                    {
                        index = i;
                        break;
                    }
                    else
                    {
                        beginPoint += lists[i].weight;
                    }
                }
                return lists[index].itemRoll();
            }
            return string.Empty;
        }

        public string dropRoll()
        {
            string ret = string.Empty;
            ret = dropRollProc(lists, weightOverall);
            // The seasonal lists are rolled only when the regular roll returns an empty string.
            if (string.IsNullOrEmpty(ret))
            {
                ret = dropRollProc(seasonalLists, seasonalWeightOverall);
            }
            return ret;
        }

        public string doItemRoll()
        {
            init();
            return dropRoll();
        }
    }
}
