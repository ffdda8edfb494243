/*
 * Shows the officer rank panel with the player's hero model and the current cumulative attribute
 * bonuses. Below the top rank it also shows the next rank's costs and gains and the next city
 * unlock. Create sets the rank, star count and callback before Unity calls Start, which positions
 * the panel, renders the info, builds the model, wires the buttons and registers the upgrade reply
 * handler. An upgrade click unsubscribes itself and sends a request. The reply subscribes it
 * again, then either closes the panel when a city opens or plays floating gain texts and
 * re-renders from the new rank. ZhuLuViewHandler.OfficialConfig, indexed by rank, supplies all
 * per-rank numbers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Text;

public class ZhuLuOfficerHandler : MonoBehaviour
{
    private int OfficialLevel;
    private int StarCount;
    /// <summary>
    /// Maps each attribute field read from OfficialConfig entries to the id that
    /// StrDict.GetPropertyName(4, id) turns into a display name. Its keys decide which attributes
    /// are summed, listed and floated.
    /// </summary>
    public static Dictionary<string, int> PropertyNameMap = new Dictionary<string, int>
    {
        {"max_hp_plus", 111},
        {"physical_attack_plus", 112},
        {"physical_defence_plus", 113},
        {"magic_defence_plus", 115}
    };
    public static void Create(dfControl root, int OfficialLevel, int StarCount, Callback cb)
    {
        GameObject panel = GameObject.Instantiate(ResourceManager.Instance.LoadResource("UIPanel/ZhuLuUI/officer")) as GameObject;
        panel.transform.parent = root.transform;
        ZhuLuOfficerHandler handle = panel.AddComponent<ZhuLuOfficerHandler>();
        handle.OfficialLevel = OfficialLevel;
        handle.StarCount = StarCount;
        handle.cb = cb;

        // 为了让官职升级界面模型是亮得
        RenderSettings.ambientLight = new Color32(255, 255, 255, 255);
    }
    public Callback cb;

    /// <summary>
    /// Entry i of OfficialConfig holds the gains for reaching rank i+1, so summing entries 0 to
    /// OfficialLevel-1 gives the current total. At rank 2, with max_hp_plus values of 100 and 150,
    /// the label shows 250.
    /// </summary>
    private void InitOfficerInfo()
    {
        transform.Find("panel/my_star/value").GetComponent<dfLabel>().Text = StarCount.ToString();
        
        transform.Find("panel/officer_level/cur_level").GetComponent<dfLabel>().Text = StrDict.GetOfficialName(OfficialLevel);

        Dictionary<string, int> curLevelProerties = new Dictionary<string, int>();
        foreach (string key in PropertyNameMap.Keys)
        {
            curLevelProerties.Add(key, 0);
        }
        for (int i = 0; i < OfficialLevel; i++)
        {
            foreach (string key in PropertyNameMap.Keys)
            {
                curLevelProerties[key] += (int)ZhuLuViewHandler.OfficialConfig[i][key];
            }
        }
        foreach (string key in PropertyNameMap.Keys)
        {
            dfLabel label = gameObject.FindCtl("officer_level_attr/" + key) as dfLabel;
            label.Text = StrDict.GetPropertyName(4, PropertyNameMap[key]) + " : " + curLevelProerties[key];
        }

        // At the top rank there is no next entry, so the upgrade controls and next-rank widgets
        // are hidden and the current rank label moves 75 units right.
        if (OfficialLevel == ZhuLuViewHandler.OfficialConfig.Count)
        {
            gameObject.FindCtl("panel/UpgradeBtn").IsVisible = false;
            gameObject.FindCtl("panel/open_city_tip").IsVisible = false;
            gameObject.FindCtl("panel/officer_level/add_attr").IsVisible = false;
            gameObject.FindCtl("panel/officer_level/Sprite").IsVisible = false;
            gameObject.FindCtl("panel/officer_level/next_level").IsVisible = false;
            gameObject.FindCtl("panel/officer_level/cur_level").RelativePosition += new Vector3(75, 0, 0);
        }
        else
        {
            // Entry OfficialLevel describes the next rank. Its costs fill the upgrade button, and
            // its positive gains are joined into one line, each written as name+value followed by
            // a space.
            JObject data = ZhuLuViewHandler.OfficialConfig[OfficialLevel] as JObject;
            transform.Find("panel/officer_level/next_level").GetComponent<dfLabel>().Text = StrDict.GetOfficialName(OfficialLevel + 1);
            transform.Find("panel/UpgradeBtn/need_sliver").GetComponent<dfLabel>().Text = data["need_silver_coin"].ToString();
            transform.Find("panel/UpgradeBtn/need_star").GetComponent<dfLabel>().Text = data["need_star"].ToString();

            StringBuilder sb = new StringBuilder();
            foreach (string key in PropertyNameMap.Keys)
            {
                if ((int)data[key] > 0)
                {
                    sb.Append(StrDict.GetPropertyName(4, PropertyNameMap[key]));
                    sb.Append("+");
                    sb.Append(data[key]);
                    sb.Append(" ");
                }
            }

            transform.Find("panel/officer_level/add_attr").GetComponent<dfLabel>().Text = sb.ToString();

            // Finds the first rank from here on that opens a city; i - OfficialLevel + 1 is how
            // many upgrades away it is, so at rank 3 a city in entry 4 reads as 2. If no entry
            // opens a city, the tip keeps its previous text.
            for (int i = OfficialLevel; i < ZhuLuViewHandler.OfficialConfig.Count; i++)
            {
                JObject tempData = ZhuLuViewHandler.OfficialConfig[i] as JObject;
                if ((int)tempData["open_city_id"] != 0)
                {
                    string tips = string.Format(StrDict.GetStr("open_city"), i - OfficialLevel + 1, StrDict.GetCityName((int)tempData["open_city_id"]));
                    transform.Find("panel/open_city_tip").GetComponent<dfLabel>().Text = tips;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removing its own subscription first stops repeated clicks from sending duplicate requests;
    /// OnUpgradeOfficialLevel subscribes it again when the reply arrives.
    /// </summary>
    private void OnClickUpgradeBtnBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        transform.Find("panel/UpgradeBtn").GetComponent<dfControl>().Click -= OnClickUpgradeBtnBtn;
        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg.Add("flag", 0);
        FightPower.ToggleDelayOn(1);
        Network.SendCommonMsg((eMsgEventID)1688, msg);
    }

    private void OnUpgradeOfficialLevel(Dictionary<string, object> msg)
    {
        // Removing before adding leaves exactly one subscription whatever the previous state, and
        // the button is restored even when the reply reports failure.
        transform.Find("panel/UpgradeBtn").GetComponent<dfControl>().Click -= OnClickUpgradeBtnBtn;
        transform.Find("panel/UpgradeBtn").GetComponent<dfControl>().Click += OnClickUpgradeBtnBtn;
        if (MsgValueExtensions.ToInt(msg["response_type"]) == 0)
        {
            // A reply that opens a city skips the animation. The upgrade flag and city id are left
            // on ZhuLuViewHandler statics, and the panel closes through the callback.
            if (msg.ContainsKey("open_city_id"))
            {
                ZhuLuViewHandler.isUpgradeLevel = true;
                Debug.Log(msg["open_city_id"]);
                ZhuLuViewHandler.openCityId = MsgValueExtensions.ToInt(msg["open_city_id"]);

                cb.Invoke();
                Destroy(gameObject);
                return;
            }
            PlayEffect();

            StartCoroutine(ShowOnePorperty(StrDict.GetStr("official_up"), 1.5f));

            // OfficialLevel has not been updated yet, so this reads the entry for the rank just
            // reached. The floats start with i at 4, which gives 2.0, 2.5 and 3.0 seconds for
            // three gains, after the 1.5-second headline.
            JObject data = ZhuLuViewHandler.OfficialConfig[OfficialLevel] as JObject;
            StringBuilder sb = new StringBuilder();
            int i = 3;
            foreach (string key in PropertyNameMap.Keys)
            {
                if ((int)data[key] > 0)
                {
                    i += 1;
                    sb.Append(StrDict.GetPropertyName(4, PropertyNameMap[key]));
                    sb.Append("+");
                    sb.Append(data[key]);
                    sb.Append(" ");
                    StartCoroutine(ShowOnePorperty(sb.ToString(), i * 0.5f));
                    sb = new StringBuilder();
                }
            }
            // The rank and star count are taken from the reply rather than incremented locally,
            // and InitOfficerInfo then redraws every label from them.
            OfficialLevel = MsgValueExtensions.ToInt(msg["new_official_level"]);
            StarCount = MsgValueExtensions.ToInt(msg["can_use_stars"]);
            InitOfficerInfo();
            // The tutorial step is offered again at the new rank, with a callback that clicks the
            // upgrade button.
            Tutorial.CallbackFunc cbf = (int _attr)=>
            {
                transform.Find("panel/UpgradeBtn").GetComponent<dfControl>().DoClick();
            };
            Tutorial.GetInstance().ProcessExtra(6, 9, 
                new Tutorial.CallbackFunc[]{cbf}, null,
                new dfControl[]{transform.Find("panel/UpgradeBtn").GetComponent<dfControl>()});

        }
        // Runs for every reply that reaches this point, whether it succeeded or failed; the
        // city-opening path returns before it.
        QuestUIHandle.PopComplete();
    }

    /// <summary>
    /// SelfDestroy is added only when the prefab lacks one, so the effect never carries two.
    /// </summary>
    private void PlayEffect()
    {
        GameObject effect = GameObject.Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_StarsTrail")) as GameObject;
        effect.transform.parent = gameObject.transform;
        effect.transform.localPosition = new Vector3(0.58f, -0.13f, -4);
        if (null == effect.GetComponent<SelfDestroy>())
        {
            effect.AddComponent<SelfDestroy>();
        }
    }
    private void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        cb.Invoke();
        Destroy(gameObject);
    }

    /// <summary>
    /// popBlockOff pairs with the popBlockOn call at the end of Start.
    /// </summary>
    void OnDestroy()
    {
		FightPower.popBlockOff();

        transform.Find("panel/close_2").GetComponent<dfControl>().Click -= OnClickCloseBtn;
        transform.Find("close").GetComponent<dfControl>().Click -= OnClickCloseBtn;
        transform.Find("panel/UpgradeBtn").GetComponent<dfControl>().Click -= OnClickUpgradeBtnBtn;
        MsgHandler.UnRegistRequestFun((eMsgRequestType)103, OnUpgradeOfficialLevel);
    }

    void Start()
    {
        GetComponent<dfPanel>().RelativePosition = new Vector3(311, 26, 0);
        GetComponent<dfPanel>().ZOrder = 20;
        // After the panel is positioned, its local z is cleared so the panel sits at depth 0
        // within its parent.
        Vector3 pos = gameObject.transform.localPosition;
        pos.z = 0;
        gameObject.transform.localPosition = pos;

        InitOfficerInfo();
        // The model of the player's cortege type is moved to the GUI layer and parented under the
        // model control with a fixed offset, rotation and scale. The shadow is parented to the
        // model so that it follows it.
        HeroModel model = HeroModel.CreateByTypeID(GameData.roleCortege.typeID);
        model.SetLayer("GUI");
        model.gameObject.transform.parent = gameObject.FindCtl("model").gameObject.transform;
        model.SetLocalPosition(new Vector3(-0.001f, -0.35f, -2.73f));
        model.SetLocalRotation(new Vector3(0f, 117.6f, 0f));
        model.SetLocalScale(new Vector3(0.48f, 0.48f, 0.48f));

        GameObject shadow = GameObject.Instantiate(ResourceManager.Instance.LoadResource("Characters/Shadow")) as GameObject;
        shadow.transform.parent = model.gameObject.transform;

        transform.Find("panel/close_2").GetComponent<dfControl>().Click += OnClickCloseBtn;
        transform.Find("close").GetComponent<dfControl>().Click += OnClickCloseBtn;
        transform.Find("panel/UpgradeBtn").GetComponent<dfControl>().Click += OnClickUpgradeBtnBtn;
        MsgHandler.RegistRequestFun((eMsgRequestType)103, OnUpgradeOfficialLevel);
        Tutorial.CallbackFunc cbf = (int _attr) =>
        {
            transform.Find("panel/UpgradeBtn").GetComponent<dfControl>().DoClick();
        };
        Tutorial.GetInstance().ProcessExtra(6, 9,
            new Tutorial.CallbackFunc[] { cbf }, null,
            new dfControl[] { transform.Find("panel/UpgradeBtn").GetComponent<dfControl>() });
        FightPower.popBlockOn();
    }

    /// <summary>
    /// Waits the given delay, then adds one floating hint under panel with the text. The prefab
    /// root must be a dfLabel for the text to be set.
    /// </summary>
    IEnumerator ShowOnePorperty(string text, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        dfControl hintLine = gameObject.FindCtl("panel").AddPrefab("UIPanel/MingjiangUI/attr_hintfly");
        hintLine.transform.localPosition = new Vector3(0.82f, -1.3f, -5f);
        (hintLine as dfLabel).Text = text;
    }

    /// <summary>
    /// DoClick reaches OnClickUpgradeBtnBtn only while that handler is subscribed, so while an
    /// upgrade request is pending the click sends nothing.
    /// </summary>
    void sr(int _attr)
    {
        transform.Find("panel/UpgradeBtn").GetComponent<dfControl>().DoClick();
    }
}
