/*
 * Static settings for this mode: round limit, shop size and refresh cost, lineup size, the energy
 * caps that scale energy bars, camera x bounds, and the order of attributes drawn per lineup slot.
 * init fills EnemyPrizeConfig once from the "ggzj_enemy_prize_config" JSON array, one entry per
 * element.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;


public static class GGZJConfig
{
    public static readonly int MaxRound = 18;//最大支持回合数
    public static int RefreshShopCost = 200;

    public static readonly int BuffShopCount = 6;//商店出品数
    public static readonly int MaxCortegeCount = 6;//我方最大出场数

    public static readonly float CoinConvertRate = 0.01f;

    public static readonly int MainHeroMaxEnergy = 1500; //主角满怒气上限
    public static readonly int OtherHeroMaxEnergy = 1000;//其他队友满怒气上限

    public static readonly Dictionary<int, bool> SpecialPrize = new Dictionary<int, bool>
    {
        {3, true}, {6, true}, {9, true}, {12, true}, {15, true}, {18, true}
    };              //第3、6、9、12、15、18回合奖励额外活动币和名誉

    public static Dictionary<int, int> LevelLimit = new Dictionary<int, int>
    {
        { 13, 35},
        { 16, 40},
    };

    public static float CameraMaxXValue = 90;          //x轴最大值
    public static float CameraMinXValue = -680;        //x轴最小值

    /// <summary>
    /// The order in which ShowLineupStatus draws each slot; the first two are drawn as bars.
    /// </summary>
    public static List<string> AttrList = new List<string>{"cur_hp" ,"cur_energy" , "max_hp", "physical_defence", "physical_attack", "magic_defence"};

    public static List<Dictionary<int, string>> EnemyPrizeConfig = new List<Dictionary<int, string>>();        //第3、6、9、12、15、18回合 对应的奖励金币配置

    public static void init()
    {
        // Once any entry is loaded, later calls return early; an empty config array leaves the
        // list empty, so a later call reads it again.
        if(EnemyPrizeConfig.Count>0)
        {
            return;
        }
        JArray arrayConfig = JSONConfigManager.GetArrayConfigData("ggzj_enemy_prize_config");

        for(int i = 0;i<arrayConfig.Count;++i)
        {
            JObject newItem = arrayConfig[i] as JObject;

            // Copies the "0", "1" and "2" strings under activity_coin into keys 0, 1 and 2; a
            // missing field yields null.
            Dictionary<int, string> temp = new Dictionary<int, string>
            {
                { 0, (string)((JObject)newItem["activity_coin"])["0"] }, { 1, (string)((JObject)newItem["activity_coin"])["1"] }, { 2, (string)((JObject)newItem["activity_coin"])["2"] }
            };

            EnemyPrizeConfig.Add(temp);
        }
    }
}
