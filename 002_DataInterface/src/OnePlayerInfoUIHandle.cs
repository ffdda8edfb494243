/*
 * Builds one ranking row that shows a player's damage as a share of the total, from either a
 * family member entry or a server-wide boss entry. Both factories add the same prefab, store the
 * panels and the one-based rank through SetParams, copy their source into a fresh
 * OnePlayerInfoData and set IsMember. All of this happens before Init, because Init finds the
 * controls and Refresh immediately reads Info, Order and IsMember. Rows for the top three ranks
 * get a numbered sprite and their own background; later ranks get a plain background and a text
 * rank.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Common shape for both ranking sources, so Refresh needs only one code path.
/// </summary>
internal class OnePlayerInfoData
{
    public long Id;
    /// <summary>
    /// 玩家名字
    /// </summary>
    public string Name;

    /// <summary>
    /// 玩家伤害
    /// </summary>
    public long Damage;

    /// <summary>
    /// 所属家族名字
    /// </summary>
    public string ClanName;

    /// <summary>
    /// 等级
    /// </summary>
    public int Level;

    /// <summary>
    /// 战力
    /// </summary>
    public int Power;

    /// <summary>
    /// Drawn as one or two digit sprites; a value of 0 hides the badge.
    /// </summary>
    public int VipLevel;

    /// <summary>
    /// 一个怪物可能有不同界面形象
    /// </summary>
    public int ShowType;

    /// <summary>
    /// 总伤害
    /// </summary>
    public long TotalDamage;
}
internal class OnePlayerInfoUIHandle : MonoBehaviour
{
    public dfSprite IconSprite;
    public dfLabel LevelLabel;
    public dfSprite Vip;
    public dfLabel Name;
    public dfLabel ExpValue;
    public dfSprite ExpIcon;
    public dfControl RootPanel;
    public dfControl MainPanel;
    public dfLabel FamilyName;
    public dfLabel Damage;
    public dfSprite OrderSprite;//前三名有序图标
    public dfLabel OrderLabel;//第四名之后 没有图标
    public OnePlayerInfoData Info;
    public int Order;//序号从1开始
    public bool IsMember;//这个Pannel用在两个地方，一个是Boss排行榜中藩市列表中（FALSE），一个是家族副本中藩市列表和成员列表中的（TRUE）


    /// <summary>
    /// Background sprite for each of the top three ranks; Refresh looks it up only when Order is 3
    /// or less.
    /// </summary>
    readonly Dictionary<int, string> _topListBkgSpriteNames = new Dictionary<int, string>() { { 1, "first_place_panel" }, { 2, "second_place_panel" }, { 3, "third_place_panel" } };

    public static OnePlayerInfoUIHandle CreateFamilyList(dfControl rootPanel, dfControl scp,  FamilyMemberTopInfo info1,int index)
    {
        var panel = scp.AddPrefab("UIPanel/Family/Common/onefubenrPanel");
        var handle = panel.AddComponent<OnePlayerInfoUIHandle>();
        handle.SetParams(rootPanel, panel, index);
        handle.ParseFamilyInfo(info1);
        handle.IsMember = true;
        handle.Init();
        return handle;
    }
    public static OnePlayerInfoUIHandle CreateServerList(dfControl rootPanel, dfControl scp, BossServerTopInfo info1, int index)
    {
        var panel = scp.AddPrefab("UIPanel/Family/Common/onefubenrPanel");
        var handle = panel.AddComponent<OnePlayerInfoUIHandle>();
        handle.SetParams(rootPanel, panel,index);
        handle.ParseServerInfo(info1);
        handle.IsMember = false;
        handle.Init();
        return handle;
    }

    /// <summary>
    /// Turns the zero-based list index into the rank, so index 0 gives Order 1.
    /// </summary>
    public void SetParams(dfControl rootPanel,dfControl tPanel,int index){
        MainPanel = tPanel;
        RootPanel = rootPanel;
        Order = index+1;
    }
    public void ParseServerInfo(BossServerTopInfo info)
    {
        Info = new OnePlayerInfoData();
        Info.Id = info.Id;
        Info.Name = info.Name;
        Info.Level = info.Level;
        Info.Power = info.Power;
        Info.ShowType = info.ShowType;
        Info.Damage = info.Damage;
        Info.TotalDamage = info.TotalDamage;
        Info.VipLevel = info.VipLevel;
        Info.ClanName = info.ClanName;
    }

    /// <summary>
    /// ClanName stays null here; member rows hide the clan label, so it never appears.
    /// </summary>
    public void ParseFamilyInfo(FamilyMemberTopInfo info)
    {
        Info = new OnePlayerInfoData();
        Info.Id = info.Member.Id;
        Info.Name = info.Member.Name;
        Info.Level = info.Member.Level;
        Info.Power = info.Member.FightPower;
        Info.ShowType = info.Member.ShowType;
        Info.Damage = info.Damage;
        Info.TotalDamage = info.TotalDamage;
        Info.VipLevel = info.Member.VipLevel;
    }

    /// <summary>
    /// Requires MainPanel and Info to be set, as both factories do before calling it.
    /// </summary>
    public void Init()
    {
        FindControls();
        IconSprite.Click += OnCommonInfoClick;
        Refresh();
    }

    void OnDestroy()
    {
        IconSprite.Click -= OnCommonInfoClick;
    }

    //阵型界面
    void OnLineup(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (Info.Id == GameData.roleProperty.ID)
        {
            LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList, GameData.CheerCortegeList, GameData.EquipItemList, true);
        }
        else
        {
            CommonUtil.SendQueryLineupMsg(Info.Id);
        }
    }

    /// <summary>
    /// Unlike the member row, the icon opens the common info panel even on the current role's own
    /// entry.
    /// </summary>
    void OnCommonInfoClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        FamilyInfoCommonUIHandle.Create(RootPanel, Info.Id, Info.Name);
    }

    public void Refresh()
    {
        CommonUtil.SetIcon(IconSprite, 4, Info.ShowType);
        LevelLabel.Text = CommonUtil.Strcat("Lv.{0}", Info.Level);
        if (Info.VipLevel > 0)
        {
            if (Info.VipLevel / 10 > 0)
            {

                (Vip.Find("number1") as dfSprite).SpriteName = (Info.VipLevel / 10).ToString();
                (Vip.Find("number2") as dfSprite).SpriteName = (Info.VipLevel % 10).ToString();
            }
            else
            {
                (Vip.Find("number1") as dfSprite).SpriteName = (Info.VipLevel).ToString();
                (Vip.Find("number2") as dfSprite).IsVisible = false;
            }
            Vip.IsVisible = true;
        }
        else
        {
            Vip.IsVisible = false;
        }

        Name.Text = Info.Name;
        if (IsMember)//如果在成员列表中，看展不出来公会名字
        {
            (Name.Find("familyName") as dfLabel).IsVisible = false;
        }
        else
        {
            (Name.Find("familyName") as dfLabel).IsVisible = true;
            (Name.Find("familyName") as dfLabel).Text = Info.ClanName;
        }
        Damage.Text = Info.Damage.ToString();
        // Order 1 gets sprite z-1 and first_place_panel; Order 4 and beyond use normal_panel and
        // the rank label in place of the sprite.
        if (Order <= 3)
        {
            OrderSprite.SpriteName = CommonUtil.Strcat("z-{0}", Order);
            (MainPanel as dfPanel).BackgroundSprite = _topListBkgSpriteNames[Order];
            OrderSprite.IsVisible = true;
        }
        else
        {
            OrderSprite.IsVisible = false;
            (MainPanel as dfPanel).BackgroundSprite = "normal_panel";
            OrderLabel.IsVisible = true;
            OrderLabel.Text = CommonUtil.Strcat(StrDict.GetStr("loulan_rank"),Order);
        }

        // Share of the total as a float: 250 of 1,000 gives 0.25 for the fill and 25 in the
        // percentage text.
        float tProgress = (float)Info.Damage / (float)Info.TotalDamage;
        ExpIcon.FillAmount = tProgress;
        ExpValue.Text = CommonUtil.Strcat("{0}%", tProgress * 100);
    }

    public void FindControls()
    {
        IconSprite = MainPanel.Find("IconSprite") as dfSprite;
        LevelLabel = MainPanel.Find("Levelnumber") as dfLabel;
        Vip = MainPanel.Find("vip") as dfSprite;
        Name = MainPanel.Find("name") as dfLabel;
        Damage = MainPanel.Find("Fightingnumber") as dfLabel;
        OrderSprite = MainPanel.Find("paiming") as dfSprite;
        OrderLabel = MainPanel.Find("OrderLabel") as dfLabel;
        OrderLabel = MainPanel.Find("OrderLabel") as dfLabel;
        ExpIcon = MainPanel.Find("exp_icon") as dfSprite;
        ExpValue = MainPanel.Find("exp_value") as dfLabel;
    }
}
