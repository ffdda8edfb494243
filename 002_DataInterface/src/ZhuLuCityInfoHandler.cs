/*
 * Shows one city's info panel: its name, its current guard, stored and produced silver, and a
 * recommended guard from the city config. Create attaches this component to a prefab and stores
 * the city data, its config entry and a close callback. Tapping the guard icon or the change
 * button opens the guard list for this city. A successful guard placement response updates the
 * city data, redraws, runs the callback and closes the panel; closing the panel also runs the
 * callback.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ZhuLuCityInfoHandler : MonoBehaviour
{
    private CityData data;
    private JObject config;

    private dfControl CurChooseCortege;
    private List<CortegeProperty> CortegeList;
    private dfScrollPanel ScrollPanel;

    private Callback cb;

    private static Dictionary<int, int> GuardAddSilverConfig = new Dictionary<int, int>()
    {
        {1, 1250 }, { 2, 1000 }, {3, 900 }
    };
    private static readonly int SilverSpeed = 500;
    private static readonly int ProSilverSpeed = 2000;

    private dfControl TutorialControl;

    public static int ShowCortegeCount = 5;
    public static Dictionary<int, int> GuardAddRate = new Dictionary<int, int>()
    { { 1, 50}, { 2, 30 }, { 3, 20} };

    public static void Create(dfControl root, CityData data, Callback cb)
    {
        dfControl ctrl = root.AddPrefabConcentric("UIPanel/ZhuLuUI/city_info");
        ZhuLuCityInfoHandler panel = ctrl.AddComponent<ZhuLuCityInfoHandler>();
        panel.data = data;

        // The city config is taken from ZhuLuViewHandler's table, keyed by the city id as a
        // string.
        panel.config = ZhuLuViewHandler.CityConfig[data.CityID.ToString()] as JObject;
        panel.cb = cb;
    }


    private void InitCityInfo()
    {
        gameObject.transform.Find("panel/title_bkg/city_name").GetComponent<dfLabel>().Text = StrDict.GetCityName(data.CityID);

        // A GuardID of 0 means no guard, so the guard name and icon keep whatever the prefab
        // shows.
        if (data.GuardID != 0)
        {
            CortegeProperty cortege = GameData.cortegeList[data.GuardID];
            dfLabel guardName = gameObject.FindCtl("panel/guard_panel/guard_icon/guard_name") as dfLabel;
            guardName.Text = CommonUtil.GetObjectName(4, cortege.typeID);
            guardName.SetQualityColor(cortege.Config.quality);

            dfSprite guardIcon = gameObject.FindCtl("panel/guard_panel/guard_icon") as dfSprite;
            CommonUtil.SetIcon(guardIcon, 4, cortege.typeID);
        }

        // Shown as current/capacity; for example, 300 stored with a storage_volume of 1000 gives
        // "300/1000".
        string totalSilverStr = CommonUtil.Strcat("{0}/{1}", data.CurSilver, config["storage_volume"]);

        gameObject.transform.Find("panel/silver_panel/total_silver/value").GetComponent<dfLabel>().Text = totalSilverStr;
        gameObject.transform.Find("panel/silver_panel/base_silver/value").GetComponent<dfLabel>().Text = config["silver_coin_pre"].ToString();
        // Both guard bonus values come from the fixed fields above, not from the config.
        gameObject.transform.Find("panel/silver_panel/guard_add/value").GetComponent<dfLabel>().Text = SilverSpeed.ToString();
        gameObject.transform.Find("panel/silver_panel/guard_add_2/value").GetComponent<dfLabel>().Text = ProSilverSpeed.ToString();

        int cortegeID = (int)config["recommended_taishou"]; ;
        dfSprite guardIcon2 = gameObject.FindCtl("panel/GuardInfo/icon") as dfSprite;
        CommonUtil.SetIcon(guardIcon2, 4, cortegeID);
        dfLabel guardName2 = gameObject.transform.Find("panel/GuardInfo/name").GetComponent<dfLabel>();
        guardName2.Text = CommonUtil.GetObjectName(4, cortegeID);
        guardName2.SetQualityColor(CortegeProperty.GetCortegeConfig(cortegeID).quality);
        dfRichTextLabel desc = gameObject.transform.Find("panel/GuardInfo/desc").GetComponent<dfRichTextLabel>();
        // The description text key is built from the recommended id; for example, 12 gives
        // CORTEGE_MEMOIRIST_12.
        desc.Text = StrDict.GetStr(string.Format("CORTEGE_MEMOIRIST_{0}", cortegeID));
    }

    private void OnPutGuardResult(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        // On success, the guard id and status are written to data before the redraw and the
        // callback. On any other response, the panel stays open.
        if (msg["response_type"].ToInt() == 0)
        {
            data.GuardID = msg["cortege_id"].ToLong();
            data.status = CityStatus.HasGuard;
            InitCityInfo();
            cb();
            Destroy(gameObject);
        }
    }

    private void OnClickGuardIcon(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Opens the guard list for this city in change-guard mode, attached under this panel's
        // object.
        AllCortegeList.Create(gameObject, data.CityID, AllCortegeList.OpenType.ChangeCityGuard);
    }

    private void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        cb();
        Destroy(gameObject);
        // The tutorial is notified with the arguments 6 and 7 after the panel is scheduled for
        // destruction.
        Tutorial.GetInstance().ProcessExtra(6, 7, null, null, null);
    }

    private void OnDestroy()
    {
        gameObject.transform.Find("close_2").GetComponent<dfControl>().Click -= OnClickCloseBtn;
        gameObject.transform.Find("close").GetComponent<dfControl>().Click -= OnClickCloseBtn;
        gameObject.transform.Find("panel/guard_panel/guard_icon").GetComponent<dfControl>().Click -= OnClickGuardIcon;
        gameObject.transform.Find("panel/ChangeGuard").GetComponent<dfControl>().Click -= OnClickGuardIcon;
        // Removes exactly the handlers and the response registration that Start added.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.CityPutCortegeOperateCompleteResponse, OnPutGuardResult);
    }

    void Start()
    {
        gameObject.transform.GetComponent<dfPanel>().ZOrder = 20;

        InitCityInfo();

        gameObject.transform.Find("close_2").GetComponent<dfControl>().Click += OnClickCloseBtn;
        gameObject.transform.Find("close").GetComponent<dfControl>().Click += OnClickCloseBtn;
        gameObject.transform.Find("panel/guard_panel/guard_icon").GetComponent<dfControl>().Click += OnClickGuardIcon;
        gameObject.transform.Find("panel/ChangeGuard").GetComponent<dfControl>().Click += OnClickGuardIcon;
        MsgHandler.RegistRequestFun(eMsgRequestType.CityPutCortegeOperateCompleteResponse, OnPutGuardResult);

        // Gives the tutorial the arguments 6 and 4 and a callback that clicks the change-guard
        // button, which opens the guard list.
        Tutorial.GetInstance().ProcessExtra(6, 4, new Tutorial.CallbackFunc[]{
        (int _attr)=>{
            gameObject.transform.Find("panel/ChangeGuard").GetComponent<dfControl>().DoClick();
        }
        }, null, null);
    }
}
