/*
 * Feeds hand-written CSV and JSON tables to the game's config loaders and checks how each table
 * maps columns to fields. The constructor installs MemoryResourceProxy as
 * GameScriptProxy.Instance.resourceProxy, so every LoadCsv or LoadJson call the loaders make is
 * answered from this test's own dictionaries. It also clears the loaders' stored tables, so a
 * table from an earlier test is not reused. The Collection attribute stops these tests from
 * running in parallel with other classes in the same collection that share the singleton. Across
 * these tests, CSV lookups of an unknown id give null, while the JSON tables throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Parsing rules of the config tables the jobs rest on, read through the project's own loaders
    /// (CsvConfigManager, JSONConfigManager, IBaseData over ResourceManager.LoadCsv) from in-memory
    /// files.
    /// </summary>
    [Collection("GameScriptProxy")]
    public class ConfigTableTests
    {
        /// <summary>
        /// Serves tables from two dictionaries keyed by resource name. A name the test did not add
        /// throws KeyNotFoundException from the indexer, and every other entry point throws
        /// NotSupportedException, so an unexpected load path fails at once.
        /// </summary>
        private class MemoryResourceProxy : IResourceProxy
        {
            public readonly Dictionary<string, string> Csv = new Dictionary<string, string>();
            public readonly Dictionary<string, string> Json = new Dictionary<string, string>();

            public Stream LoadCsv(string resName, bool IsEncrypt = false)
            {
                // IsEncrypt is ignored; the text comes back as plain UTF-8 bytes.
                return new MemoryStream(Encoding.UTF8.GetBytes(Csv[resName]));
            }

            public string LoadJson(string resName)
            {
                return Json[resName];
            }

            public UnityEngine.Object LoadResource(string resName) { throw new NotSupportedException(); }
            public UnityEngine.Sprite[] LoadAll(string resName) { throw new NotSupportedException(); }
            public Stream LoadSkill(string resName) { throw new NotSupportedException(); }
            public Stream LoadString(string resName) { throw new NotSupportedException(); }
            public void LoadScript(UnityEngine.GameObject go, string typeName) { throw new NotSupportedException(); }
            public void LoadScript(UnityEngine.GameObject go, string typeName, string methodName, params object[] parameters) { throw new NotSupportedException(); }
            public UnityEngine.Object GetResourceInRuntime(string path) { throw new NotSupportedException(); }
        }

        private readonly MemoryResourceProxy _files = new MemoryResourceProxy();

        public ConfigTableTests()
        {
            // This must be set before any loader call, because the loaders fetch their tables
            // through this shared singleton.
            GameScriptProxy.Instance.resourceProxy = _files;
            CsvConfigManager.ClearAllConfig();
            JSONConfigManager.ClearConfigCache();
        }

        /// <summary>
        /// Header cells are column numbers, not positions. The 31st cell is 13, so the row's 31st
        /// value, 30, lands in composeCount. Cell 31 is the 19th, so its value 16 becomes
        /// baseMoveSpeed.
        /// </summary>
        private const string CortegeHeader = "1,2,3,5,6,7,8,9,21,22,23,24,25,26,27,28,29,30,31,33,34,35,36,37,38,39,40,10,11,12,13,43,44";

        [Fact]
        public void CortegeBaseRowFillsEveryColumnByItsHeaderNumber()
        {
            _files.Csv["cortege_base"] = CortegeHeader + "\n" +
                "110012000,1100,1001,2,3,1,4,5,90000,300,200,310,210,11,12,13,14,15,16,1200,17,18,900,30,31,32,33,501,502,503,30,40,5\n";

            CortegeConfig config = CortegeProperty.GetCortegeConfig(110012000);

            Assert.Equal(110012000, config.typeID);
            Assert.Equal(1100, config.baseTypeID);
            Assert.Equal(1001, config.resource);
            Assert.Equal(2, config.quality);
            Assert.Equal(3, config.category);
            Assert.Equal(5, config.rarity);
            Assert.Equal(90000L, config.baseMaxHp);
            Assert.Equal(310, config.baseMagicAttack);
            Assert.Equal(16f, config.baseMoveSpeed);
            Assert.Equal(1200, config.baseDamageScope);
            Assert.Equal(900, config.deltaMaxHp);
            Assert.Equal(33, config.deltaMagicDefence);
            Assert.Equal(501, config.normalSkillID);
            Assert.Equal(502, config.talentSkillID);
            Assert.Equal(503, config.awakeSkillID);
            Assert.Equal(30, config.composeCount);
            Assert.Equal(40, config.monsterLevel);
            Assert.Equal(5, config.autoReply);
        }

        [Fact]
        public void CortegeBaseColumnMissingFromTheHeaderLeavesItsFieldZero()
        {
            // Only columns 1 and 5 are present, so composeCount (column 13) and baseMaxHp (column
            // 21) are never set and stay zero.
            _files.Csv["cortege_base"] = "1,5\n110012000,2\n";

            CortegeConfig config = CortegeProperty.GetCortegeConfig("110012000");

            Assert.Equal(2, config.quality);
            Assert.Equal(0, config.composeCount);
            Assert.Equal(0L, config.baseMaxHp);
        }

        [Fact]
        public void CortegeBaseRowShortOfTheHeaderFailsTheLoad()
        {
            // The header names three columns, but the row has only two values.
            _files.Csv["cortege_base"] = "1,5,13\n110012000,2\n";

            // Assert.Throws matches only the exact Exception type, not a subclass, so the loader
            // must raise a plain Exception here; the map and shop tests use ThrowsAny instead.
            Assert.Throws<Exception>(() => CortegeProperty.GetCortegeConfig(110012000));
        }

        [Fact]
        public void CortegeLookupOfAnUnknownTypeIdGivesNull()
        {
            _files.Csv["cortege_base"] = "1,5\n110012000,2\n";

            Assert.Null(CortegeProperty.GetCortegeConfig(999));
        }

        /// <summary>
        /// Builds a 47-cell row where the cell at index k holds k + 1, so each asserted value names
        /// the column it came from. Index 0 is replaced by the type id, index 12 by 2.5 to test
        /// float parsing, and index 41 by the talent text.
        /// </summary>
        private static string ItemRow(int typeId, string talents)
        {
            var fields = new List<string>();
            for (int i = 0; i < 47; i++)
            {
                fields.Add((i + 1).ToString());
            }
            fields[0] = typeId.ToString();
            fields[12] = "2.5";
            fields[41] = talents;
            return string.Join(",", fields);
        }

        /// <summary>
        /// The header names c0 to c46 carry no meaning, because item_base is read by position,
        /// unlike cortege_base.
        /// </summary>
        private static string ItemHeader()
        {
            return string.Join(",", Enumerable.Range(0, 47).Select(i => "c" + i));
        }

        [Fact]
        public void ItemBaseRowFillsEveryColumnByPosition()
        {
            _files.Csv["item_base"] = ItemHeader() + "\n" + ItemRow(3061016, "7|1/8|20") + "\n";

            ItemConfig config = ItemProperty.GetItemConfig(3061016);

            // These asserts show the position mapping: resource 2 comes from index 1, canStack 8
            // from index 7, base_magic_attack_rate 41 from index 40, and order 47 from the last
            // index, 46.
            Assert.Equal(2, config.resource);
            Assert.Equal(3, config.quality);
            Assert.Equal(5, config.subType);
            Assert.Equal(8, config.canStack);
            Assert.Equal(10, config.equipIndex);
            Assert.Equal(2.5f, config.base_physical_attack_plus);
            Assert.Equal(41f, config.base_magic_attack_rate);
            Assert.Equal(43, config.composeCount);
            Assert.Equal(47, config.order);
            // The talent text 7|1/8|20 splits on / into entries, then each entry splits on | into
            // an effect id and a level, giving (7, 1) and (8, 20).
            Assert.Equal(2, config.talent_list.Count);
            Assert.Equal(8, config.talent_list[1].effectId);
            Assert.Equal(20, config.talent_list[1].level);
            // The same fields are read through ItemPropertyDef: basePhysicalAttackRate gives 37
            // from index 36, and level gives 0 even though every cell holds a non-zero number.
            Assert.Equal(2.5f, ItemProperty.getConfigValueByIndex(config, (int)ItemPropertyDef.basePhysicalAttackPlus));
            Assert.Equal(37f, ItemProperty.getConfigValueByIndex(config, (int)ItemPropertyDef.basePhysicalAttackRate));
            Assert.Equal(0f, ItemProperty.getConfigValueByIndex(config, (int)ItemPropertyDef.level));
        }

        [Fact]
        public void ItemBaseEmptyTalentColumnLeavesNoTalentList()
        {
            _files.Csv["item_base"] = ItemHeader() + "\n" + ItemRow(1090003, "") + "\n";

            // An empty talent cell leaves talent_list null rather than empty, so callers must
            // check for null.
            Assert.Null(ItemProperty.GetItemConfig(1090003).talent_list);
        }

        [Fact]
        public void ItemBaseRowWithAMissingColumnFailsTheLoad()
        {
            string row = ItemRow(1090003, "");
            // Cutting the text at the last comma drops the 47th cell, which leaves the row one
            // column short of the header.
            _files.Csv["item_base"] = ItemHeader() + "\n" + row.Substring(0, row.LastIndexOf(',')) + "\n";

            Assert.Throws<Exception>(() => ItemProperty.GetItemConfig(1090003));
        }

        [Fact]
        public void ItemLookupOfAnUnknownTypeIdGivesNull()
        {
            _files.Csv["item_base"] = ItemHeader() + "\n" + ItemRow(1090003, "") + "\n";

            Assert.Null(ItemProperty.GetItemConfig(1));
        }

        [Fact]
        public void MapConfigRowGivesStageGroupsStarsAndPrizeTiers()
        {
            // The tollgates cell splits on / into groups and on | within a group, making three
            // groups whose first holds two stages. Each prize cell is a list of
            // objectType|attachType|attachCount entries joined by /.
            _files.Csv["map_config"] = "id,count,tollgates,stars,low,mid,high\n" +
                "1,3,10101|10102/10201/10301,6|12|18,12|0|1000,5|1090003|2/11|0|20,4|110012000|1\n";

            MapConfig config = MapProperty.GetMapConfig(1);

            // The lookup returns the very object stored in MapConfigList, not a copy.
            Assert.Same(config, MapProperty.MapConfigList[0]);
            Assert.Equal(3, config.tollgateList.Count);
            Assert.Equal(new[] { 10101, 10102 }, config.tollgateList[0].list);
            Assert.Equal(new List<int> { 6, 12, 18 }, config.needStar);
            Assert.Equal(2, config.midPrizeList.Count);
            Assert.Equal(1090003, config.midPrizeList[0].attachType);
            Assert.Equal(4, config.highPrizeList[0].objectType);
        }

        [Fact]
        public void MapConfigEmptyPrizeColumnFailsTheLoad()
        {
            // The mid prize cell is empty, and the load rejects it, unlike the empty talent cell
            // in item_base.
            _files.Csv["map_config"] = "id,count,tollgates,stars,low,mid,high\n1,1,10101,6|12|18,12|0|1000,,4|110012000|1\n";

            Assert.ThrowsAny<Exception>(() => MapProperty.GetMapConfig(1));
        }

        [Fact]
        public void MapLookupOfAnUnknownIdGivesNull()
        {
            // Here the stars cell holds a single value, 6.
            _files.Csv["map_config"] = "id,count,tollgates,stars,low,mid,high\n1,1,10101,6,12|0|1000,12|0|1000,12|0|1000\n";

            Assert.Null(MapProperty.GetMapConfig(2));
        }

        [Fact]
        public void TollgateBaseRowIsReadByPositionAndUnknownIdsAreAbsent()
        {
            // Cells 7, 8 and 11 hold x, yet the load still succeeds, so this loader does not need
            // them to be numeric. The other fields are read by position, with c13 taken as the
            // scene name text.
            _files.Csv["tollgate_base_config"] = "c0,c1,c2,c3,c4,c5,c6,c7,c8,c9,c10,c11,c12,c13\n" +
                "10101,1,1,0,1,3,6,x,x,150,110013000,x,2,qiuling\n";

            TollgateConfig config = TollgateProperty.GetTollgateConfig(10101);

            Assert.Equal(1, config.mapID);
            Assert.Equal(3, config.fightLimit);
            Assert.Equal(6, config.strenthConsume);
            Assert.Equal(150, config.silver);
            Assert.Equal(110013000, config.monsterCaptain);
            Assert.Equal(2, config.backgroundID);
            Assert.Equal("qiuling", config.sceneName);
            Assert.True(TollgateProperty.CheckIsTollgateExist(10101));
            Assert.False(TollgateProperty.CheckIsTollgateExist(10102));
            Assert.Null(TollgateProperty.GetTollgateConfig(10102));
        }

        [Fact]
        public void TollgatePrizeRowWithMissingTierColumnsHasFewerTiers()
        {
            // Row 10101 has an empty t2 between two filled tiers, and row 10102 stops after t1.
            _files.Csv["tollgate_monster_prize_config"] = "id,t1,t2,t3\n" +
                "10101,5|1090003|2/5|1090003|9/12|0|100,,4|110012000|1\n" +
                "10102,5|1090004|1\n";

            TollgatePrizeConfig full = TollgateProperty.GetTollgatePrizeConfig(10101);
            TollgatePrizeConfig shortRow = TollgateProperty.GetTollgatePrizeConfig(10102);

            // The empty t2 is skipped rather than kept as an empty tier, so t3's 110012000 prize
            // ends up at index 1.
            Assert.Equal(2, full.allPrizeList.Count);
            Assert.Equal(2, full.allPrizeList[0].Count);
            Assert.Equal(2, full.allPrizeList[0][0].attachCount);
            Assert.Equal(110012000, full.allPrizeList[1][0].attachType);
            // A row that is missing its last columns just has fewer tiers instead of failing,
            // unlike item_base.
            Assert.Single(shortRow.allPrizeList);
            Assert.Null(TollgateProperty.GetTollgatePrizeConfig(10103));
        }

        [Fact]
        public void MysticalShopRowsAreReadByColumnAndRefreshCostStopsAtTheLastPrice()
        {
            // JSON rows are keyed by the type id as text and read by array position: objectType at
            // 1, attachType at 2, attachCount at 3, priceType at 5 and price at 6.
            _files.Json["shop_mystical_common"] = "{\"7\": [7, 5, 1090003, 3, 1, 2, 80, 10, 0]}";
            _files.Json["shop_mystical_time"] = "{\"9\": [9, 4, 110012000, 1, 1, 3, 500, 5]}";
            _files.Json["shop_mystical_refresh_cost"] = "[10, 20, 50]";

            ShopGoods common = DataInterface.JShopMystical.FillCommonData(new ShopGoods { typeID = 7 });
            ShopGoods limit = DataInterface.JShopMystical.FillLimitData(new ShopGoods { typeID = 9 });

            Assert.Equal(5, common.objectType);
            Assert.Equal(1090003, common.attachType);
            Assert.Equal(3, common.attachCount);
            Assert.Equal(2, common.priceType);
            Assert.Equal(80, common.price);
            Assert.Equal(4, limit.objectType);
            Assert.Equal(500, limit.price);
            Assert.Equal(3, DataInterface.JShopMystical.GetCommonData(7, DataInterface.eShopGoodsProperties.AttachCount));
            Assert.Equal(110012000, DataInterface.JShopMystical.GetLimitData(9, DataInterface.eShopGoodsProperties.AttachType));
            // Refresh n costs element n - 1 of the price list, capped at the last price. So 1
            // gives 10, while 5 would be index 4 and stops at 50.
            Assert.Equal(10, DataInterface.JShopMystical.GetRefreshCost(1));
            Assert.Equal(50, DataInterface.JShopMystical.GetRefreshCost(5));
            // There is no row keyed 8, so this JSON lookup throws where the CSV lookups give null.
            Assert.ThrowsAny<Exception>(() => DataInterface.JShopMystical.GetCommonData(8, DataInterface.eShopGoodsProperties.Price));
        }

        [Fact]
        public void ExploitShopRowIsReadByColumnAndUnknownGoodsThrow()
        {
            _files.Json["shop_exploit"] = "{\"3\": [3, 5, 1090003, 2, 1, 4, 300, 10, 0, 12]}";
            _files.Json["shop_exploit_refresh_cost"] = "[20]";

            Assert.Equal(300, JShopExploit.GetData(3, DataInterface.eShopGoodsProperties.Price));
            // OpenLevel is read from position 9, the tenth value.
            Assert.Equal(12, JShopExploit.GetData(3, DataInterface.eShopGoodsProperties.OpenLevel));
            // With a one-price list, every refresh count costs that single price.
            Assert.Equal(20, JShopExploit.GetRefreshCost(3));
            Assert.ThrowsAny<Exception>(() => JShopExploit.GetData(4, DataInterface.eShopGoodsProperties.Price));
        }

        [Fact]
        public void TalismanIntensifyAllCostSumsTheLevelsBelow()
        {
            _files.Json["talisman_intensify_cost"] =
                "{\"6\": [{\"0\": {\"need_item\": 1, \"need_money\": 100}, \"1\": {\"need_item\": 2, \"need_money\": 250}, \"2\": {\"need_item\": 4, \"need_money\": 600}}]}";

            // Level n totals the costs under keys 0 to n - 1. Level 2 money is 100 + 250 = 350,
            // level 3 items are 1 + 2 + 4 = 7, and level 0 sums nothing.
            Assert.Equal(350, DataInterface.JTalismanIntensifyAllCost.GetMoney((ItemSubType)6, 1, 2));
            Assert.Equal(7, DataInterface.JTalismanIntensifyAllCost.GetItem((ItemSubType)6, 1, 3));
            Assert.Equal(0, DataInterface.JTalismanIntensifyAllCost.GetMoney((ItemSubType)6, 1, 0));
            // Level 4 would need key 3, which the table lacks.
            Assert.ThrowsAny<Exception>(() => DataInterface.JTalismanIntensifyAllCost.GetMoney((ItemSubType)6, 1, 4));
        }

        [Fact]
        public void LevelCostTablesAreIndexedByLevelMinusOne()
        {
            _files.Json["jewellery_upgrade_cost"] = "{\"2\": [{\"need_item\": 1, \"need_money\": 500}, {\"need_item\": 3, \"need_money\": 900}]}";
            _files.Json["talisman_upgrade_cost"] = "{\"6\": {\"2\": [{\"exp\": 100, \"money_rate\": 5}, {\"exp\": 300, \"money_rate\": 6}]}}";
            _files.Json["item_delta_data"] = "{\"3061016\": {\"71\": 2.5}}";

            // For jewellery sub type 2, level 2 reads list index 1 (900) and level 1 reads index
            // 0. The talisman table nests one more key (6, then 2) before the same level-minus-one
            // list.
            Assert.Equal(900, DataInterface.JJewelleryUpgradeCost.GetSilver(2, 2));
            Assert.Equal(1, DataInterface.JJewelleryUpgradeCost.GetItem(2, 1));
            Assert.Equal(300, DataInterface.JTalismanUpgradeCost.GetExp(6, 2, 2));
            Assert.Equal(5, DataInterface.JTalismanUpgradeCost.GetMonyeRate(6, 2, 1));
            Assert.Equal(2.5f, DataInterface.JItemDeltaValue.GetDeltaValue(3061016, 71));
            // Both lookups throw: type 3 has no jewellery entry, and property 72 has no delta.
            Assert.ThrowsAny<Exception>(() => DataInterface.JJewelleryUpgradeCost.GetSilver(3, 1));
            Assert.ThrowsAny<Exception>(() => DataInterface.JItemDeltaValue.GetDeltaValue(3061016, 72));
        }

        [Fact]
        public void TalismanTalentDetailIsKeyedByEffectId()
        {
            _files.Json["talisman_talent_detail"] =
                "{\"7\": {\"effect_property\": \"max_hp_plus\", \"effect_value\": 120, \"talent_des_name\": \"hp\"}}";

            // talismanDic is filled by this call, so it must run before the lookups below.
            TalismanTalentDetailConfig.InitTalismanTalentDetailConfig();

            // Keys are the effect ids parsed from the JSON keys, and effect_value 120 comes back
            // as a float.
            Assert.Equal("max_hp_plus", TalismanTalentDetailConfig.talismanDic[7].effectProperty);
            Assert.Equal(120f, TalismanTalentDetailConfig.talismanDic[7].effectValue);
            Assert.False(TalismanTalentDetailConfig.talismanDic.ContainsKey(8));
        }

        [Fact]
        public void CsvTablesOverIBaseDataKeepRawColumnsAndGiveNullForUnknownKeys()
        {
            // The static index is saved here and restored in finally, so later tests see the real
            // one even if an assert fails.
            VersionControllIndex saved = ResourceManager._sVersionControllIndex;
            Directory.CreateDirectory(PathHelper.ScriptRootDir);
            File.WriteAllText(Path.Combine(PathHelper.ScriptRootDir, "test_cortege_advance_values"),
                "c0,c1,c2,c3,c4,c5,c6,c7,c8,c9,c10,c11\n" +
                "110012000,1,100,20,30,40,50,6,7,3001,1,\n" +
                "110012000,2,200,40,60,80,100,6,7,0,1,\n");
            File.WriteAllText(Path.Combine(PathHelper.ScriptRootDir, "test_talisman_list_show_property"),
                "c0,c1,c2,c3,c4,c5,c6\n3061016,191,0,221,1,,0\n");
            // FileMD5Map maps each logical table path to the file name written above under
            // ScriptRootDir, which is how the loaders find these files.
            ResourceManager._sVersionControllIndex = new VersionControllIndex
            {
                FileMD5Map = new Dictionary<string, string>
                {
                    { "Config/csv_config/cortege_advance_values", "test_cortege_advance_values" },
                    { "Config/csv_config/talisman_list_show_property", "test_talisman_list_show_property" },
                }
            };
            try
            {
                // Rows are keyed by type id and level (columns 0 and 1), so the two rows for
                // 110012000 stay separate, and cells come back as raw strings.
                var advance = DataInterface.CortegeAdvanceValues.Instance;
                Assert.Equal("3001", advance.GetDataEx(110012000, 1, (int)eCortegeDataIndex.ADVANCE_ABILITY_LV1));
                // Column 4 of the level 2 row is the text 60, which is converted here.
                Assert.Equal(60, Convert.ToInt32(advance.GetDataEx(110012000, 2, 4)));
                // A trailing comma gives an empty string cell. Null means there is no row for that
                // type id and level.
                Assert.Equal("", advance.GetDataEx(110012000, 2, 11));
                Assert.Null(advance.GetDataEx(110012000, 3, 9));
                Assert.Null(advance.GetDataEx(1, 1, 9));

                // GetData returns the row as a dictionary from column index to raw text, and the
                // empty c5 is kept as an empty string.
                var show = DataInterface.TalismanListShowProperty.Instance.GetData(3061016) as Dictionary<int, object>;
                Assert.Equal("191", show[1]);
                Assert.Equal("1", show[4]);
                Assert.Equal("", show[5]);
                Assert.Null(DataInterface.TalismanListShowProperty.Instance.GetData(1));
            }
            finally
            {
                ResourceManager._sVersionControllIndex = saved;
            }
        }
    }
}
