/*
 * Loads game configuration tables from CSV text into static caches that are built on first use and
 * then shared by every caller. Each public property checks its backing field and, when it is null,
 * calls the matching read method. That method fetches the named table through the resource proxy,
 * splits each line on commas, converts the fields into config objects and stores them by id or in
 * file order. The read methods return at once when their cache already exists, so a table is
 * parsed only once until ClearAllConfig nulls every field and the next property access parses the
 * file again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

public static class CsvConfigManager
{
    /// <summary>
    /// Keyed by the typeID taken from whichever column the header marks as typeId; filled by
    /// readCortegeConfig.
    /// </summary>
    static private Dictionary<int, CortegeConfig> _cortegeDict;
    static private Dictionary<int, ItemConfig> _itemDict;
    /// <summary>
    /// The two map caches are filled together by readMapConfig and hold the same MapConfig objects,
    /// the list in file order and the dictionary by id.
    /// </summary>
    static private List<MapConfig> _mapConfigList;
    static private Dictionary<int, MapConfig> _mapConfigDict;
    static private Dictionary<int, TollgateConfig> _tollgateConfigDict;
    static private Dictionary<int, TollgatePrizeConfig> _tollgatePrizeConfigDict;
    /// <summary>
    /// Rows of first_charge_prize_config in file order; for this table the first line is treated as
    /// data, not as a header.
    /// </summary>
    static private List<PrizeTable> _firstChargePrizeConfigList;
    /// <summary>
    /// One entry per raw line of activity_des_config, kept as unparsed text.
    /// </summary>
    static private List<string> _activityDesList;
    static public List<string> ActivityDesList
    {
        get
        {
            // Lazy load: the first access parses the table, and later accesses return the same
            // list instance without touching the file.
            if (_activityDesList == null)
            {
                readActivityDesConfig();
            }
            return _activityDesList;
        }
    }
    static public List<PrizeTable> FirstChargePrizeConfigList
    {
        get
        {
            if (_firstChargePrizeConfigList == null)
            {
                readFirstChargePrizeConfig();
            }
            return _firstChargePrizeConfigList;
        }
    }
    static public Dictionary<int, CortegeConfig> CortegeConfigDict
    {
        get 
        {
            // Callers share one dictionary instance, so anything added to or removed from it is
            // seen by every later reader.
            if (_cortegeDict == null)
            {
                readCortegeConfig();
            }
            return _cortegeDict; 
        }        
    }
    static public Dictionary<int, ItemConfig> ItemConfigDict
    {
        get
        {
            if (_itemDict == null)
            {
                readItemConfig();
            }
            return _itemDict;
        }
    }

    static public List<MapConfig> MapConfigList
    {
        get
        {
            if (_mapConfigList == null)
            {
                readMapConfig();
            }
            return _mapConfigList;
        }
    }

    static public Dictionary<int, MapConfig> MapConfigDict
    {
        get
        {
            // Either map property runs the shared read, which also fills the other map cache.
            if (_mapConfigDict == null)
            {
                readMapConfig();
            }
            return _mapConfigDict;
        }
    }

    static public Dictionary<int, TollgateConfig> TollgateConfigDict
    {
        get
        {
            if (_tollgateConfigDict == null)
            {
                readTollgateConfig();
            }
            return _tollgateConfigDict;
        }
    }

    static public Dictionary<int, TollgatePrizeConfig> TollgatePrizeConfigDict
    {
        get
        {
            if (_tollgatePrizeConfigDict == null)
            {
                readTollgatePrizeConfig();
            }
            return _tollgatePrizeConfigDict;
        }
    }

    //for editor
    static public Stream LoadCsv(string resName, bool IsEncrypt = false)
    {
        // Path.Combine keeps the {0} placeholder intact, so with resName "item_base" the file is
        // dataPath/../Config/csv_config/item_base.csv, one folder above the data path.
        string pathFmt = Path.Combine(Application.dataPath, "../Config/csv_config/{0}.csv");
        string filePath = string.Format(pathFmt, resName);
        // A missing file logs an error and yields null rather than throwing, so callers must check
        // the result before reading.
        if (!File.Exists(filePath))
        {
            Debug.LogError(string.Format("{0} not finde", resName));
            return null;
        }

        // The whole file is read into memory and wrapped in a MemoryStream, so the returned stream
        // holds no open file; the caller closes it when done.
        byte[] buffer = File.ReadAllBytes(filePath);
        MemoryStream ms = new MemoryStream(buffer);
        return ms;
    }

    /// <summary>
    /// 读取活动描述配置表
    /// </summary>
    static public void readActivityDesConfig()
    {
        if (_activityDesList != null)
        {
            return;
        }
        // The list is assigned before the file is read, so the guard above also returns early
        // after an earlier read that threw partway through.
        _activityDesList = new List<string>();
        // The table is fetched through the resource proxy by its name without extension.
        Stream stream = GameScriptProxy.Instance.resourceProxy.LoadCsv("activity_des_config");
        StreamReader sr = new StreamReader(stream);
        string line = sr.ReadLine();
        // Reading stops at end of file or at the first empty line, so lines after a blank one are
        // never loaded.
        while (line != null && line.Length > 0)
        {
            _activityDesList.Add(line);
            line = sr.ReadLine();
        }

        stream.Close();
    }

    /// <summary>
    /// 读取首充奖励配置
    /// </summary>
    static public void readFirstChargePrizeConfig()
    {
        if (_firstChargePrizeConfigList != null)
        {
            return;
        }
        _firstChargePrizeConfigList = new List<PrizeTable>();
        Stream stream = GameScriptProxy.Instance.resourceProxy.LoadCsv("first_charge_prize_config");
        StreamReader sr = new StreamReader(stream);
        // Every line up to the first empty one is a data row with at least three integer fields;
        // "1,1002,5" gives one PrizeTable with objectType 1, attachType 1002 and attachCount 5,
        // and extra fields are ignored.
        string line = sr.ReadLine();
        while (line != null && line.Length > 0)
        {
            string[] props = line.Split(',');
            PrizeTable prop = new PrizeTable();
            // A non-numeric or missing field makes Convert.ToInt32 throw, or the index throws, and
            // the load stops there.
            prop.objectType = Convert.ToInt32(props[0]);
            prop.attachType = Convert.ToInt32(props[1]);
            prop.attachCount = Convert.ToInt32(props[2]);

            _firstChargePrizeConfigList.Add(prop);
            line = sr.ReadLine();
        }

        stream.Close();
    }

    /// <summary>
    /// 读取副本怪物首次击杀配置
    /// </summary>
    static public void readTollgatePrizeConfig()
    {
        if (_tollgatePrizeConfigDict != null)
        {
            return;
        }
        _tollgatePrizeConfigDict = new Dictionary<int, TollgatePrizeConfig>();
        Stream stream = GameScriptProxy.Instance.resourceProxy.LoadCsv("tollgate_monster_prize_config");
        StreamReader sr = new StreamReader(stream);

        // The first line is a header and only its presence is checked; an empty file leaves an
        // empty dictionary.
        string line = sr.ReadLine();
        if (line != null)
        {
            string[] headers = line.Split(',');
            if (headers.Length <= 0)
            {
                throw new Exception("the length of header of tollgate_monster_prize_config is empty");
            }

            // Rows are read to end of file; unlike the activity and first-charge tables, an empty
            // line does not stop the loop but is parsed as a row, and its empty id fails
            // conversion.
            line = sr.ReadLine();
            while (line != null)
            {
                string[] props = line.Split(',');

                TollgatePrizeConfig prop = new TollgatePrizeConfig();
                // Column 0 is the tollgate id; Dictionary.Add throws if an id repeats.
                prop.id = Convert.ToInt32(props[0]);
                prop.allPrizeList = new List<List<PrizeConfig>>();
                // Columns 1 to 3 hold up to three prize tiers; a row with fewer columns skips the
                // missing tiers without error.
                for (int i = 0; i < 3; i++)
                {
                    List<PrizeConfig> tierPrizes = new List<PrizeConfig>();
                    if ((i + 1) < props.Length)
                    {
                        string prizeStr = props[i + 1];
                        if (prizeStr.Length > 0)
                        {
                            // A tier is a '/'-separated list of objectType|attachType|attachCount
                            // entries. Within one tier the first entry for a given attachType
                            // wins: "1|5|10/1|5|20/2|6|1" yields (1,5,10) and (2,6,1).
                            string[] thePrizeArray = prizeStr.Split('/');
                            Dictionary<int, PrizeConfig> theDict = new Dictionary<int, PrizeConfig>();
                            for (int j = 0; j < thePrizeArray.Length; j++)
                            {
                                string[] m_prop = thePrizeArray[j].Split('|');
                                int attachType = Convert.ToInt32(m_prop[1]);
                                int attachCount = Convert.ToInt32(m_prop[2]);
                                if (!theDict.ContainsKey(attachType))
                                {
                                    PrizeConfig prizeCfg = new PrizeConfig();
                                    prizeCfg.objectType = Convert.ToInt32(m_prop[0]);
                                    prizeCfg.attachType = attachType;
                                    prizeCfg.attachCount = attachCount;
                                    tierPrizes.Add(prizeCfg);
                                    theDict.Add(attachType, prizeCfg);
                                }
                            }

                            // Only non-empty tier columns add a list, so allPrizeList holds zero
                            // to three lists in column order, and an empty middle column moves the
                            // later tier down one index.
                            prop.allPrizeList.Add(tierPrizes);
                        }
                    }
                }
                _tollgatePrizeConfigDict.Add(prop.id, prop);
                line = sr.ReadLine();
            }
        }
        stream.Close();
    }

    /// <summary>
    /// 读取副本基础配置
    /// </summary>
    static public void readTollgateConfig()
    {
        if (_tollgateConfigDict != null)
        {
            return;
        }

        // As in the other readers, the dictionary exists before parsing, so an exception midway
        // leaves a partly filled cache that later calls return as is.
        _tollgateConfigDict = new Dictionary<int, TollgateConfig>();
        Stream stream = GameScriptProxy.Instance.resourceProxy.LoadCsv("tollgate_base_config");
        StreamReader sr = new StreamReader(stream);

        string line = sr.ReadLine();
        if (line != null)
        {
            // The header row is skipped after a presence check; its cell text is not used to
            // locate columns.
            string[] headers = line.Split(',');
            if (headers.Length <= 0)
            {
                throw new Exception("the length of header of cortege_base is empty");
            }

            line = sr.ReadLine();
            while (line != null)
            {
                string[] props = line.Split(',');

                TollgateConfig prop = new TollgateConfig();
                // Fields are read by fixed position up to index 13, so every data row needs at
                // least 14 columns; columns 7, 8 and 11 are not read.
                prop.id = Convert.ToInt32(props[0]);
                prop.mapID = Convert.ToInt32(props[1]);
                prop.difficultyType = Convert.ToInt32(props[2]);
                prop.bossType = Convert.ToInt32(props[3]);
                prop.levelLimit = Convert.ToInt32(props[4]);
                prop.fightLimit = Convert.ToInt32(props[5]);
                prop.strenthConsume = Convert.ToInt32(props[6]);
                prop.silver = Convert.ToInt32(props[9]);
                prop.monsterCaptain = Convert.ToInt32(props[10]);
                prop.backgroundID = Convert.ToInt32(props[12]);
                // sceneName keeps the raw text of column 13, without trimming.
                prop.sceneName = props[13];
                // A repeated id keeps the first row and drops the later one without logging,
                // unlike cortege and item rows, which log an error.
                if (!_tollgateConfigDict.ContainsKey(prop.id))
                {
                    _tollgateConfigDict.Add(prop.id, prop);
                }
                line = sr.ReadLine();
            }
        }
        stream.Close();
    }

    static public void readCortegeConfig()
    {
        if (_cortegeDict != null)
        {
            return;
        }

        _cortegeDict = new Dictionary<int, CortegeConfig>();
        Stream stream = GameScriptProxy.Instance.resourceProxy.LoadCsv("cortege_base");
        StreamReader sr = new StreamReader(stream);

        string line = sr.ReadLine();
        if (line != null)
        {
            // Unlike the other tables, this header carries data: each cell is an integer naming
            // the cortegePropertyDef its column holds, so columns may appear in any order.
            string[] headers = line.Split(',');
            if (headers.Length <= 0)
            {
                throw new System.Exception("the length of header of cortege_base is empty");
            }

            line = sr.ReadLine();
            // Maps column index to property; it is built once from the header and reused for every
            // row.
            cortegePropertyDef[] defArray = new cortegePropertyDef[headers.Length];

            //读取cortegeProperty的定义顺序
            for (int i = 0; i < headers.Length; i++)
            {
                // A non-numeric header cell makes Convert.ToInt32 throw; a number outside the enum
                // still casts, and its column then matches no case and is ignored.
                defArray[i] = (cortegePropertyDef)Convert.ToInt32(headers[i]);
            }

            while (line != null)
            {
                string[] props = line.Split(',');
                // Every data row must have exactly as many fields as the header; one short or
                // extra field aborts the whole load with an exception.
                if (props.Length != headers.Length)
                {
                    throw new Exception("the length of data is not equal to the length of header");
                }

                //创建一个cortege数据
                CortegeConfig cortege = new CortegeConfig();
                // Stays 0 when no column is marked typeId, so all such rows share key 0 and only
                // the first is kept.
                int ID = 0;

                for (int i = 0; i < defArray.Length; i++)
                {
                    cortegePropertyDef def = defArray[i];
                    // Each field goes to the property its header cell names; baseMaxHp alone is
                    // parsed as a 64-bit value, the rest as 32-bit integers.
                    switch (def)
                    {
                        case cortegePropertyDef.typeId:
                            ID = Convert.ToInt32(props[i]);
                            cortege.typeID = ID;
                            break;
                        case cortegePropertyDef.baseTypeId:
                            cortege.baseTypeID = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.resource:
                            cortege.resource = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.quality:
                            cortege.quality = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.category:
                            cortege.category = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.camp:
                            cortege.camp = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.epoch:
                            cortege.epoch = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.rarity:
                            cortege.rarity = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseMaxHp:
                            cortege.baseMaxHp = Convert.ToInt64(props[i]);      
                            break;
                        case cortegePropertyDef.basePhysicalAttack:
                            cortege.basePhysicalAttack = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseMagicAttack:
                            cortege.baseMagicAttack = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.basePhysicalDefence:
                            cortege.basePhysicalDefence = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseMagicDefence:
                            cortege.baseMagicDefence = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseDuck:
                            cortege.baseDuck = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseVeracity:
                            cortege.baseVeracity = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseEruptRate:
                            cortege.baseEruptRate = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseAgainstEruptRate:
                            cortege.baseAgainstEruptRate = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseAttackSpeed:
                            cortege.baseAttackSpeed = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseMoveSpeed:
                            cortege.baseMoveSpeed = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseDamageScope:
                            cortege.baseDamageScope = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseInitEnergy:
                            cortege.baseInitEnergy = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.baseAttackReply:
                            cortege.baseAttackReply = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.deltaMaxHp:
                            cortege.deltaMaxHp = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.deltaPhysicalAttack:
                            cortege.deltaPhysicalAttack = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.deltaMagicAttack:
                            cortege.deltaMagicAttack = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.deltaPhysicalDefence:
                            cortege.deltaPhysicalDefence = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.deltaMagicDefence:
                            cortege.deltaMagicDefence = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.normalSkillId:
                            cortege.normalSkillID = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.talentSkillId:
                            cortege.talentSkillID = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.awakeSkillId:
                            cortege.awakeSkillID = Convert.ToInt32(props[i]);      
                            break;
                        case cortegePropertyDef.composeCount:
                            cortege.composeCount = Convert.ToInt32(props[i]);      
                            break;

                        case cortegePropertyDef.monsterLevel:
                            cortege.monsterLevel = Convert.ToInt32(props[i]);
                            break;

                        case cortegePropertyDef.autoReply:
                            cortege.autoReply = Convert.ToInt32(props[i]);
                            break;
                    }
                }

                // A duplicate type id is logged and the later row dropped, so the first occurrence
                // in the file wins.
                if (_cortegeDict.ContainsKey(ID))
                {
                    Debug.LogError("type ID duplicate" + ID);
                }
                else
                {
                    _cortegeDict.Add(ID, cortege);
                }
                line = sr.ReadLine();
            }
        }
        stream.Close();
    }

    static public void readItemConfig()
    {
        if (_itemDict != null)
        {
            return;
        }
        _itemDict = new Dictionary<int, ItemConfig>();
        Stream stream = GameScriptProxy.Instance.resourceProxy.LoadCsv("item_base");

        StreamReader sr = new StreamReader(stream);

        string line = sr.ReadLine();
        if (line != null)
        {
            // The header is only checked for presence and used to fix the expected field count per
            // row.
            string[] headers = line.Split(',');
            if (headers.Length <= 0)
            {
                throw new Exception("the length of header of item_base is empty");
            }

            line = sr.ReadLine();
            while (line != null)
            {
                string[] props = line.Split(',');
                // Every data row must have exactly as many fields as the header, or the whole load
                // stops with an exception.
                if (props.Length != headers.Length)
                {
                    throw new Exception("the length of data is not equal to the length of header");
                }

                ItemConfig item = new ItemConfig();
                // Columns are read by fixed position 0 to 46, so the header must have at least 47
                // cells; the header text does not affect which column feeds which field.
                int typeID = Convert.ToInt32(props[0]);
                item.typeID = typeID;
                item.resource = Convert.ToInt32(props[1]);
                item.quality = Convert.ToInt32(props[2]);
                item.mainType = Convert.ToInt32(props[3]);
                item.subType = Convert.ToInt32(props[4]);
                item.topLevel = Convert.ToInt32(props[5]);
                item.rarity = Convert.ToInt32(props[6]);
                item.canStack = Convert.ToInt32(props[7]);
                item.canUse = Convert.ToInt32(props[8]);
                item.equipIndex = Convert.ToInt32(props[9]);
                item.unitType = Convert.ToInt32(props[10]);
                item.itemExp = Convert.ToInt32(props[11]);
                // Bonus columns 12 to 40 are parsed with the invariant culture, so the decimal
                // separator is always '.' whatever the device locale, and each value is narrowed
                // from double to float.
                item.base_physical_attack_plus = (float)Convert.ToDouble(props[12], CultureInfo.InvariantCulture);
                item.base_magic_attack_plus = (float)Convert.ToDouble(props[13], CultureInfo.InvariantCulture);
                item.base_physical_defence_plus = (float)Convert.ToDouble(props[14], CultureInfo.InvariantCulture);
                item.base_magic_defence_plus = (float)Convert.ToDouble(props[15], CultureInfo.InvariantCulture);
                item.base_max_hp_plus = (float)Convert.ToDouble(props[16], CultureInfo.InvariantCulture);
                item.base_duck_plus = (float)Convert.ToDouble(props[17], CultureInfo.InvariantCulture);
                item.base_veracity_plus = (float)Convert.ToDouble(props[18], CultureInfo.InvariantCulture);
                item.base_duck_rate_plus = (float)Convert.ToDouble(props[19], CultureInfo.InvariantCulture);
                item.base_veracity_rate_plus = (float)Convert.ToDouble(props[20], CultureInfo.InvariantCulture);
                item.base_crit_rate_plus = (float)Convert.ToDouble(props[21], CultureInfo.InvariantCulture);
                item.base_decrit_rate_plus = (float)Convert.ToDouble(props[22], CultureInfo.InvariantCulture);
                item.base_crit_damage_plus = (float)Convert.ToDouble(props[23], CultureInfo.InvariantCulture);
                item.base_decrit_damage_plus = (float)Convert.ToDouble(props[24], CultureInfo.InvariantCulture);
                item.base_heal_plus = (float)Convert.ToDouble(props[25], CultureInfo.InvariantCulture);
                item.base_heal_rate_plus = (float)Convert.ToDouble(props[26], CultureInfo.InvariantCulture);
                item.base_all_physical_attack_plus = (float)Convert.ToDouble(props[27], CultureInfo.InvariantCulture);
                item.base_all_magic_attack_plus = (float)Convert.ToDouble(props[28], CultureInfo.InvariantCulture);
                item.base_all_physical_defence_plus = (float)Convert.ToDouble(props[29], CultureInfo.InvariantCulture);
                item.base_all_magic_defence_plus = (float)Convert.ToDouble(props[30], CultureInfo.InvariantCulture);
                item.base_all_max_hp_plus = (float)Convert.ToDouble(props[31], CultureInfo.InvariantCulture);
                item.base_all_duck_plus = (float)Convert.ToDouble(props[32], CultureInfo.InvariantCulture);
                item.base_all_veracity_plus = (float)Convert.ToDouble(props[33], CultureInfo.InvariantCulture);
                item.base_all_crit_rate_plus = (float)Convert.ToDouble(props[34], CultureInfo.InvariantCulture);
                item.base_all_decrit_rate_plus = (float)Convert.ToDouble(props[35], CultureInfo.InvariantCulture);
                item.base_physical_attack_rate = (float)Convert.ToDouble(props[36], CultureInfo.InvariantCulture);
                item.base_max_hp_rate = (float)Convert.ToDouble(props[37], CultureInfo.InvariantCulture);
                item.base_final_damage_plus_rate = (float)Convert.ToDouble(props[38], CultureInfo.InvariantCulture);
                item.base_final_damage_subtrac_rate = (float)Convert.ToDouble(props[39], CultureInfo.InvariantCulture);
                item.base_magic_attack_rate = (float)Convert.ToDouble(props[40], CultureInfo.InvariantCulture);

                // Column 41 holds talents as attr|ratio pairs joined by '/': "3|50/7|20" gives two
                // entries (3,50) and (7,20). An empty cell leaves talent_list null rather than an
                // empty list, so readers must check for null.
                string talentStr = props[41];
                if (talentStr.Length == 0)
                {
                    item.talent_list = null;
                }
                else
                {
                    string[] strArray = talentStr.Split('/');
                    foreach (string subStr in strArray)
                    {
                        string[] info = subStr.Split('|');
                        int attr = Convert.ToInt32(info[0]);
                        int ratio = Convert.ToInt32(info[1]);
                        TalismanTalentConfig ttc = new TalismanTalentConfig(attr, ratio);
                        if (item.talent_list == null)
                        {
                            item.talent_list = new List<TalismanTalentConfig>();
                        }
                        item.talent_list.Add(ttc);
                    }
                }

                // Columns 42 to 46 are plain integers read after the talent cell.
                item.composeCount = Convert.ToInt32(props[42]);
                item.strengthPlus = Convert.ToInt32(props[43]);
                item.energyPlus = Convert.ToInt32(props[44]);
                item.scriptFun = Convert.ToInt32(props[45]);
                item.order = Convert.ToInt32(props[46]);

                // A duplicate type id is logged and the later row dropped, keeping the first.
                if (_itemDict.ContainsKey(typeID))
                {
                    Debug.LogError("type ID duplicate in Item Dic" + typeID);
                }
                else
                {
                    _itemDict.Add(typeID, item);
                }
                line = sr.ReadLine();
            }
        }
        stream.Close();
    }

    static public void readMapConfig()
    {
        // Both caches must exist to skip; if either is null, both are recreated and refilled from
        // the file.
        if (_mapConfigList != null && _mapConfigDict != null)
        {
            return;
        }
        _mapConfigList = new List<MapConfig>();
        _mapConfigDict = new Dictionary<int, MapConfig>();
        Stream stream = GameScriptProxy.Instance.resourceProxy.LoadCsv("map_config");
        StreamReader sr = new StreamReader(stream);

        string line = sr.ReadLine();
        if (line != null)
        {
            string[] headers = line.Split(',');
            if (headers.Length <= 0)
            {
                throw new Exception("the length of header of map_config is empty");
            }
            line = sr.ReadLine();
            while (line != null)
            {
                string[] props = line.Split(',');

                MapConfig config = new MapConfig();
                // Column 0 is the map id and column 1 the tollgate count; the count is stored as
                // given and not checked against the tollgate list below.
                config.id = Convert.ToInt32(props[0]);
                config.tollgateCount = Convert.ToInt32(props[1]);

                // Column 2 is groups split by '/', each a '|'-separated list of tollgate ids:
                // "101|102/103" becomes two arrays, [101,102] and [103]. An empty cell gives one
                // group holding an empty string, which fails Convert.ToInt32.
                string[] arrayProps = props[2].Split('/');
                config.tollgateList = new List<TollgateListConfig>();
                for (int i = 0; i < arrayProps.Length; i++)
                {
                    string[] arrayDatas = arrayProps[i].Split('|');
                    TollgateListConfig listConfig = new TollgateListConfig();
                    listConfig.list = new int[arrayDatas.Length];
                    for (int j = 0; j < arrayDatas.Length; j++)
                    {
                        listConfig.list[j] = Convert.ToInt32(arrayDatas[j]);
                    }
                    config.tollgateList.Add(listConfig);
                }

                // The capacity of 3 is only an initial size; column 3 may hold any number of
                // '|'-separated star thresholds.
                config.needStar = new List<int>(3);
                string[] aproups = props[3].Split('|');
                for (int i = 0; i < aproups.Length; i++)
                {
                    config.needStar.Add(Convert.ToInt32(aproups[i]));
                }
                config.lowPrizeList = new List<PrizeConfig>();
                config.midPrizeList = new List<PrizeConfig>();
                config.highPrizeList = new List<PrizeConfig>();


                // Columns 4, 5 and 6 fill the low, mid and high prize lists in the
                // objectType|attachType|attachCount/... format. Unlike tollgate prizes, repeated
                // attachTypes are all kept, and each cell needs at least one entry.
                string[] aprops = props[4].Split('/');
                foreach (string prizeEntry in aprops)
                {
                    string[] m_prop = prizeEntry.Split('|');
                    PrizeConfig prizeCfg = new PrizeConfig();
                    prizeCfg.objectType = Convert.ToInt32(m_prop[0]);
                    prizeCfg.attachType = Convert.ToInt32(m_prop[1]);
                    prizeCfg.attachCount = Convert.ToInt32(m_prop[2]);
                    config.lowPrizeList.Add(prizeCfg);
                }

                aprops = props[5].Split('/');
                foreach (string prizeEntry in aprops)
                {
                    string[] m_prop = prizeEntry.Split('|');
                    PrizeConfig prizeCfg = new PrizeConfig();
                    prizeCfg.objectType = Convert.ToInt32(m_prop[0]);
                    prizeCfg.attachType = Convert.ToInt32(m_prop[1]);
                    prizeCfg.attachCount = Convert.ToInt32(m_prop[2]);
                    config.midPrizeList.Add(prizeCfg);
                }

                aprops = props[6].Split('/');
                foreach (string prizeEntry in aprops)
                {
                    string[] m_prop = prizeEntry.Split('|');
                    PrizeConfig prizeCfg = new PrizeConfig();
                    prizeCfg.objectType = Convert.ToInt32(m_prop[0]);
                    prizeCfg.attachType = Convert.ToInt32(m_prop[1]);
                    prizeCfg.attachCount = Convert.ToInt32(m_prop[2]);
                    config.highPrizeList.Add(prizeCfg);
                }

                // The list add comes first, so a repeated id throws from the dictionary Add after
                // that row is already in the list.
                _mapConfigList.Add(config);
                _mapConfigDict.Add(config.id, config);
                config = null;
                line = sr.ReadLine();
            }
        }
        stream.Close();
        // Runs a full garbage collection once loading ends and the per-row split arrays are no
        // longer referenced.
        GC.Collect();
    }

    //清空所有Config
    static public void ClearAllConfig()
    {
        // Nulling the fields is enough to invalidate the caches, since every property and read
        // method treats null as not yet loaded; objects already handed out stay usable by whoever
        // holds them.
        _cortegeDict = null;
        _itemDict = null;
        _mapConfigList = null;
        _mapConfigDict = null;
        _tollgateConfigDict = null;
        _tollgatePrizeConfigDict = null;
        _firstChargePrizeConfigList = null;
        _activityDesList = null;
    }
}
