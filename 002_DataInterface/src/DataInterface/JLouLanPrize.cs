/*
 * Reads rank-reward segments from the loulan_rank_prize JSON array. Each segment holds an order, a
 * begin and end rank, and a list of prizes. GetLouLanPrize copies one segment into a LouLanPrize
 * with PrizeTable entries. The array is fetched from JSONConfigManager on every access, including
 * inside each bounds check.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace DataInterface
{
    public class LouLanPrize
    {
        public int Order;
        public int BeginRank;
        public int EndRank;
        public List<PrizeTable> PrizeList;

        public LouLanPrize()
        {
            PrizeList = new List<PrizeTable>();
        }
    }

    public static class JLouLanPrize
    {
        private static JArray _data { get { return JSONConfigManager.GetArrayConfigData("loulan_rank_prize"); } }

        public static int GetSegmentCount()
        {
            return _data.Count;
        }

        /// <summary>
        /// segment is a 0-based array position. A value at or past the segment count returns null.
        /// </summary>
        public static LouLanPrize GetLouLanPrize(int segment)
        {
            // error
            if (segment >= GetSegmentCount())
            {
                return null;
            }

            var segmentConfig = _data[segment] as JObject;

            var prize = new LouLanPrize();
            prize.Order = (int)segmentConfig["order"];
            prize.BeginRank = (int)segmentConfig["begin_rank"];
            prize.EndRank = (int)segmentConfig["end_rank"];

            var prizeList = segmentConfig["prize_list"] as JArray;
            for (var i = 0; i < prizeList.Count; i++)
            {
                var element = prizeList[i] as JObject;

                var objectType = (int)element["object_type"];
                var attachType = (int)element["attach_type"];
                var attachCount = (int)element["attach_count"];
                var attachLevel = (int)element["attach_level"];

                // The PrizeTable arguments follow the order object_type, attach_type,
                // attach_count, attach_level, and the prizes keep their prize_list order.
                prize.PrizeList.Add(new PrizeTable(objectType, attachType, attachCount, attachLevel));
            }

            return prize;
        }

        /// <summary>
        /// These private helpers return 0, not null, for a segment at or past the count.
        /// </summary>
        private static int GetBeginRank(int segment)
        {
            if (segment >= GetSegmentCount())
            {
                return 0;
            }

            return (int)_data[segment]["begin_rank"];
        }

        private static int GetEndRank(int segment)
        {
            if (segment >= GetSegmentCount())
            {
                return 0;
            }

            return (int)_data[segment]["end_rank"];
        }

        private static int GetPrizeCount(int segment)
        {
            if (segment >= GetSegmentCount())
            {
                return 0;
            }

            // Returns the length of the segment's prize_list array.
            return ((JArray)_data[segment]["prize_list"]).Count;
        }
    }
}
