/*
 * Builds recruit preview entries from a list of cortege type ids. Repeated ids are dropped. Each
 * id's quality, category, rarity and epoch come from CortegeProperty, and its name comes from
 * CommonUtil. Entries are grouped by epoch, and each group is then ordered with
 * ComparePreviewInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataInterface
{
    public class RecruitPreviewInfo
    {
        public int TypeId;
        public int Quality;
        public int Category;
        public int Rarity;
        public string Name;
    }

    public static class JRecruitPreview
    {
        public static Dictionary<epochStatus, List<RecruitPreviewInfo>> MakePreviewData(List<int> cortegeList)
        {
            var previewMap = new Dictionary<epochStatus, List<RecruitPreviewInfo>>();
            // Keeps only the first occurrence of each type id, so [5, 7, 5] yields two entries.
            var typeIdSet = new HashSet<int>();
            foreach (int typeId in cortegeList)
            {
                // 排除相同的typeId
                if (typeIdSet.Contains(typeId)) continue;
                typeIdSet.Add(typeId);

                var previewInfo = new RecruitPreviewInfo();

                previewInfo.TypeId = typeId;
                var cortegeConfig = CortegeProperty.GetCortegeConfig(previewInfo.TypeId);
                previewInfo.Quality = cortegeConfig.quality;
                previewInfo.Category = cortegeConfig.category;
                previewInfo.Rarity = cortegeConfig.rarity;
                previewInfo.Name = CommonUtil.GetObjectName(eObjectType.Cortege, previewInfo.TypeId);

                // The config's integer epoch is cast straight to epochStatus. Each group list is
                // created on the first entry that falls into it.
                var epoch = (epochStatus)cortegeConfig.epoch;
                if (!previewMap.ContainsKey(epoch))
                {
                    previewMap[epoch] = new List<RecruitPreviewInfo>();
                }

                previewMap[epoch].Add(previewInfo);
            }

            foreach (var previewList in previewMap.Values)
            {
                // Each group list is reordered in place by InsertSort using ComparePreviewInfo.
                previewList.InsertSort(ComparePreviewInfo);
            }

            return previewMap;
        }

        /// <summary>
        /// Orders by rarity descending, then category ascending, then TypeId ascending. Rarity 5
        /// sorts before rarity 3, and at equal rarity category 1 sorts before category 2.
        /// </summary>
        private static int ComparePreviewInfo(RecruitPreviewInfo lhs, RecruitPreviewInfo rhs)
        {
            int result = rhs.Rarity - lhs.Rarity;
            if (result != 0)
            {
                return result;
            }
            result = lhs.Category - rhs.Category;
            if (result != 0)
            {
                return result;
            }
            return lhs.TypeId - rhs.TypeId;
        }
    }
}
