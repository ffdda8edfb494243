/*
 * A Unity view for a map of cities. Create builds the view and loads two static configs. Awake
 * sends the city-info request, and Start adds the draggable city panel and registers UI and
 * network handlers. OnInitMsg then builds CityList from the city config merged with server data.
 * Clicks mostly send network messages, and the reply handlers rewrite CityList entries, the shared
 * banner, the silver totals and per-city effects. Child dialogs are opened with OnOpenDialog and
 * given OnCloseDialog as their close callback. OnDestroy removes every subscription that
 * RegisterAllEvent, AddOneCity and OpenNewCity added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Object = UnityEngine.Object;

public class ZhuLuViewHandler : MonoBehaviour
{
    /// <summary>
    /// Lower bound for the panel's Y during a drag. It is public and static, so other code can
    /// change it before dragging. GetMoveToCityVector uses a fixed -720 instead of this field.
    /// </summary>
    public static int CityPanelMaxYValue = -720;
    /// <summary>
    /// Only this city's status decides whether the explorer can be opened and whether the explorer
    /// button's sprite is hidden.
    /// </summary>
    private static readonly int ChangAnCityId = 10003;
    // 世界观Lv
    private int OfficialLevel = 0;
    // 缘份点（星）
    private int StarCount = 0;
    /// <summary>
    /// Set by a mouse-down on the panel or on any city prefab, because both subscribe the same
    /// handlers. OnCityPanelMouseMove pans only while it is true.
    /// </summary>
    private bool IsMouseDown = false;
    // 地图Panel位置
    private Vector3 CityPanelPosition = Vector3.zero;
    // 鼠标按下坐标
    private Vector2 MousePosition = Vector2.zero;
    /// <summary>
    /// Keyed by city id. It holds only cities present in the server's city_info_list or added by
    /// OpenNewCity, and InitAllCity replaces it with a new dictionary. Most callers index it
    /// directly, so an id that is not a key throws KeyNotFoundException.
    /// </summary>
    private Dictionary<int,CityData> CityList = new Dictionary<int, CityData>();

    /// <summary>
    /// Server totals written by SetAllSilverInfo. Their ratio gates the collect-all button and
    /// fills the progress bar.
    /// </summary>
    private float AllSilver = 0;
    private float AllStorageVolume = 0;
    /// <summary>
    /// Static, so the last clicked city outlives this view. When IsFightScene is true, OnInitMsg
    /// reopens the banner and centres the map on it.
    /// </summary>
    public static int CurCityID = 0;
    public bool IsFightScene = false;

    /// <summary>
    /// Created in AddCityPanel during Start. It must exist before RegisterAllEvent subscribes to
    /// it.
    /// </summary>
    private dfControl CityPanel;
    private dfControl banner;
    
    /// <summary>
    /// Hot-dot created at the end of Start and toggled by RefreshOfficerDot.
    /// </summary>
    private dfControl officerDot;
    // 其它需要读取的配置
    public static JArray OfficialConfig;
    /// <summary>
    /// Keyed by city id as a string. Each entry supplies storage_volume and fight_prize_list, and
    /// InitAllCity walks its keys to know which city prefabs exist.
    /// </summary>
    public static JObject CityConfig;

    /// <summary>
    /// While isUpgradeLevel is true, the next OnCloseDialog shows the congratulation panel for
    /// openCityId and then clears the flag.
    /// </summary>
    public static bool isUpgradeLevel = false;
    public static int openCityId = 0;

    public static void Create( bool IsFightScene = false )
    {
        // Builds the view object first. The handler's Awake and Start run on it, and the static
        // configs below are assigned after AddComponent returns.
        GameObject viewObject = ViewController.CreateView( "UIPanel/ZhuLuUI/ZhuLu_View");
        ZhuLuViewHandler handler = viewObject.AddComponent<ZhuLuViewHandler>();
        handler.IsFightScene = IsFightScene;
        // Assigned on every Create, so a later view reloads both configs before its init reply is
        // handled.
        OfficialConfig = JSONConfigManager.GetArrayConfigData( "official_level_config" );
        CityConfig = JSONConfigManager.GetConfigData( "elite_tollgate_city_config" );
    }

    private  void  OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Inside the main scene only the view is destroyed. From any other scene, the main scene
        // is stored in Globe.loadName and the Loading scene is loaded instead.
        if( Application.loadedLevelName == GameSceneDef.mainScene )
        {
            ViewController.DestroyView();
        }
        else
        {
            Globe.loadName = GameSceneDef.mainScene;
            Application.LoadLevel("Loading");
        }
    }
    public void SkillOpen(dfControl control, dfMouseEventArgs args)//打开技能界面
    {
        GameObject go_root = gameObject.FindGo("root_panel");
        SkillConfigUI.Create(go_root);
    }
    private void OnClickUpgradeOfficialBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The wait indicator started here is stopped in OnUpgradeOfficialLevel.
        WaitUIHandle.Start();
        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        sendMsg.Add( "flag", 0 );
        Network.SendCommonMsg( eMsgEventID.ProtoUpgradeOfficialLevel, sendMsg );
    }

    private void OnClickCity(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // TabIndex carries the city id, assigned in AddOneCity or OpenNewCity.
        int CityID = control.TabIndex;
        CurCityID = CityID;
        dfControl arrow =  gameObject.FindCtl( CommonUtil.Strcat( "root_panel/city_panel/city_list/{0}/cloud/main_tip2" , CurCityID  ) );
        // Runs once for a newly opened city. The main_tip2 arrow is visible only after
        // PlayNewCityAnimation, and hiding it here stops the cloud tween from replaying on later
        // clicks.
        if( CityList.ContainsKey( CityID ) && CityList[CityID].status == CityStatus.HasOpened  &&   arrow  != null  && arrow.IsVisible )
        {
            arrow.IsVisible = false;
            dfTweenFloat tween = gameObject.FindCtl(CommonUtil.Strcat( "root_panel/city_panel/city_list/{0}/cloud" , CurCityID  ) ).GetComponent<dfTweenFloat>();
            tween.Play();
            Tutorial.GetInstance().ProcessExtra(13, 11);
        }
        
        // CanTaleSilver is kept by CheckCanSilver: the city has a guard and holds more than a
        // quarter of its storage.
        if( CityList[CityID].CanTaleSilver )
        {
            // Harvest results 1 and 2 block collection and show the banner instead. Any other
            // value falls through to the take-silver request.
            switch( ZhuluBoss.IsHarvestAvailable( CityID ) )
            {
                case 1:
                    CommonUtil.DisplayHint( "zhulu_boss_harvest_hint" );
                RefreshBannerStatus( CityID );
                    return;
                case 2:
                    CommonUtil.DisplayHint( CommonUtil.Strcat( StrDict.GetStr("zhulu_boss_harvest_hint2"), CityList[CityID].CityName ) );
                    RefreshBannerStatus(CityID);
                    return;
            }
            SendTakeSilverMsg( CityID );
            // The banner is hidden only when a request is sent. Every other path above shows the
            // banner for this city.
            banner.IsVisible = false;
        }
        else
        {
            RefreshBannerStatus(CityID);
        }
    }

    private void OnClickSilverBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Only result 1 blocks here; result 2 does not stop the collect-all request.
        switch( ZhuluBoss.IsHarvestAvailable( 0 ) )
        {
            case 1:
                CommonUtil.DisplayHint("zhulu_boss_harvest_hint");
                return;
        }
        // The threshold is inclusive. For example, 250 / 1000 = 0.25 sends city id 0, and
        // OnTakeCitySilver handles a reply without city_id as a collect-all. Per-city collection
        // in CheckCanSilver needs strictly more than 0.25.
        if( AllSilver / AllStorageVolume >= 0.25f )
        {
            SendTakeSilverMsg(0);
        }
        else
        {
            CommonUtil.DisplayHint("kezhengshou_2");
        }
    }

    private void OnClickBuySearchCountBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        WaitUIHandle.Start();
        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        sendMsg.Add("flag", 0);
        Network.SendCommonMsg(eMsgEventID.ProtoBuySearchCount, sendMsg);
    }

    private void OnClickBuyFightCountBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        WaitUIHandle.Start();
        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        sendMsg.Add("flag", 0);
        Network.SendCommonMsg(eMsgEventID.ProtoBuyFightCount, sendMsg);
    }
    // 点击无用区域
    private void OnClickBlank(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Also reached by clicks that land on blank_panel in the city list, which dismisses the
        // banner.
        banner.IsVisible = false;
    }

    void OnCloseExplorerPanel()
    {
        // Passed as the explorer's close callback. It reactivates effects through OnCloseDialog
        // and then shows the four buttons that OnClickExplorerBtn hid.
        OnCloseDialog();
        GameObject rootPanel = gameObject.FindGo("root_panel");
        rootPanel.FindCtl("main_panel/CloseBtn").IsVisible = true;
        rootPanel.FindCtl("main_panel/ExplorerBtn").IsVisible = true;
        rootPanel.FindCtl("main_panel/SilverBtn").IsVisible = true;
        rootPanel.FindCtl("main_panel/OfficerBtn").IsVisible = true;
    }

    private void OnClickExplorerBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The explorer needs Chang'an to be known and in a status other than NotOpened or
        // HasOpened, such as HasNoGuard or HasGuard.
        if( !CityList.ContainsKey( ChangAnCityId ) || CityList[ChangAnCityId].status == CityStatus.NotOpened || CityList[ChangAnCityId].status == CityStatus.HasOpened )
        { 
            CommonUtil.DisplayHint( StrDict.GetStr("zhulu_Explore_tip1") );
            return;
        }

        GameObject rootPanel = gameObject.FindGo("root_panel");
        rootPanel.FindCtl("main_panel/CloseBtn").IsVisible = false;
        rootPanel.FindCtl("main_panel/ExplorerBtn").IsVisible = false;
        rootPanel.FindCtl("main_panel/SilverBtn").IsVisible = false;
        rootPanel.FindCtl("main_panel/OfficerBtn").IsVisible = false;
        banner.IsVisible = false;
        // Effects are deactivated before the explorer is created. OnCloseExplorerPanel turns them
        // back on through OnCloseDialog.
        OnOpenDialog();
        ZhuLuExplorerHandle.Create(gameObject.FindCtl("root_panel"), OnCloseExplorerPanel);
    }

    private void OnOpenDialog()
    {
        // Deactivates every city's stored effect while a child dialog is open. OnCloseDialog must
        // be called to reactivate them.
        foreach (var cityData in CityList.Values)
        {
            if (cityData.effect != null)
            {
                cityData.effect.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Close callback for every child dialog opened here. It shows any pending new-city panel, asks
    /// the server for fresh silver amounts, reactivates effects, updates the explorer sprite and
    /// refreshes the officer dot.
    /// </summary>
    private void OnCloseDialog()
    {
        // 显示新城动画
        if (isUpgradeLevel)
        {
            (gameObject.FindCtl("root_panel/main_panel/level_hint_panel/info") as dfLabel).Text =
                CommonUtil.Strcat(StrDict.GetStr("congratulation"), StrDict.GetCityName(openCityId));
            gameObject.FindCtl("root_panel/main_panel/level_hint_panel").IsVisible = true;
            (gameObject.FindCtl("root_panel/main_panel/level_hint_panel/pic") as dfTextureSprite).Texture =
                ResourceManager.Instance.LoadResource("Bkg/Texture/1001") as Texture;
            isUpgradeLevel = false;
        }

        // The reply goes to OnRefreshSilverRet, which updates CurSilver and CanTaleSilver for each
        // listed city.
        SendRefreshSilverMsg();

        foreach (var cityData in CityList.Values)
        {
            if (cityData.effect != null)
            {
                cityData.effect.SetActive(true);
            }
        }
        // Same Chang'an condition as the explorer gate. Once it holds, the sprite on the explorer
        // button stays hidden.
        if( CityList.ContainsKey( ChangAnCityId ) && CityList[ChangAnCityId].status != CityStatus.NotOpened && CityList[ChangAnCityId].status != CityStatus.HasOpened )
        {
            gameObject.FindCtl("root_panel/main_panel/ExplorerBtn/Button/Sliced Sprite").IsVisible = false;
        }

        RefreshOfficerDot();
    }

    private void OnClickIntroductionBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        OnOpenDialog();
        ActivityRuleUIHandle.Create( gameObject.FindGo( "root_panel" ), "zhulu_desc_title", "zhulu_desc_content", OnCloseDialog );
    }

    private void OnClickOfficerBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        OnOpenDialog();
        // The dialog gets copies of the current level and star count. Changes only come back
        // through server replies such as OnUpgradeOfficialLevel.
        ZhuLuOfficerHandler.Create( gameObject.FindCtl( "root_panel" ), OfficialLevel, StarCount, OnCloseDialog);
    }
    private void OnClickChangGuardBtn(dfControl control, dfMouseEventArgs mouseEvent)
    { 
        OnOpenDialog();
        // Both guard buttons open the same city-info dialog for the city last selected by
        // OnClickCity.
        ZhuLuCityInfoHandler.Create(gameObject.FindCtl("root_panel"), CityList[CurCityID], OnCloseDialog);
    }
    private void OnClickAddGuardBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        OnOpenDialog();
        ZhuLuCityInfoHandler.Create(gameObject.FindCtl("root_panel"), CityList[CurCityID], OnCloseDialog);
    }
    private void OnClickAttackBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        OnOpenDialog();
        // The flag tells the attack dialog whether the city is still in the HasOpened status.
        ZhuLuAttackHandler.Create(gameObject.FindCtl("root_panel"), CurCityID, CityList[CurCityID].status == CityStatus.HasOpened , OnCloseDialog);
     }

    private void OnClickBannerSilverBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Unlike OnClickCity, this path does not check ZhuluBoss.IsHarvestAvailable before
        // sending.
        if( CityList[CurCityID].CanTaleSilver )
        {
            SendTakeSilverMsg(CurCityID);
        }
        else
        {
            CommonUtil.DisplayHint(string.Format(StrDict.GetStr("kezhengshou_2")));
        }
    }
    // 地图滑动
    private void OnCityPanelMouseDown(dfControl control, dfMouseEventArgs mouseEvent)
    {
        IsMouseDown = true;
        // Stores the panel and cursor position at press time. Drag offsets are measured from these
        // values, not from the previous move.
        CityPanelPosition = CityPanel.RelativePosition;
        MousePosition = CityPanel.GetManager().ScreenToGui(Input.mousePosition);
    }

    private void OnCityPanelMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
    {
        IsMouseDown = false;
    }

    private void OnClickCloseLevelHint(dfControl control, dfMouseEventArgs mouseEvent)
    {
        gameObject.FindCtl("root_panel/main_panel/level_hint_panel").IsVisible = false;
        Tutorial.CallbackFunc callfunc = delegate(int _attr) {
            // Tutorial callback that simulates a click on city 10002, running OnClickCity for it.
            gameObject.FindCtl("root_panel/city_panel/city_list/10002").GetComponent<dfControl>().DoClick();
        };
        Tutorial.GetInstance().ProcessExtra(13, 10, new Tutorial.CallbackFunc[] { callfunc }, null, new dfControl[] { gameObject.FindCtl("root_panel/city_panel/city_list/10002") });

    }
    private void OnCityPanelMouseMove(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // City prefabs share this handler, so a drag that starts on a city also pans the map.
        if( IsMouseDown )
        {
            Vector2 NowMousePosition = CityPanel.GetManager().ScreenToGui(Input.mousePosition);
            float MouseOffsetX = NowMousePosition.x - MousePosition.x;
            float MouseOffsetY = NowMousePosition.y - MousePosition.y;

            // Movement up to 20 GUI units from the press point in both axes leaves the panel where
            // it is, so the small shift in an ordinary click does not pan it.
            if (Math.Abs(MouseOffsetX) > 20 || Math.Abs(MouseOffsetY) > 20)
            {
                float NewPanelX = CityPanelPosition.x + MouseOffsetX;
                float NewPanelY = CityPanelPosition.y + MouseOffsetY;

                // Clamps X to [-1280, 0] and Y to [CityPanelMaxYValue, 0]. For example, a panel
                // pressed at (-310, -83) and dragged by (+400, +100) gives (90, 17), which clamps
                // to (0, 0). A drag of (-1200, -900) gives (-1510, -983), which clamps to (-1280,
                // -720).
                NewPanelX = Math.Max(-1280, NewPanelX);
                NewPanelX = Math.Min(0, NewPanelX);

                NewPanelY = Math.Max(CityPanelMaxYValue, NewPanelY);
                NewPanelY = Math.Min(0, NewPanelY);
                CityPanel.SetRelativePosition(new Vector3(NewPanelX, NewPanelY, 0));
            }
        }

    }


    //////////////////////////////////////////////////////////////////////////
    // Network Msg Process

    // 请求**信息
    private void SendInitMsg()
    {
        // Called from Awake. OnInitMsg is registered only in Start, and it stops this wait
        // indicator.
        WaitUIHandle.Start();
        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        sendMsg.Add("flag", 0);
        Network.SendCommonMsg(eMsgEventID.ProtoCityInfo, sendMsg);
    }

    // 取银两
    private void SendTakeSilverMsg( int CityID )
    {
        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        // City id 0 is sent by OnClickSilverBtn for collect-all. Any other id names one city.
        sendMsg.Add("city_id", CityID);
        Network.SendCommonMsg(eMsgEventID.ProtoTakeSliver, sendMsg);
    }

    // 刷新生成的银两
    private void SendRefreshSilverMsg()
    {
        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        sendMsg.Add("flag", 0);
        Network.SendCommonMsg(eMsgEventID.ProtoRefreshSilver, sendMsg);
    }

    // 刷新生成的银两返回
    private void OnRefreshSilverRet( Dictionary<string, object> msg )
    {
        // Any nonzero response_type leaves the totals and cities untouched.
        if( msg.ToInt( "response_type" ) == 0 )
        {
            SetAllSilverInfo(msg);
            Dictionary<string, object> curMilverList = msg["cur_silver_list"] as Dictionary<string, object>;
            foreach( string key in curMilverList.Keys )
            {
                // Keys arrive as strings and are converted to int city ids. Only CanTaleSilver is
                // recomputed here; the city's effect object is left as it is.
                CityList[key.ToInt()].CurSilver = curMilverList[key].ToInt();
                CheckCanSilver(key.ToInt());
            }
        }
    }

    // 初始化UI数据返回
    private void OnInitMsg(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        // OfficialLevel must be set before ShowNextOpenCity, because that method starts its scan
        // at this level.
        OfficialLevel = msg["official_level"].ToInt();
        StarCount = msg["can_use_stars"].ToInt();
        
        // Boss data is updated before InitAllCity, which calls ZhuluBoss.DisplayBoss for each
        // opened city.
        ZhuluBoss.UpdateBossData(msg["elite_boss"] as Dictionary<string, object>, CityConfig);
        InitAllCity(msg["city_info_list"] as Dictionary<string, object> );
        ShowNextOpenCity();
        SetAllSilverInfo(msg);


        // After a fight, CurCityID still holds the city chosen before the fight. The banner is
        // rebuilt for it and the panel jumps there without a tween.
        if (IsFightScene == true )
        {
            RefreshBannerStatus(CurCityID);//刷新城池底部杂项
            gameObject.FindCtl("root_panel/city_panel").RelativePosition = GetMoveToCityVector(CurCityID);
        }
        else
        {
            /*引导UI的操作*/
            Tutorial.CallbackFunc callfunc1 = delegate (int _attr) {
                gameObject.FindCtl("root_panel/city_panel/city_list/10001").DoClick();
            };
            Tutorial.CallbackFunc callfunc2 = delegate (int _attr) {
                Tutorial.GetInstance().SendActivityComplete(5);
                gameObject.FindCtl("root_panel/city_panel/city_list/10001").DoClick();
            };
            Tutorial.CallbackFunc callfunc3 = delegate (int _attr) {
                gameObject.FindCtl("root_panel/main_panel/OfficerBtn/Button").DoClick();
            };
            Tutorial.CallbackFunc callfunc4 = delegate (int _attr) {
                gameObject.FindCtl("root_panel/city_panel/city_list/10002").DoClick();
            };
            Tutorial.CallbackFunc callfunc5 = delegate (int _attr) {
                CityPanel.SetRelativePosition(new Vector3(-310, -83, 0));
            };

            // Three controls go to the tutorial step along with five callbacks. The last callback
            // resets the panel to the start position used in AddCityPanel.
            dfControl[] pars1234 = new dfControl[] {
                gameObject.FindCtl("root_panel/city_panel/city_list/10001"),
                gameObject.FindCtl("root_panel/main_panel/OfficerBtn/Button"),
                gameObject.FindCtl("root_panel/city_panel/city_list/10002")
            };
            long[] lpar1 = new long[1];
            // Tells the tutorial step whether city 10002 is already in CityList in any status
            // except NotOpened: 1 if so, else 0.
            if (this.CityList.ContainsKey(10002) && this.CityList[10002].status != CityStatus.NotOpened)
            {
              lpar1[0] = 1;
            }
            else
            {
                lpar1[0] = 0;
            }

            Tutorial.GetInstance().ProcessExtra(6, 1, new Tutorial.CallbackFunc[5]
            {  callfunc1,callfunc2,callfunc3,callfunc4,callfunc5 },lpar1, pars1234);
        }

        Action<int> CallFunc = ( int CityID ) =>
        {
            PlayMoveToCityAnimation(CityID);
        };
        // ZhuluBoss gets a callback that pans the map to a given city with a tween.
        ZhuluBoss.TriggerHint(gameObject.FindCtl("root_panel"), CallFunc );

        // Shows the boss-attack result at most once per value. The damage is reset to 0 after the
        // panel is shown, while the prize path is left to ZhuluBoss.ShowBossFightPrize.
        if (ZhuluBoss.bossAttackDamage != 0)
        {
            if (ZhuluBoss.bossFightPrize == null)
            {
                dfControl result = gameObject.FindCtl("root_panel/main_panel/bossAttackResult");
                dfRichTextLabel damage = result.Find("damage") as dfRichTextLabel;
                dfControl sure = result.Find("sure") as dfControl;
                // bossDead picks the text variant. Both formats receive the damage value.
                if (ZhuluBoss.bossDead)
                {
                    damage.Text = string.Format(StrDict.GetStr("zhuluboss_boss_defeat_by_friend"), ZhuluBoss.bossAttackDamage);
                }
                else
                {
                    damage.Text = string.Format(StrDict.GetStr("manyiattackprize"), ZhuluBoss.bossAttackDamage);
                }
                // CloseDamagePanel unsubscribes itself on click, so later init replies do not
                // stack handlers on the same button.
                sure.Click += CloseDamagePanel;
                ZhuluBoss.bossAttackDamage = 0;
                result.IsVisible = true;
            }
            else
            {
                ZhuluBoss.ShowBossFightPrize();
            }
        }
        RefreshOfficerDot();
        QuestUIHandle.PopComplete();
    }

    private void CloseDamagePanel(dfControl control, dfMouseEventArgs args)
    {
        // Removes itself first so the handler runs once per subscription.
        control.Click -= this.CloseDamagePanel;
        gameObject.FindCtl("root_panel/main_panel/bossAttackResult").IsVisible = false;
    }

    // 取银子
    private void OnTakeCitySilver(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        // 更新任务
        EventInformer.ForceRefresh();

        // Only response_type 0 changes state. The tutorial step at the end runs for every reply.
        switch (msg.ToInt("response_type"))
        {
            case 0:
                {
                    SetAllSilverInfo(msg);
                    // A reply carrying city_id resets only that city. Its effect is destroyed and
                    // nulled so OnOpenDialog and OnCloseDialog skip it, and a one-shot collect
                    // effect plays on its prefab.
                    if (msg.ContainsKey("city_id"))
                    {
                        int belongToCityID = msg["city_id"].ToInt();
                        CityList[belongToCityID].CanTaleSilver = false;
                        CityList[belongToCityID].CurSilver = 0;
                        Object.Destroy(CityList[belongToCityID].effect);
                        CityList[belongToCityID].effect = null;
                        ShowGetSilverEffect(CityList[belongToCityID].prefab);
                    }
                    else
                    {//一键突袭
                        // Collect-all path. Every city is reset to zero silver, but only cities
                        // flagged as collectable lose their effect and play the collect effect.
                        foreach (CityData curCityData in CityList.Values)
                        {
                            if (curCityData.CanTaleSilver)
                            {
                                Object.Destroy(curCityData.effect);
                                curCityData.effect = null;
                                ShowGetSilverEffect(curCityData.prefab);
                            }
                            curCityData.CanTaleSilver = false;
                            curCityData.CurSilver = 0;
                        }
                        Dictionary<string, object> prize = msg["random_prize_list"] as Dictionary<string, object>;
                        // A missing or non-dictionary random_prize_list shows the error hint
                        // instead of a prize list.
                        if (prize != null)
                        {
                            CommonUtil.DisplayPrizeWithWebData(gameObject.FindCtl("root_panel/main_panel").gameObject, prize, string.Empty);
                        }
                        else
                        {
                            CommonUtil.DisplayHint("error");
                        }
                    }
                }
                break;
            default:
                break;
        }
        Tutorial.CallbackFunc callfunc = delegate (int _attr)
        {
            gameObject.FindCtl("root_panel/main_panel/OfficerBtn/Button").DoClick();
        };
        Tutorial.GetInstance().ProcessExtra(6, 8, new Tutorial.CallbackFunc[] { callfunc }, null, new dfControl[] { gameObject.FindCtl("root_panel/main_panel/OfficerBtn/Button") });
    }

    private void SetAllSilverInfo(Dictionary<string, object> msg)
    {
        // Also called from OnInitMsg and OnRefreshSilverRet, so all three replies must carry
        // all_silver, all_storage_volume and all_speed.
        AllSilver = msg["all_silver"].ToFloat();
        AllStorageVolume = msg["all_storage_volume"].ToFloat();
        dfLabel SilverSpeed = gameObject.FindCtl("root_panel/main_panel/SilverBtn/SilverSpeed") as dfLabel;
        SilverSpeed.Text = string.Format(StrDict.GetStr("silverspeed"), msg["all_speed"].ToString());
        
        dfLabel TotalSilver = gameObject.FindCtl("root_panel/main_panel/SilverBtn/ProgressBarBack/TotalSilver") as dfLabel;
        // The label prints the raw message values, while the bar uses the float ratio. For
        // example, 500 / 2000 fills 0.25.
        TotalSilver.Text = string.Format("{0}/{1}", msg["all_silver"], msg["all_storage_volume"]);

        dfSprite ProgressBar = gameObject.FindCtl("root_panel/main_panel/SilverBtn/ProgressBarBack/ProgressBar")as dfSprite;
        ProgressBar.FillAmount = AllSilver / AllStorageVolume;


    }

    // 国家升级
    private void OnUpgradeOfficialLevel( Dictionary<string, object> msg )
    {
        WaitUIHandle.Stop();
        // On failure, only the wait indicator and quest popup are handled.
        if (msg["response_type"].ToInt() == 0)
        {            
            OfficialLevel = msg["new_official_level"].ToInt();// 国家等级
            StarCount = msg["can_use_stars"].ToInt();// 当前缘分点数量

            if (msg.ContainsKey("open_city_id"))
            {
                // The steps run in order. ShowNextOpenCity first marks the next city for the new
                // level. OpenNewCity then adds the city to CityList and swaps its tips.
                // ShowCityEffect comes last because it looks the city up in CityList.
                Tutorial.GetInstance().ProcessExtra(6, 20);

                ShowNextOpenCity();
                OpenNewCity(msg["open_city_id"].ToInt());
                ShowCityEffect(msg["open_city_id"].ToInt());
            }
        }
        QuestUIHandle.PopComplete();
    }

    // 开启新城
    private void OpenNewCity( int CityID )
    {
        // Builds the city locally instead of waiting for server data: status HasOpened, no guard
        // and zero silver. LastSilverTime and GuardName are left at their defaults.
        CityData newCity = new CityData();
        newCity.CityID = CityID;
        newCity.status = CityStatus.HasOpened;
        newCity.GuardID = 0;
        newCity.CurSilver = 0;
        newCity.CanTaleSilver = false;
        newCity.CityName = StrDict.GetCityName(CityID);
        newCity.prefab = gameObject.FindCtl(CommonUtil.Strcat("root_panel/city_panel/city_list/{0}", CityID));
        newCity.StorageVolume = (int)CityConfig[CityID.ToString()]["storage_volume"];
        // Undoes the non-interactive state InitAllCity gives cities missing from the server data.
        newCity.prefab.IsInteractive = true;
        newCity.prefab.Find("button").IsInteractive = true;

        newCity.prefab.TabIndex = CityID;
        // Same subscriptions as AddOneCity. OnDestroy removes them through CityList.
        newCity.prefab.Click += OnClickCity;
        newCity.prefab.MouseDown += OnCityPanelMouseDown;
        newCity.prefab.MouseUp += OnCityPanelMouseUp;
        newCity.prefab.MouseMove += OnCityPanelMouseMove;
        // Dictionary.Add throws if the id is already present, so the city must not already be in
        // CityList.
        CityList.Add( CityID, newCity );
        PlayNewCityAnimation(CityID);// 播动画
    }

    //城池挂将（非驻防，是城战的挂将）
    private void OnPutGuardResult(Dictionary<string, object> msg)
    {
        // The guard is applied to CurCityID, the city the banner was opened for. Its banner and
        // collect flag are then refreshed.
        if ( msg["response_type"].ToInt() == 0)
        {            
            long cortegeID = msg["cortege_id"].ToLong();
            CityList[CurCityID].status = CityStatus.HasGuard;
            CityList[CurCityID].GuardID = cortegeID;
            CityList[CurCityID].GuardName = CommonUtil.GetObjectName(4, GameData.cortegeList[cortegeID].typeID);
            RefreshBannerStatus(CurCityID);
            CheckCanSilver(CurCityID);

            // The reply's city_id can name a different city. That city gets a new effect only if
            // it is known and can now be collected.
            int belongToCityID = msg["city_id"].ToInt();
            if( CityList.ContainsKey(belongToCityID) && CheckCanSilver( belongToCityID ) )
            {
                ShowCityEffect(belongToCityID);
            }
        }
        Tutorial.CallbackFunc callfunc = delegate (int _attr) {
            gameObject.FindCtl("root_panel/city_panel/city_list/10001").DoClick();
        };
        Tutorial.CallbackFunc callfunc1 = delegate (int _attr) {
            CityPanel.SetRelativePosition(new Vector3(-310, -83, 0));
        };
        dfControl[] pars = new dfControl[] { gameObject.FindCtl("root_panel/city_panel/city_list/10001") };
        Tutorial.GetInstance().ProcessExtra(6, 6, new Tutorial.CallbackFunc[] { callfunc, callfunc1 }, null, pars);
    }

    // 初始化城池信息
    void InitAllCity(Dictionary<string, object> CityData)
    {
        // A new dictionary replaces the old one. Handlers that older entries added to their
        // prefabs stay subscribed.
        CityList = new Dictionary<int, CityData>();

        // Every city in the config is visited. Cities in the server data become CityList entries;
        // all others stay clouded and cannot be clicked.
        foreach (KeyValuePair<string, JToken> cityConfig in CityConfig)
        {
            int CityID = cityConfig.Key.ToInt();

            dfControl CityPrefab = gameObject.FindCtl(CommonUtil.Strcat("root_panel/city_panel/city_list/{0}", CityID));
            if (CityData.ContainsKey(cityConfig.Key))
            {
                int StorageVolume = (int)cityConfig.Value["storage_volume"];
                AddOneCity(CityID, CityData[cityConfig.Key] as Dictionary<string, object>, StorageVolume, CityPrefab);

                // 开启城池...
                Object.Destroy(CityPrefab.Find("cloud"));
                // A DisplayBoss result of 1 suppresses the city effect. Any other result shows the
                // open or collect effect.
                if (ZhuluBoss.DisplayBoss(CityPrefab, gameObject.FindCtl("root_panel/city_panel/city_list"), CityID)  == 1)
                {
                }
                else
                {
                    ShowCityEffect(CityID);
                }
            }
            else
            {
                CityPrefab.Find("cloud").IsVisible = true;
                CityPrefab.IsInteractive = false;
                CityPrefab.Find("button").IsInteractive = false;
            }
        }


        dfControl ManyiBoss = gameObject.FindCtl("root_panel/main_panel/ManyiBoss");
        // With a null prefab and city id 0, a result of 0 hides the ManyiBoss control.
        if (ZhuluBoss.DisplayBoss(null, ManyiBoss, 0) == 0)
        {
            ManyiBoss.IsVisible = false;
        }

        // Same Chang'an condition as OnClickExplorerBtn, applied once the cities are known.
        if (CityList.ContainsKey(ChangAnCityId) && CityList[ChangAnCityId].status != CityStatus.NotOpened && CityList[ChangAnCityId].status != CityStatus.HasOpened)
        {
            gameObject.FindCtl("root_panel/main_panel/ExplorerBtn/Button/Sliced Sprite").IsVisible = false;
        }
    }

    // 初始化每个城池
    void AddOneCity(int CityID, Dictionary<string, object> data, int StorageVolume, dfControl prefab)
    {
        CityData newCity = new CityData();
        newCity.CityID = CityID;
        // Status, guard id, silver and last silver time are read through CityProperty keys, so
        // each must be present in the server entry.
        newCity.status = data[CityProperty.status].ToInt();
        newCity.GuardID = data[CityProperty.GuardID].ToLong();
        newCity.CurSilver = data[CityProperty.CurSilver].ToInt();
        newCity.LastSilverTime = data[CityProperty.LastSilverTime].ToInt();
        newCity.CityName = StrDict.GetCityName(CityID);
        newCity.StorageVolume = StorageVolume;
        newCity.prefab = prefab;

        newCity.prefab.TabIndex = CityID;
        newCity.prefab.Click += OnClickCity;
        newCity.prefab.MouseDown += OnCityPanelMouseDown;
        newCity.prefab.MouseUp += OnCityPanelMouseUp;
        newCity.prefab.MouseMove += OnCityPanelMouseMove;
        // A guard id of 0 or less means no guard, and GuardName is left unset.
        if (newCity.GuardID > 0)
        {
            newCity.GuardName = CommonUtil.GetObjectName(4, GameData.cortegeList[newCity.GuardID].typeID);
        }
        CityList.Add(CityID,newCity);

        // Must follow Add, because CheckCanSilver looks the city up by id.
        CheckCanSilver(CityID);
        
    }

    // 检测当前城池能否取银子
    bool CheckCanSilver( int CityID )
    {
        // Recomputes CanTaleSilver and returns it. For example, with storage 1000, CurSilver 250
        // gives 0.25 (false) and 260 gives 0.26 (true). A StorageVolume of 0 gives Infinity for
        // positive silver, which passes, and NaN for zero silver, which fails.
        CityData curCityData = CityList[CityID];
        float silverRatio = (float)curCityData.CurSilver / (float)curCityData.StorageVolume;
        if ( curCityData.status == CityStatus.HasGuard && silverRatio > 0.25f)
        {
            curCityData.CanTaleSilver = true;
            return true;
        }
        else
        {
            curCityData.CanTaleSilver = false;
            return false;
        }
    }

    private void ShowCityEffect( int CityID )
    {
        // HasOpened cities get the open effect. Collectable cities then replace whatever effect
        // they have with the silver effect. CanTaleSilver needs HasGuard, so while the flag is
        // current at most one branch runs; otherwise the existing effect is kept.
        if (CityList[CityID].status == CityStatus.HasOpened )
        { 
            GameObject effect = ShowOpenEffect(CityList[CityID].prefab);
            CityList[CityID].effect = effect;
        }

        if( CityList[CityID].CanTaleSilver )
        {
            if (CityList[CityID].effect != null)
            {
                Object.Destroy(CityList[CityID].effect);
            }
            GameObject effect = ShowCanSilverEffect(CityList[CityID].prefab);
            CityList[CityID].effect = effect;
        }
    }

    // 显示下个开启的城池
    void ShowNextOpenCity()
    {
        // Scans config entries from the current level upward and marks only the first one with a
        // nonzero open_city_id. Entry i is labelled as level i + 1. For example, at level 2 the
        // scan starts at entry 2, shown as level 3.
        for (int i = OfficialLevel; i < OfficialConfig.Count; i++)
        {
            JToken nextOpenCity = OfficialConfig[i] as JObject;
            if( nextOpenCity["open_city_id"].ToInt() != 0 )
            {
                string CityName = string.Format( StrDict.GetStr("open_city_2"), StrDict.GetOfficialName(i+1) );
                gameObject.FindCtl(CommonUtil.Strcat("root_panel/city_panel/city_list/{0}/cloud/main_tip", (nextOpenCity["open_city_id"]))).IsVisible = true;
                break;
            }
        }
    }


    // 显示banner 状态
    void RefreshBannerStatus( int CityID )
    {
        // The banner is shared by all cities. Both guard buttons are hidden first, and then the
        // city's status shows at most one of them.
        banner.IsVisible = true;
        banner.Find("change_guard").IsVisible = false;
        banner.Find("add_guard").IsVisible = false;
        CityData curCity = CityList[CityID];

        dfLabel attack = gameObject.FindCtl(banner.gameObject, "attack/Label") as dfLabel;
        switch (curCity.status)
        {
            case CityStatus.HasOpened:
                // The attack label gets a plain key string per status. Other statuses keep the
                // previous text.
                attack.Text = "duocheng";
                break;
            case CityStatus.HasNoGuard:
                attack.Text = "lianbing";
                banner.Find("add_guard").IsVisible = true;
                break;
            case CityStatus.HasGuard:
                // HasGuard needs the guard's id in GameData.cortegeList, for its icon.
                CortegeProperty cortege = GameData.cortegeList[curCity.GuardID];
                attack.Text = "lianbing";
                dfLabel GuardName = gameObject.FindCtl(banner.gameObject, "change_guard/guard_name") as dfLabel;
                GuardName.Text = curCity.GuardName;
                dfSprite Badge = gameObject.FindCtl(banner.gameObject, "change_guard/guard_icon") as dfSprite;
                CommonUtil.SetIcon(Badge, (int)ePackageType.CORTEGE, cortege.typeID);
                banner.Find("change_guard").IsVisible = true;
                break;
        }
        Tutorial.CallbackFunc callfunc = delegate (int _attr)
        {
            gameObject.FindCtl("root_panel/main_panel/banner/attack").DoClick();
        };
        Tutorial.CallbackFunc callfunc1 = delegate (int _attr)
        {
            gameObject.FindCtl("root_panel/main_panel/banner/change_guard").DoClick();
        };
        Tutorial.GetInstance().ProcessExtra(6, 2, new Tutorial.CallbackFunc[] { callfunc, callfunc1 }, null, new dfControl[] { gameObject.FindCtl("root_panel/main_panel/banner/attack"), gameObject.FindCtl("root_panel/main_panel/banner/change_guard") });


            // Prizes come from the city config, not the server reply, so every city in CityList
            // needs a fight_prize_list there.
            JObject config = CityConfig[CityID.ToString()] as JObject;
            JArray fightPrizeList = config["fight_prize_list"] as JArray;

            // 城池掉落物品
            for (int i = 0; i < 4; i++)
            {
                dfSprite itemNode = banner.transform.Find(CommonUtil.Strcat("item{0}", i + 1)).GetComponent<dfSprite>() as dfSprite;
                dfLabel itemNameNode = itemNode.transform.Find(CommonUtil.Strcat("item_name")).GetComponent<dfLabel>() as dfLabel;

                if (i >= fightPrizeList.Count)
                {
                    itemNode.IsVisible = false;
                }
                else
                {
                    JObject prize = fightPrizeList[i] as JObject;
                    CommonUtil.SetIcon(itemNode, (int)prize["object_type"], (int)prize["attach_type"]);
                    itemNameNode.Text = CommonUtil.GetObjectName((int)prize["object_type"], (int)prize["attach_type"]);
                    int quality = CommonUtil.GetQuality((int)prize["object_type"], (int)prize["attach_type"]);
                    itemNameNode.SetQualityColor(quality);

                    // The banner is reused across cities, so old click handlers are stripped
                    // before the new one is added. Without this, one click would show the info of
                    // every city shown before.
                    ClearAllEvents(itemNode);

                    // prize is declared inside the loop, so each slot's lambda captures its own
                    // prize.
                    itemNode.Click += (control, args) =>
                    {
                        CommonUtil.ShowInfo((int)prize["object_type"], (int)prize["attach_type"]);
                    };

                    // Object types 10 and 17 show the fragment marker.
                    if ((int)prize["object_type"] == 10 || (int)prize["object_type"] == 17)
                    {
                        itemNode.Find("fragment").IsVisible = true;
                    }
                    else
                    {
                        itemNode.Find("fragment").IsVisible = false;
                    }
                }
            }
    }


    /// <summary>
    /// Strips handlers by reflection. For each event it looks for an instance field with the same
    /// name on the declaring type and sets it to null. Events without such a field are left
    /// unchanged, and an exception on one event is ignored so the loop goes on.
    /// </summary>
    public static void ClearAllEvents(object objectHasEvents)
    {
        if (objectHasEvents == null)
        {
            return;
        }

        System.Reflection.EventInfo[] events = objectHasEvents.GetType().GetEvents(
            System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.Public);

        if (events == null || events.Length < 1)
        {
            return;
        }

        for (int i = 0; i < events.Length; i++)
        {
            try
            {
                System.Reflection.EventInfo evt = events[i];
                System.Reflection.FieldInfo field = evt.DeclaringType.GetField(evt.Name,
                    System.Reflection.BindingFlags.Instance
                    | System.Reflection.BindingFlags.NonPublic);


                if (field != null)
                {
                    field.SetValue(objectHasEvents, null);
                }
            }
            catch { }
        }
    }
    // 显示新城池板动画
    void PlayNewCityAnimation(int CityID)
    {
        // Swaps the new city's tip: main_tip off and main_tip2 on. OnClickCity later hides
        // main_tip2 and plays the cloud tween.
        gameObject.FindCtl(CommonUtil.Strcat("root_panel/city_panel/city_list/{0}/cloud/main_tip", CityID)).IsVisible = false;
        gameObject.FindCtl(CommonUtil.Strcat("root_panel/city_panel/city_list/{0}/cloud/main_tip2", CityID)).IsVisible = true;
        dfTweenVector3 tween = gameObject.FindGo("root_panel/city_panel").GetComponent<dfTweenVector3>();
        // The tween starts from the current position, so it does not jump back after a drag.
        tween.StartValue = gameObject.FindCtl("root_panel/city_panel").RelativePosition;
        tween.EndValue = GetMoveToCityVector(CityID);
        tween.Play();
    }

    // 移动城池panel动画
    public void PlayMoveToCityAnimation(int CityID)
    {
        dfTweenVector3 tween = gameObject.FindGo("root_panel/city_panel").GetComponent<dfTweenVector3>();
        tween.StartValue = gameObject.FindCtl("root_panel/city_panel").RelativePosition;
        tween.EndValue = GetMoveToCityVector(CityID);
        tween.Play();
    }


    /// <summary>
    /// Puts the city at GUI point (570, 300), clamped to the panel's range. For example, a city at
    /// (900, 500) gives (-330, -200). A city at (200, 100) gives (370, 200), which clamps to (0,
    /// 0).
    /// </summary>
    Vector3 GetMoveToCityVector( int CityID )
    {
        Vector3 MyPosition = CityList[CityID].prefab.RelativePosition;
        Vector3 DestPosition = new Vector3(0,0,0);

        DestPosition.x = 570 - MyPosition.x;
        DestPosition.y = 300- MyPosition.y;

        // 不能再左边留出空间
        DestPosition.x = Math.Min(DestPosition.x, 0);
        DestPosition.y = Math.Min(DestPosition.y, 0);

        DestPosition.x = Math.Max(DestPosition.x, -1280);
        DestPosition.y = Math.Max(DestPosition.y, -720);
        return DestPosition;
    }


    // 显示可开启动画
    GameObject ShowOpenEffect(dfControl root)
    {
        // Parented to the city prefab so it moves with the panel. The caller stores it in
        // CityData.effect.
        GameObject effect = Object.Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI-kezhandou-2")) as GameObject;
        effect.transform.parent = root.transform;
        effect.transform.localPosition = new Vector3(-0.18f, -0.31f, 0.0f);
        return effect;
    }
    // 显示可收取动画
    GameObject ShowCanSilverEffect(dfControl root)
    {
        GameObject effect = Object.Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI-silver-1")) as GameObject;
        effect.transform.parent = root.transform;
        effect.transform.localPosition = new Vector3(0.0333f, 0.1f, 0.0f);
        return effect;
    }
    // 显示获取银子动画
    void ShowGetSilverEffect(dfControl root)
    {
        GameObject effect = Object.Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI-silver-2")) as GameObject;
        effect.transform.parent = root.transform;
        effect.transform.localPosition = new Vector3(0.0f, 0.0f, -0.5f);
        // This effect is never stored in CityData. The SelfDestroy component is the only thing
        // that removes it.
        if (null == effect.GetComponent<SelfDestroy>())
        {
            effect.AddComponent<SelfDestroy>();
        }
    }


    void CalaTotalSilverInfo()
    {

    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDestroy. CityPanel must already exist,
    /// so Start calls AddCityPanel first.
    /// </summary>
    private void RegisterAllEvent()
    {
        // 退出
        gameObject.FindCtl("root_panel/main_panel/CloseBtn").Click += OnClickCloseBtn;
        // 玩法说明
        gameObject.FindCtl("root_panel/main_panel/IntroductionBtn").Click += OnClickIntroductionBtn;
        // 进入探索界面
        gameObject.FindCtl("root_panel/main_panel/ExplorerBtn/Button").Click += OnClickExplorerBtn;
        // 领银子
        gameObject.FindCtl("root_panel/main_panel/SilverBtn/Button").Click += OnClickSilverBtn;

        // 官位
        gameObject.FindCtl("root_panel/main_panel/OfficerBtn/Button").Click += OnClickOfficerBtn;

        // 点击不能点击的区域
        gameObject.FindCtl("root_panel/city_panel/city_list/blank_panel").Click += OnClickBlank;
        // 点击等级提示
        gameObject.FindCtl("root_panel/main_panel/level_hint_panel/Button").Click += OnClickCloseLevelHint;
        // 技能界面
        gameObject.FindCtl("root_panel/main_panel/SkillBtn").Click += SkillOpen;
        // 换将
        gameObject.FindCtl("root_panel/main_panel/banner/change_guard").Click += OnClickChangGuardBtn;
        gameObject.FindCtl("root_panel/main_panel/banner/add_guard").Click += OnClickAddGuardBtn;
        gameObject.FindCtl("root_panel/main_panel/banner/attack").Click += OnClickAttackBtn;

        // 鼠标拖动城池panel
        CityPanel.MouseDown += OnCityPanelMouseDown;
        CityPanel.MouseUp += OnCityPanelMouseUp;
        CityPanel.MouseMove += OnCityPanelMouseMove;
        
        // Server replies are routed by request type to the handlers below. OnDestroy unregisters
        // the same five.
        MsgHandler.RegistRequestFun(eMsgRequestType.ProtoCityInfo, OnInitMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.ProtoTakeSilver, OnTakeCitySilver);
        MsgHandler.RegistRequestFun(eMsgRequestType.ProtoUpgradeOfficialLevel, OnUpgradeOfficialLevel);
        MsgHandler.RegistRequestFun(eMsgRequestType.ProtoPutGuard, OnPutGuardResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.ProtoRefreshSilver, OnRefreshSilverRet);

    }

    // 销毁时
    void OnDestroy()
    {
        // 退出
        gameObject.FindCtl("root_panel/main_panel/CloseBtn").Click -= OnClickCloseBtn;
        // 玩法说明
        gameObject.FindCtl("root_panel/main_panel/IntroductionBtn").Click -= OnClickIntroductionBtn;
        // 进入探索界面
        gameObject.FindCtl("root_panel/main_panel/ExplorerBtn/Button").Click -= OnClickExplorerBtn;
        // 领银子
        gameObject.FindCtl("root_panel/main_panel/SilverBtn/Button").Click -= OnClickSilverBtn;
        // 官位
        gameObject.FindCtl("root_panel/main_panel/OfficerBtn/Button").Click -= OnClickOfficerBtn;
            
        // 点击不能点击的区域
        gameObject.FindCtl("root_panel/city_panel/city_list/blank_panel").Click -= OnClickBlank;
        // 点击等级提示
        gameObject.FindCtl("root_panel/main_panel/level_hint_panel/Button").Click -= OnClickCloseLevelHint;
        // 技能界面
        gameObject.FindCtl("root_panel/main_panel/SkillBtn").Click -= SkillOpen;
        // 换将
        gameObject.FindCtl("root_panel/main_panel/banner/change_guard").Click -= OnClickChangGuardBtn;
        gameObject.FindCtl("root_panel/main_panel/banner/add_guard").Click -= OnClickAddGuardBtn;
        gameObject.FindCtl("root_panel/main_panel/banner/attack").Click -= OnClickAttackBtn;

        // 鼠标拖动城池panel
        CityPanel.MouseDown -= OnCityPanelMouseDown;
        CityPanel.MouseUp -= OnCityPanelMouseUp;
        CityPanel.MouseMove -= OnCityPanelMouseMove;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.ProtoCityInfo, OnInitMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ProtoTakeSilver, OnTakeCitySilver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ProtoUpgradeOfficialLevel, OnUpgradeOfficialLevel);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ProtoPutGuard, OnPutGuardResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ProtoRefreshSilver, OnRefreshSilverRet);

        // Removes the per-city handlers added in AddOneCity and OpenNewCity, for the cities in the
        // current CityList.
        foreach( CityData curCity in CityList.Values )
        {
            curCity.prefab.Click -= OnClickCity;
            curCity.prefab.MouseDown -= OnCityPanelMouseDown;
            curCity.prefab.MouseUp -= OnCityPanelMouseUp;
            curCity.prefab.MouseMove -= OnCityPanelMouseMove;
        }
    }

    void AddCityPanel()
    {
        // The instance is renamed to city_panel so the many "root_panel/city_panel" path lookups
        // find it.
        CityPanel = gameObject.FindCtl("root_panel").AddPrefab("UIPanel/ZhuLuUI/city_panel");
        CityPanel.name = "city_panel";
        CityPanel.ZOrder = 0;

        // Start position, also restored by tutorial callbacks in OnInitMsg and OnPutGuardResult.
        CityPanel.RelativePosition = new Vector2(-310, -83);

        dfControl BgPanel = CityPanel.Find("bg").GetComponent<dfControl>();
        float fScreenRatio = (float)Screen.width / (float)Screen.height;
        // Screen ratios strictly between 1.3 and 1.4, such as 4:3 (about 1.333), get a 1600-high
        // background.
        if (fScreenRatio > 1.3f && fScreenRatio < 1.4f)
        {
            BgPanel.Height = 1600;
        }
    }

    private void RefreshOfficerDot()
    {
        // Entry OfficialLevel is read as the next level's requirement. For example, need_star 30
        // with StarCount 30 shows the dot.
        JObject nextOfficer = OfficialConfig[OfficialLevel] as JObject;
        officerDot.IsVisible = StarCount >= Convert.ToInt32(nextOfficer["need_star"]);
    }

    void Awake()
    {
        MainFrameUIHandle.Create(gameObject.FindGo("root_panel"), (int)MainFrameType.ZhuluListWithoutClose);
        // Sent before Start has registered OnInitMsg.
        SendInitMsg();
    }

	// Use this for initialization
	void Start () {
        IsMouseDown = false;
        // The order matters. CityPanel and banner must exist before handlers use them, and
        // officerDot is created after RegisterAllEvent.
        AddCityPanel();
        banner = gameObject.FindCtl("root_panel/main_panel/banner");

        RegisterAllEvent();
        // z好像不太对
        Vector3 tempPos = gameObject.FindGo("root_panel").transform.localPosition; 
        // Sets the root panel's local Z to 6 and keeps its X and Y.
        tempPos.z = 6;
        gameObject.FindGo("root_panel").transform.localPosition = tempPos;
        // 缘份点提示
        officerDot = CommonUtil.HotDotTip(gameObject.FindCtl("root_panel/main_panel/OfficerBtn"), new Vector2(100, 0));
    }
}
