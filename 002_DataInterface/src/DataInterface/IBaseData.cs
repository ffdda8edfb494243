/*
 * Base class for CSV-backed tables. A subclass registers per-column parsers in _fieldHandleList
 * and then calls Load (one key per row) or LoadEx (two key levels) from its constructor, which
 * fills _dataList with nested Dictionary<int, object> values. The six GetData/GetDataEx overloads
 * walk that nesting one key per level. Each overload first asks BeforeGetData whether the subclass
 * has disabled it through AlloweGetDataMethods. A missing key at any level returns null after a
 * call to Print.Ef, rather than throwing.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

namespace DataInterface
{
    public class IBaseData
    {
        /// <summary>
        /// There is one value per public lookup overload. Each value keys both the permission map
        /// and the signature text in _accessFailTips.
        /// </summary>
        protected enum eGetDataTypes
        {
            NoKey,
            OneKey,
            TwoKey,
            ExNoKey,
            ExOneKey,
            ExTwoKey
        }
        /// <summary>
        /// Every overload starts out allowed; only AlloweGetDataMethods changes these flags.
        /// </summary>
        private Dictionary<eGetDataTypes, bool> _allowedGetDataMethods;
        private static readonly Dictionary<eGetDataTypes, string> _accessFailTips = new Dictionary<eGetDataTypes, string>
        {
            { eGetDataTypes.NoKey, "GetData(int mainIndex)"},
            { eGetDataTypes.OneKey, "GetData(int mainIndex, int mainKey)"},
            { eGetDataTypes.TwoKey, "GetData(int mainIndex, int mainKey, int subKey)"},
            { eGetDataTypes.ExNoKey, "GetDataEx(int mainIndex, int subIndex)"},
            { eGetDataTypes.ExOneKey, "GetDataEx(int mainIndex, int subIndex, int mainKey)"},
            { eGetDataTypes.ExTwoKey, "GetDataEx(int mainIndex, int subIndex, int mainKey, int subKey)"}
        };

        /// <summary>
        /// Holds a separate list of every enum value, so AlloweGetDataMethods can iterate this list
        /// while it writes into _allowedGetDataMethods.
        /// </summary>
        private readonly List<eGetDataTypes> _getMethodTypes = null;

        /// <summary>
        /// For Load, the layout is uid → (column → value). For LoadEx, it is column-0 value →
        /// (column-1 value → (column → value)). Values are raw strings unless a handler returned
        /// something else.
        /// </summary>
        protected Dictionary<int, object> _dataList = new Dictionary<int, object>();
        /// <summary>
        /// Maps a CSV column position to the parser for that column's text; a column without an
        /// entry is stored as its raw string.
        /// </summary>
        protected Dictionary<int, FieldHandle> _fieldHandleList = new Dictionary<int, FieldHandle>();

        protected IBaseData()
        {
            _allowedGetDataMethods = new Dictionary<eGetDataTypes, bool>
            {
                { eGetDataTypes.NoKey, true },
                { eGetDataTypes.OneKey, true },
                { eGetDataTypes.TwoKey, true },
                { eGetDataTypes.ExNoKey, true },
                { eGetDataTypes.ExOneKey, true },
                { eGetDataTypes.ExTwoKey, true }
            };

            _getMethodTypes = new List<eGetDataTypes>(_allowedGetDataMethods.Keys);
        }

        /// <summary>
        /// When the overload is disallowed, this passes its signature text to Print.Ef and returns
        /// false, and the calling lookup then returns null.
        /// </summary>
        private bool BeforeGetData(eGetDataTypes type)
        {
            bool isAllowed = _allowedGetDataMethods[type];
            if (!isAllowed)
            {
                Print.Ef("[{0}] is forbided by sub class, please check the calling of [AlloweGetDataMethods] in the constructor of sub class", _accessFailTips[type]);
            }

            return isAllowed;
        }

        /// <summary>
        /// Works as a whitelist: passing (OneKey, TwoKey) disallows the other four overloads. A
        /// call with no arguments or null returns early and leaves the current flags unchanged, so
        /// it can never disallow everything. Each call replaces any earlier whitelist.
        /// </summary>
        protected void AlloweGetDataMethods(params eGetDataTypes[] types)
        {
            if (types == null || types.Length == 0)
            {
                return;
            }

            foreach (eGetDataTypes type in _getMethodTypes)
            {
                _allowedGetDataMethods[type] = false;
            }

            foreach (eGetDataTypes type in types)
            {
                _allowedGetDataMethods[type] = true;
            }
        }

        /// <summary>
        /// The header line is read first. If the file has no lines at all, the stream is closed and
        /// false is returned. Every later row must split into exactly as many fields as the header
        /// and columnCount, or the load throws. Returns true after the last line.
        /// </summary>
        protected bool Load(string filePath, int columnCount)
        {
            Stream fs_read = ResourceManager.LoadCsv(filePath, false);
            StreamReader sr_read = new StreamReader(fs_read);

            string header = sr_read.ReadLine();
            if (header == null)
            {
                fs_read.Close();
                Print.Ef("Read csv file header failed!");
                return false;
            }
            string[] items_header = header.Split(Constants.COMMA);
            if (items_header.Length <= 0)
            {
                throw new System.Exception("the length of header of cortege_base is empty");
            }

            string strReadLine = sr_read.ReadLine();
            while (strReadLine != null)
            {
                string[] items_content = strReadLine.Split(Constants.COMMA);
                // For example, with columnCount 5 a row of 4 fields throws, and the message is
                // built from the three lengths.
                if (items_content.Length != items_header.Length || items_content.Length != columnCount)
                {
                    string errorTip = CommonUtil.Strcat("header length error:[data_len={0},header_len={1},column_count={2}]", items_content.Length, items_header.Length, columnCount);
                    throw new System.Exception(errorTip);
                }

                // always use field 0 as key
                int uid = System.Convert.ToInt32(items_content[0]);
                Dictionary<int, object> data = new Dictionary<int, object>();
                // The row is registered before its fields are filled. A repeated column-0 key
                // makes Dictionary.Add throw, so each uid must be unique in the file.
                _dataList.Add(uid, data);

                // Column 0 is the key and is not stored in the row, so stored indices equal CSV
                // positions. For example, "101,x,y" gives _dataList[101] = {1:"x",2:"y"}.
                for (int i = 1; i < items_header.Length; i++)
                {
                    if (_fieldHandleList.ContainsKey(i))
                    {
                        FieldHandle wrap = _fieldHandleList[i];
                        string fieldString = items_content[i];
                        // The handler's return value is stored as is, so GetData(uid, i) on a
                        // handled column returns the parsed structure. An exception thrown inside
                        // a handler aborts the whole load.
                        data.Add(i, wrap(fieldString));
                    }
                    else
                    {
                        data.Add(i, items_content[i]);
                    }
                }

                // This can happen only when the header has a single column, because every other
                // column adds exactly one entry.
                if (data.Count == 0)
                {
                    string errorTip = CommonUtil.Strcat("Read empty data from csv field:[mainIndex={0}]", uid);
                    throw new System.Exception(errorTip);
                }

                strReadLine = sr_read.ReadLine();
            }

            fs_read.Close();
            return true;
        }

        /// <summary>
        /// Performs the same file and row-length checks as Load, but stores rows two levels deep.
        /// Column 0 picks the group, column 1 picks the entry inside that group, and the fields
        /// from column 2 onward fill the entry. For example, rows "1,10,a" and "1,11,b" give
        /// _dataList[1] = {10:{2:"a"},11:{2:"b"}}.
        /// </summary>
        protected bool LoadEx(string filePath, int columnCount)
        {
            Stream fs_read = ResourceManager.LoadCsv(filePath, false);
            StreamReader sr_read = new StreamReader(fs_read);

            string header = sr_read.ReadLine();
            if (header == null)
            {
                fs_read.Close();
                Print.Ef("Read csv file header failed!");
                return false;
            }
            string[] items_header = header.Split(Constants.COMMA);
            if (items_header.Length <= 0)
            {
                throw new System.Exception("the length of header of cortege_base is empty");
            }

            string strReadLine = sr_read.ReadLine();
            while (strReadLine != null)
            {
                string[] items_content = strReadLine.Split(Constants.COMMA);
                if (items_content.Length != items_header.Length || items_content.Length != columnCount)
                {
                    string errorTip = CommonUtil.Strcat("header length error:[data_len={0},header_len={1},column_count={2}]", items_content.Length, items_header.Length, columnCount);
                    throw new System.Exception(errorTip);
                }

                // always use field 0 as key
                int fieldIndex = System.Convert.ToInt32(items_content[0]);
                // The group is created on its first row, and later rows with the same column-0
                // value add entries to it.
                if (!_dataList.ContainsKey(fieldIndex))
                {
                    Dictionary<int, object> newMainData = new Dictionary<int, object>();
                    _dataList.Add(fieldIndex, newMainData);
                }

                Dictionary<int, object> data = new Dictionary<int, object>();

                // always use field 1 as key
                int uid = System.Convert.ToInt32(items_content[1]);
                Dictionary<int, object> mainData = _dataList[fieldIndex] as Dictionary<int, object>;
                // A repeated pair of column-0 and column-1 values makes Add throw.
                mainData.Add(uid, data);

                // Handler indices are CSV positions here too, so a handler registered for column 0
                // or 1 is never applied.
                for (int i = 2; i < items_header.Length; i++)
                {
                    if (_fieldHandleList.ContainsKey(i))
                    {
                        FieldHandle wrap = _fieldHandleList[i];
                        string fieldString = items_content[i];
                        data.Add(i, wrap(fieldString));
                    }
                    else
                    {
                        data.Add(i, items_content[i]);
                    }
                }

                // This can happen only when the header has exactly two columns.
                if (data.Count == 0)
                {
                    string errorTip = CommonUtil.Strcat("Read empty data from csv field:[mainIndex={0}]", fieldIndex);
                    throw new System.Exception(errorTip);
                }

                strReadLine = sr_read.ReadLine();
            }

            fs_read.Close();
            return true;
        }

        /// <summary>
        /// Parses "a|b|c|d/e|f|g|h" into {0:{0:a,1:b,2:c,3:d},1:{0:e,...}}, with the inner values
        /// held as ints in Dictionary&lt;int, int&gt;. If any entry does not have exactly four
        /// parts, the whole field becomes null after a call to Print.Pf. An empty field splits into
        /// one empty part, so it also returns null. A non-numeric part makes Convert.ToInt32 throw.
        /// </summary>
        protected Dictionary<int, object> ReadAttachList(string fieldString)
        {
            Dictionary<int, object> dataList = new Dictionary<int, object>();
            string[] items = fieldString.Split(new char[] { '/' });
            for (int i = 0; i < items.Length; i++)
            {
                string[] subItem = items[i].Split(new char[] { '|' });
                if (subItem.Length != 4)
                {
                    Print.Pf("读取奖励数据遇到空数据:[{0}]", subItem.Length);
                    return null;
                }

                Dictionary<int, int> value = new Dictionary<int, int>();
                for (int j = 0; j < subItem.Length; j++)
                {
                    value.Add(j, System.Convert.ToInt32(subItem[j]));
                }

                dataList.Add(i, value);
            }

            return dataList;
        }

        /// <summary>
        /// Returns the same dictionary instance that Load and LoadEx fill.
        /// </summary>
        public Dictionary<int, object> DataList
        {
            get { return _dataList; }
        }

        /// <summary>
        /// Returns the whole row for a Load table, or the whole group for a LoadEx table.
        /// </summary>
        public object GetData(int mainIndex)
        {
            if (!BeforeGetData(eGetDataTypes.NoKey))
            {
                return null;
            }

            if (!_dataList.ContainsKey(mainIndex))
            {
                Print.Ef("主索引数据不存在:[mainKey={0}]", mainIndex);
                return null;
            }

            return _dataList[mainIndex];
        }

        /// <summary>
        /// For a Load table, mainKey is a column position: GetData(101, 2) gives "y" in the Load
        /// example. For a LoadEx table, mainKey selects an entry inside the group.
        /// </summary>
        public object GetData(int mainIndex, int mainKey)
        {
            if (!BeforeGetData(eGetDataTypes.OneKey))
            {
                return null;
            }

            return GetDataInner(mainIndex, mainKey);
        }

        /// <summary>
        /// Returns null after Print.Ef both when mainIndex is absent and when its value is not a
        /// Dictionary&lt;int, object&gt;.
        /// </summary>
        private object GetDataInner(int mainIndex, int mainKey)
        {
            if (!_dataList.ContainsKey(mainIndex))
            {
                Print.Ef("主索引数据不存在:[mainKey={0},mainKey={1}]", mainIndex, mainKey);
                return null;
            }

            Dictionary<int, object> mainData = _dataList[mainIndex] as Dictionary<int, object>;
            if (mainData == null)
            {
                Print.Ef("主索引数据不存在:[mainKey={0},mainKey={1}]", mainIndex, mainKey);
                return null;
            }
            if (!mainData.ContainsKey(mainKey))
            {
                Print.Ef("一级主键数据不存在:[mainIndex={0},mainKey={1}]", mainIndex, mainKey);
                return null;
            }
            return mainData[mainKey];
        }

        /// <summary>
        /// Goes one level deeper: the value at mainKey must itself be a Dictionary&lt;int,
        /// object&gt;, as a parsed column is, and subKey indexes into it.
        /// </summary>
        public object GetData(int mainIndex, int mainKey, int subKey)
        {
            if (!BeforeGetData(eGetDataTypes.TwoKey))
            {
                return null;
            }

            Dictionary<int, object> oneData = GetDataInner(mainIndex, mainKey) as Dictionary<int, object>;
            if (oneData == null)
            {
                Print.Ef("一级主键数据不存在:[mainIndex={0},mainKey={1},subKey={2}]", mainIndex, mainKey, subKey);
                return null;
            }
            if (!oneData.ContainsKey(subKey))
            {
                Print.Ef("二级主键数据不存在:[mainIndex={0},mainKey={1},subKey={2}]", mainIndex, mainKey, subKey);
                return null;
            }
            return oneData[subKey];
        }

        /// <summary>
        /// 搜索扩展表
        /// </summary>
        public object GetDataEx(int mainIndex, int subIndex)
        {
            if (!BeforeGetData(eGetDataTypes.ExNoKey))
            {
                return null;
            }

            // With the LoadEx example, GetDataEx(1, 10) returns {2:"a"}.
            return GetDataExInner(mainIndex, subIndex);
        }

        private object GetDataExInner(int mainIndex, int subIndex)
        {
            if (!_dataList.ContainsKey(mainIndex))
            {
                Print.Ef("主索引数据不存在:[mainIndex={0},subIndex={1}]", mainIndex, subIndex);
                return null;
            }

            Dictionary<int, object> mainData = _dataList[mainIndex] as Dictionary<int, object>;
            if (mainData == null)
            {
                Print.Ef("主索引数据不存在:[mainIndex={0},subIndex={1}]", mainIndex, subIndex);
                return null;
            }
            if (!mainData.ContainsKey(subIndex))
            {
                Print.Ef("次索引数据不存在:[mainIndex={0},subIndex={1}]", mainIndex, subIndex);
                return null;
            }
            return mainData[subIndex];
        }

        public object GetDataEx(int mainIndex, int subIndex, int mainKey)
        {
            if (!BeforeGetData(eGetDataTypes.ExOneKey))
            {
                return null;
            }

            return GetDataExInner(mainIndex, subIndex, mainKey);
        }

        /// <summary>
        /// When the first two levels fail, this returns null without calling Print.Ef again,
        /// because GetDataExInner(mainIndex, subIndex) has already reported a missing key.
        /// </summary>
        private object GetDataExInner(int mainIndex, int subIndex, int mainKey)
        {
            Dictionary<int, object> extData = GetDataExInner(mainIndex, subIndex) as Dictionary<int, object>;
            if (extData == null)
            {
                return null;
            }
            if (!extData.ContainsKey(mainKey))
            {
                Print.Ef("一级主键数据不存在:[mainIndex={0},subIndex={1},mainKey={2}]", mainIndex, subIndex, mainKey);
                return null;
            }
            return extData[mainKey];
        }

        /// <summary>
        /// Walks four levels: group, entry, column, then subKey inside a parsed column value. For
        /// example, GetDataEx(1, 10, 2, 0) requires column 2 to hold a Dictionary&lt;int,
        /// object&gt;.
        /// </summary>
        public object GetDataEx(int mainIndex, int subIndex, int mainKey, int subKey)
        {
            if (!BeforeGetData(eGetDataTypes.ExTwoKey))
            {
                return null;
            }

            Dictionary<int, object> extData = GetDataExInner(mainIndex, subIndex, mainKey) as Dictionary<int, object>;
            if (extData == null)
            {
                return null;
            }
            if (!extData.ContainsKey(subKey))
            {
                Print.Ef("二级主键数据不存在:[mainIndex={0},subIndex={1},mainKey={2},subKey={3}]", mainIndex, subIndex, mainKey, subKey);
                return null;
            }
            return extData[subKey];
        }
    }
}
