/*
 * Builds one activity entry for a second group of activities and opens the matching screen when
 * its image is clicked. Create instantiates the item prefab at a horizontal offset and sets its
 * icon. It then attaches this component, gives it the root panel, the item and the ActivityInfo,
 * calls Init, and writes the given text into the Description label. Init runs the base setup,
 * shows a red time notice for the Loulan type when that activity is outside its open time, and
 * hooks the click handler. OnDestroy unhooks it.
 */
using UnityEngine;

public class ShilianInfoSlot : ActivityInfoSlotBase
{
    public static ShilianInfoSlot Create(dfControl RootPanel, dfControl LayoutlPanel, ActivityInfo Info, int Offset,string description)
    {
        dfControl item = LayoutlPanel.AddPrefabWithPosition("UIPanel/ActivityUI/ItemPanel", new Vector3(Offset, 0));
        var sprite = item.Find("ItemImage") as dfTextureSprite;
        sprite.Texture = ResourceManager.Instance.LoadResource("Bkg/Texture/Activity_icon/duobaoicon") as Texture;
        var infoslot = item.gameObject.AddComponent<ShilianInfoSlot>();
        infoslot.RootPanel = RootPanel;
        infoslot.MainPanel = item;
        infoslot.activityInfo = Info;
        // Init runs before the Description label is filled. Init uses the fields assigned above.
        infoslot.Init();
        (item.Find("Description") as dfLabel).Text = description;
        return infoslot;
    }

    void Init()
    {
        base.Init();

        if (CheckMinlevel() && activityInfo.type == (int)ActivityFunction.Loulan)
        {
            ShowLoulan();
        }
        ItemImage.Click += OnClickEvent;
    }

    /// <summary>
    /// Only the outside-open-time state is drawn here; no done marker is shown for this type.
    /// </summary>
    void ShowLoulan()
    {
        if (!activityInfo.isOpenTime)
        {
            ItemBgPanel.IsVisible = true;
            ItemDescLabel.Text = StrDict.GetStr("activity_zhengzhanloulan_time");
            ItemDescLabel.SetColorRed();
        }
    }
    void OnDestroy()
    {
        base.OnDestroy();
        ItemImage.Click -= OnClickEvent;
    }

    private void OnClickEvent(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Below minLevel, the click shows the level hint with minLevel appended and opens nothing.
        // For example, level 30 against a minimum of 35 shows the hint with 35.
        int playerLevel = GameData.PlayerLevel;
        if (playerLevel < activityInfo.minLevel)
        {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("open_less_level"), activityInfo.minLevel));
            return;
        }


        // Each listed type opens its own screen, and only the Duobao screen receives RootPanel.
        switch (activityInfo.type)
        {
            case (int)ActivityFunction.PK:
                {
                    HeroRank.Create();
                }
                break;
            case (int)ActivityFunction.Loulan:
                {
                    LouLanUIHandle.Create();
                }
                break;
            case (int)ActivityFunction.Manyishichang:
                {
                    ManyiUI.Create();
                }
                break;
            case (int)ActivityFunction.Dian:
                Shachangdianbing.CreateShachangdianbing();
                break; 
            case (int)ActivityFunction.Duobao:
                DuobaoSelectUIHandle.Create(RootPanel);
                break;
            case (int)ActivityFunction.Zhulu:
                ZhuLuViewHandler.Create(false);
                break;
            case (int)ActivityFunction.Ggzj:
                GGZJMainHandle.Create(false);
                break;
            // Types not listed here only show a notice that the screen is not available.
            default:
                CommonUtil.DisplayHint(StrDict.GetStr("wait_interface"));
                break;
        }
    }
}
