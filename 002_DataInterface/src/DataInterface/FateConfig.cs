/*
 * Loads the fate table from a five-column CSV through IBaseData.Load and keeps one shared instance
 * behind Instance. Column 1 becomes a list of two-part entries and column 4 a list of strings;
 * columns 2 and 3 stay raw text. GetIndexList groups row keys by the integer in column 2, building
 * that grouping from the already loaded rows on its first call. The three- and four-argument
 * GetDataEx lookups are hidden here, because this table is loaded with Load and has no second key
 * level.
 */
using System.Collections.Generic;
using System;

namespace DataInterface
{
    public class FateConfig : IBaseData
    {
        private FateConfig()
        {
            // The handlers must be registered before Load runs, because Load checks
            // _fieldHandleList for each column while it reads the rows.
            _fieldHandleList.Add(1, new FieldHandle(ReadFateEffect));
            _fieldHandleList.Add(4, new FieldHandle(ReadTypeList));
            Load("fate//fate_config", 5);
        }

        private static FateConfig instance = null;
        /// <summary>
        /// The first access runs the constructor, which reads the whole CSV. Every later access
        /// returns that same object.
        /// </summary>
        public static FateConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FateConfig();
                }

                return instance;
            }
        }

        /// <summary>
        /// Maps a column-2 value to the keys of the rows that carry it. It stays empty until
        /// GetIndexList first calls LoadPlus.
        /// </summary>
        Dictionary<int, List<int>> _indexList = new Dictionary<int, List<int>>();
        public Dictionary<int, List<int>> IndexList
        {
            get
            {
                return _indexList;
            }
        }

        /// <summary>
        /// The grouping is built only while the map is empty. A column-2 value that no row has
        /// returns null, not an empty list.
        /// </summary>
        public List<int> GetIndexList(int srcTypeId)
        {
            if (_indexList.Count == 0)
            {
                LoadPlus();
            }

            if (!_indexList.ContainsKey(srcTypeId))
                return null;

            return _indexList[srcTypeId];
        }

        #region FieldHandle

        private Dictionary<int, object> ReadFateEffect(string fieldString)
        {
            Dictionary<int, object> dataList = new Dictionary<int, object>();
            // For example, "a|b/c|d" becomes {0:{0:"a",1:"b"},1:{0:"c",1:"d"}}. Every part must
            // contain exactly one '|'; otherwise the exception aborts the whole Load.
            string[] items = fieldString.Split(new char[] { '/' });
            for (int i = 0; i < items.Length; i++)
            {
                string[] subItem = items[i].Split(new char[] { '|' });
                if (subItem.Length != 2)
                {
                    throw new Exception("the length of sub data is not equal to the length of header");
                }

                Dictionary<int, object> value = new Dictionary<int, object>();
                for (int j = 0; j < subItem.Length; j++)
                {
                    value.Add(j, subItem[j]);
                }

                dataList.Add(i, value);
            }

            return dataList;
        }

        private Dictionary<int, object> ReadTypeList(string fieldString)
        {
            // For example, "3|5|9" becomes {0:"3",1:"5",2:"9"}, with every item kept as a string.
            string[] items = fieldString.Split(new char[] { '|' });
            if (items.Length == 0)
            {
                throw new Exception("the length of sub data is not equal to the length of header");
            }

            Dictionary<int, object> value = new Dictionary<int, object>();
            for (int i = 0; i < items.Length; i++)
            {
                value.Add(i, items[i]);
            }

            return value;
        }


        #endregion

        /// <summary>
        /// For example, rows 101 and 102 that both hold "7" in column 2 give _indexList[7] = [101,
        /// 102], in the enumeration order of _dataList. Convert.ToInt32 throws if column 2 is not
        /// an integer.
        /// </summary>
        private void LoadPlus()
        {
            foreach (KeyValuePair<int, object> item in _dataList)
            {
                int curIndex = 2;
                Dictionary<int, object> dic = item.Value as Dictionary<int, object>;
                int srcTypeId = Convert.ToInt32(dic[curIndex]);

                if (_indexList.ContainsKey(srcTypeId))
                    _indexList[srcTypeId].Add(item.Key);
                else
                {
                    List<int> newList = new List<int>();
                    newList.Add(item.Key);
                    _indexList.Add(srcTypeId, newList);
                }
            }
        }

        /// <summary>
        /// Because this method uses new, it hides the base method only for calls made through a
        /// FateConfig reference. A call through an IBaseData reference still runs the base lookup.
        /// This version passes mainIndex to Print.Ef and returns null.
        /// </summary>
        public new object GetDataEx(int mainIndex, int subIndex, int mainKey)
        {
            Print.Ef("Please use GetData() method to get the data:[mainIndex={0}]", mainIndex);
            return null;
        }

        public new object GetDataEx(int mainIndex, int subIndex, int mainKey, int subKey)
        {
            Print.Ef("Please use GetData() method to get the data:[mainIndex={0}]", mainIndex);
            return null;
        }
    }
}
