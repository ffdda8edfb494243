/*
 * Shows a reward result panel that lists every entry of a message dictionary with its icon, name
 * and count, revealing them on timers. Each of the three static factories gets a panel, attaches
 * this component and sets the static TianJiangType, which Start reads later to choose a layout.
 * Start uses InitSearch for search results with more than five entries and InitTianJiang
 * otherwise. Because TianJiangType is static, its value when Start runs decides the layout. Both
 * layouts choose an even or odd prefab by entry count and fill the reward_typeN and reward_nameN
 * slots in dictionary order. Start then activates UI_GiftOfGod_2 and the close button, and a click
 * destroys the panel and runs the optional callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Newtonsoft.Json.Linq;

public class TianJiang : MonoBehaviour 
{
	/// <summary>
	/// Shared by every instance. Create sets 0, Start compares it with
	/// TianJiangSource.FOR_SEARCH_ENEMY, and InitTianJiang changes the title for 2 and 3.
	/// </summary>
	private static int TianJiangType = 1;     //0代表战斗结束时开宝箱，1代表挑战Boss成功时开宝箱
    private CallBackVoid callBack;
    private dfControl rewardScreen;
    private dfControl continueButton;
    private dfControl rewardPanel;
    private Dictionary<string, object> tianJiangData;
    /// <summary>
    /// A 1-based reward slot index. Start resets it and InitTianJiang advances it, while InitSearch
    /// keeps its own local counter.
    /// </summary>
    private int count;


    public static void Create(Dictionary<string, object> Msg, CallBackVoid callBack)
    {
        // The prefab is instantiated on its own rather than added under a root panel, and it
        // always uses type 0.
        GameObject tianJiangPanel = Instantiate(ResourceManager.Instance.LoadResource("UIPanel/SelectRewardPrefab/TianBao/Tianjiang1")) as GameObject;
		TianJiangType = 0;
        TianJiang tianJiang = tianJiangPanel.AddComponent<TianJiang>();
        tianJiang.Init(Msg, callBack);
    }


    /// <summary>
    /// Attaches to an existing control found by path and stores the data directly without Init.
    /// With a null callback, closing only destroys the panel.
    /// </summary>
    public static void CreateHunt(Dictionary<string, object> Msg,int type)
    {
        dfControl tianJiangPanel = CommonUtil.GetDfControl("UIPanel/SelectRewardPrefab/TianBao/TianJinagPanel");
        TianJiang tianJiang = tianJiangPanel.AddComponent<TianJiang>();
		TianJiangType = type ;			//1代表挑战BOSS结束时开宝箱
        tianJiang.tianJiangData = Msg;
        tianJiang.callBack = null;
    }

    public static void CreateSearch(GameObject rootPanel, Dictionary<string, object> Msg, CallBackVoid callBack,int type)
    {
        GameObject tianJiangPanel = null;
        // The search prefab is used only for type 2 with more than five rewards; every other case
        // uses the standard panel.
        if (type == 2 && Msg.Count > 5)
        {
            tianJiangPanel = rootPanel.GetComponent<dfControl>().AddPrefabWithPosition("UIPanel/SelectRewardPrefab/TianBao/TianJinagSearch", new Vector3 { x = 0f, y = 0f, z = 0f }).gameObject;
        }
        else
        {
            tianJiangPanel = rootPanel.GetComponent<dfControl>().AddPrefabWithPosition("UIPanel/SelectRewardPrefab/TianBao/TianJinagPanel", new Vector3 { x = 0f, y = 0f, z = 0f }).gameObject;
        }
        TianJiangType = type;
        TianJiang tianJiang = tianJiangPanel.AddComponent<TianJiang>();
        tianJiang.Init(Msg, callBack);
    }

    public void Init(Dictionary<string, object> Msg, CallBackVoid callBack)
    {
        this.callBack = callBack;
        tianJiangData = Msg;
        Print.P(Msg);
    }

    public void InitSearch()
    {
        rewardScreen = base.gameObject.transform.Find("Reward_Screen").gameObject.GetComponent<dfControl>();
        // An even count picks Reward_even_Search, so 7 rewards pick Reward_odd_Search. The chosen
        // prefab must contain reward_type1..N and reward_name1..N for N entries.
        if (tianJiangData.Count % 2 == 0)
        {
            rewardPanel = rewardScreen.AddPrefabWithPosition("UIPanel/SelectRewardPrefab/TianBao/Reward_even_Search", new Vector3 { x = 0f, y = 48f, z = 0f });
        }
        else
        {
            rewardPanel = rewardScreen.AddPrefabWithPosition("UIPanel/SelectRewardPrefab/TianBao/Reward_odd_Search", new Vector3 { x = 0f, y = 48f, z = 0f });
        }
        int count = 1;
        foreach (KeyValuePair<string, object> kv in tianJiangData)
        {
            Dictionary<string, object> reward = kv.Value as Dictionary<string, object>;
            dfSprite rewardIcon = rewardPanel.Find(string.Format("reward_type{0}", count)) as dfSprite;
            dfLabel rewardName = rewardPanel.Find(string.Format("reward_name{0}", count)) as dfLabel;
            string name = CommonUtil.GetObjectName(Convert.ToInt32(reward["object_type"]), Convert.ToInt32(reward["attach_type"]));
            rewardName.Text = string.Format("{0}x{1}", name, CommonUtil.TrasformSliverCount(System.Convert.ToString(reward["attach_count"])));
            CommonUtil.SetIcon(rewardIcon, Convert.ToInt32(reward["object_type"]), Convert.ToInt32(reward["attach_type"]), false);
            CommonUtil.SetRewardNameColor(rewardName, Convert.ToInt32(reward["object_type"]), Convert.ToInt32(reward["attach_type"]));
            if (Convert.ToInt32(reward["object_type"]) == (int)ObjectType.FRAGMENT || Convert.ToInt32(reward["object_type"]) == (int)ObjectType.ITEM)
            {
                dfControl fragment = rewardIcon.Find("fragment");
                fragment.SetVisible(true);
            }

            // Everything starts hidden. Icons show at 0.8 s, and name N shows at 1.3+0.2*N s, so
            // the third name appears at 1.9 s.
            rewardIcon.SetVisible(false);
            rewardName.SetVisible(false);
            // Rewards that qualify get a baopao2 effect child on the icon. The effect is activated
            // at the same moment as that reward's name.
            if (IsNeedEffect(Convert.ToInt32(reward["object_type"]), Convert.ToInt32(reward["attach_type"]), Convert.ToInt32(reward["attach_count"])))
            {
                GameObject effectRwardIcon = Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/baopao2")) as GameObject;
                rewardIcon.gameObject.AddChild(effectRwardIcon);
                effectRwardIcon.SetLocalPosition(0.007521525f, -0.006768843f, 0);
                effectRwardIcon.SetActive(false);
                StartCoroutine(EffectActive(effectRwardIcon, 1.3f + 0.2f * count));
            }
            StartCoroutine(RewardNameVisble(rewardIcon, 0.8f));
            StartCoroutine(RewardNameVisble(rewardName, 1.3f + 0.2f * count));
            count += 1;
        }
        // InitSearch also does the button and glow setup that Start does afterwards, so this runs
        // twice, though Start keeps a single click handler; Start's later delay is the one that applies
        // to the button.
        StartCoroutine(TianJiangDelay(0.2f));
        continueButton = base.gameObject.transform.Find("Close_Panel").gameObject.GetComponent<dfControl>();
        continueButton.SetVisible(false);
        continueButton.Click += new MouseEventHandler(tianJiangClose);
        continueButton.BringToFront();
        StartCoroutine(RewardNameVisble(continueButton, 0.8f + 0.2f * count));
    }

    public void InitTianJiang()
    {
        // Type 0 uses the Reward_1 panel already present in the prefab and moves Fight_EndBack 2.5
        // units further along z.
        if (TianJiangType == 0)
        {
            rewardPanel = rewardScreen.Find("Reward_1");
            GameObject fight_EndBack = base.gameObject.transform.Find("Fight_EndBack").gameObject;
            Vector3 pos = fight_EndBack.GetPosition();
            fight_EndBack.SetPosition(pos.x, pos.y, pos.z + 2.5f);
        }
        else
        {
            if (TianJiangType == 2)
            {
                base.gameObject.transform.Find("Title/Content").gameObject.GetComponent<dfLabel>().Text = StrDict.GetStr("tansuojieguo");
            }
            else if (TianJiangType == 3)
            {
                base.gameObject.transform.Find("Title/Content").gameObject.GetComponent<dfLabel>().Text = StrDict.GetStr("tanbaojieguo");
            }
            // More than six rewards use the TianBao reward prefabs, and six or fewer use the
            // FightUI ones. Both are placed at y=110 and chosen by the parity of the count.
            if (tianJiangData.Count > 6)
            {
                if (tianJiangData.Count % 2 == 0)
                {
                    rewardPanel = rewardScreen.AddPrefabWithPosition("UIPanel/SelectRewardPrefab/TianBao/Reward_even", new Vector3 { x = 0f, y = 110f, z = 0f });
                }
                else
                {
                    rewardPanel = rewardScreen.AddPrefabWithPosition("UIPanel/SelectRewardPrefab/TianBao/Reward_odd", new Vector3 { x = 0f, y = 110f, z = 0f });
                }
            }
            else
            {
                if (tianJiangData.Count % 2 == 0)
                {
                    rewardPanel = rewardScreen.AddPrefabWithPosition("UIPanel/FightUI/Reward_even", new Vector3 { x = 0f, y = 110f, z = 0f });
                }
                else
                {
                    rewardPanel = rewardScreen.AddPrefabWithPosition("UIPanel/FightUI/Reward_odd", new Vector3 { x = 0f, y = 110f, z = 0f });
                }
            }
        }
        base.gameObject.transform.Find("Title").gameObject.GetComponent<dfControl>().BringToFront();
        foreach (KeyValuePair<string, object> kv in tianJiangData)
        {
            Dictionary<string, object> reward = kv.Value as Dictionary<string, object>;
            dfSprite rewardIcon = rewardPanel.Find(string.Format("reward_type{0}", count)) as dfSprite;
            dfLabel rewardName = rewardPanel.Find(string.Format("reward_name{0}", count)) as dfLabel;
            string name = CommonUtil.GetObjectName(Convert.ToInt32(reward["object_type"]), Convert.ToInt32(reward["attach_type"]));
            // Names shorter than 4 characters stay on one line. A 4-character name puts the count
            // on a second line. Longer names break after the fourth character, so a 6-character
            // name ABCDEF with count 3 becomes "ABCD" over "EFx3".
            if (name.Length < 4)
            {
                rewardName.Text = string.Format("{0}x{1}", name, CommonUtil.TrasformSliverCount(Convert.ToString(reward["attach_count"])));
            }
            else if (name.Length < 5)
            {
                rewardName.Text = string.Format("{0}\nx{1}", name, CommonUtil.TrasformSliverCount(Convert.ToString(reward["attach_count"])));
            }
            else
            {
                rewardName.Text = string.Format("{0}\n{1}", name.Substring(0, 4), string.Format("{0}x{1}", name.Substring(4), CommonUtil.TrasformSliverCount(Convert.ToString(reward["attach_count"]))));
            }
            CommonUtil.SetIcon(rewardIcon, Convert.ToInt32(reward["object_type"]), Convert.ToInt32(reward["attach_type"]), false);
            CommonUtil.SetRewardNameColor(rewardName, Convert.ToInt32(reward["object_type"]), Convert.ToInt32(reward["attach_type"]));
            if (Convert.ToInt32(reward["object_type"]) == (int)ObjectType.FRAGMENT || Convert.ToInt32(reward["object_type"]) == (int)ObjectType.ITEM)
            {
                dfControl fragment = rewardIcon.Find("fragment");
                fragment.SetVisible(true);
            }
            rewardIcon.SetVisible(false);
            rewardName.SetVisible(false);
            StartCoroutine(RewardNameVisble(rewardIcon, 0.8f));
            StartCoroutine(RewardNameVisble(rewardName, 1.3f + 0.2f * count));
            count += 1;
        }
    }

    void Start()
    {
        rewardScreen = base.gameObject.transform.Find("Reward_Screen").gameObject.GetComponent<dfControl>();
        
        count = 1;
        
        // tianJiangData must be set by a factory before Start runs, and rewardScreen is assigned
        // just above so both init paths can use it.
        if (TianJiangType == (int)TianJiangSource.FOR_SEARCH_ENEMY && tianJiangData.Count > 5)
        {
            InitSearch();
        }
        else
        {
            InitTianJiang();
        }
        StartCoroutine(TianJiangDelay(0.2f));
        continueButton = base.gameObject.transform.Find("Close_Panel").gameObject.GetComponent<dfControl>();
        continueButton.SetVisible(false);
        continueButton.Click -= new MouseEventHandler(tianJiangClose);
        continueButton.Click += new MouseEventHandler(tianJiangClose);
        continueButton.BringToFront();
        // The close button waits 1.5+0.35*N s. With 4 rewards that is 2.9 s, after the last name
        // at 1.3+0.2*4 = 2.1 s.
        StartCoroutine(RewardNameVisble(continueButton, 1.5f + 0.35f * (tianJiangData.Count)));
    }

    /// <summary>
    /// 检查是否需要挂奖励特效
    /// </summary>
    public bool IsNeedEffect(int object_type, int attach_type, int count)
    {
        switch (object_type)
        {
            case (int)ObjectType.COIN:
                {
                    if (count >= 500000)
                    {
                        return true;
                    }
                    else return false;
                }
            case (int)ObjectType.GEM:
                {
                    if (count >= 50)
                    {
                        return true;
                    }
                    else return false;
                }
            case (int)ObjectType.EQUIPMENT:
            case (int)ObjectType.ITEM:
                {
                    ItemConfig fieldData = ItemProperty.GetItemConfig(attach_type);
                    if (fieldData.mainType == (int)GoodsType.ZhuangBei && fieldData.quality == 1)
                    {
                        return true;
                    }
                    else if(fieldData.mainType == ((int)GoodsType.ZhuangBei) && (fieldData.subType == ((int)SubDebrisType.huishenshi)))
                    {
                        return true;
                    }
                    else if (attach_type == 1090008)
                    {
                        return true;
                    }
                    else if (fieldData.mainType == (int)GoodsType.XiaoHao && fieldData.quality <= 2)
                    {
                        return true;
                    }
                    else if (fieldData.canUse == 2)
                    {
                        return true;
                    }
                    else return false;
                }
            default: return false;
        }
    }

    public IEnumerator TianJiangDelay(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        // Activates the UI_GiftOfGod_2 child once the delay has passed.
        base.gameObject.transform.Find("UI_GiftOfGod_2").gameObject.SetActive(true);
    }

    public void tianJiangClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Unity defers Destroy until the end of the frame, so the unhooking and the callback after
        // these calls still run.
        Destroy(rewardPanel.gameObject);
        Destroy(base.gameObject);
        continueButton.Click -= new MouseEventHandler(tianJiangClose);
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// Used for icons, name labels and the close button alike, each shown once its own delay
    /// passes.
    /// </summary>
    public IEnumerator RewardNameVisble(dfControl rewardName, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        rewardName.SetVisible(true);
    }

    public IEnumerator EffectActive(GameObject go,float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        go.SetActive(true);
    }
}
