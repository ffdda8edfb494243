/*
 * Builds one activity entry in the activity list and opens the matching activity screen when its
 * image is clicked. Create instantiates the item prefab at a horizontal offset in the layout panel
 * and sets its icon. It then attaches this component, gives it the root panel, the item and the
 * ActivityInfo, and calls Init. Init runs the base setup and, for the Manghan type, shows whether
 * the activity is outside its open time or already done. Init also hooks the click handler and
 * builds the HasEat delegate, which the Manghan screen receives so it can mark this entry done
 * later. OnDestroy unhooks the click.
 */
using UnityEngine;

public class RichangInfoSlot : ActivityInfoSlotBase
{
    public static RichangInfoSlot Create(dfControl RootPanel, dfControl LayoutlPanel, ActivityInfo Info, int Offset)
    {
        // Offset moves the item along x only; for example, an Offset of 200 places it at (200, 0)
        // inside LayoutlPanel.
        dfControl item = LayoutlPanel.AddPrefabWithPosition("UIPanel/ActivityUI/ItemPanel", new Vector3(Offset,0));
        var sprite = item.Find("ItemImage") as dfTextureSprite;
        sprite.Texture = ResourceManager.Instance.LoadResource("Bkg/Texture/Activity_icon/duobaoicon") as Texture;
        var infoslot = item.gameObject.AddComponent<RichangInfoSlot>();
        infoslot.RootPanel = RootPanel;
        infoslot.MainPanel = item;
        infoslot.activityInfo = Info;
        // The fields are assigned before Init because Init and ShowManhan read activityInfo.
        infoslot.Init();
        return infoslot;
    }

    public CallBackVoid HasEat;
    /// <summary>
    /// This matches the done state drawn by ShowManhan: the background and "already" sprite are
    /// shown and the description is hidden. It applies only to the Manghan type.
    /// </summary>
    public void OnHasEat()
    {
        if(activityInfo.type == (int)ActivityFunction.Manghan)
        {
            ItemBgPanel.IsVisible = true;
            AlreadySprite.IsVisible = true;
            ItemDescLabel.IsVisible = false;
        }
    }

    void Init()
    {
        base.Init();
        if (CheckMinlevel() && activityInfo.type == (int)ActivityFunction.Manghan)
        {
            ShowManhan();
        }
        ItemImage.Click += OnClickEvent;
        // HasEat wraps OnHasEat, and OnClickEvent passes it to EatFoodUIHandle.Create.
        HasEat = new CallBackVoid(OnHasEat);
    }
    void ShowManhan()
    {
        // Outside open time, the description turns red with the time notice. Inside open time, the
        // entry is marked done only when plusInfo exists and its "is_done" value reads as true.
        if (!activityInfo.isOpenTime)
        {
            ItemBgPanel.IsVisible = true;
            ItemDescLabel.Text = StrDict.GetStr("activity_manhanquanxi_time");
            ItemDescLabel.SetColorRed();
        }
        else
        {
            if (activityInfo.plusInfo != null)
            {
                bool isDone = MsgValueExtensions.ToBool(activityInfo.plusInfo["is_done"]);
                if (isDone)
                {
                    ItemBgPanel.IsVisible = true;
                    AlreadySprite.IsVisible = true;
                    ItemDescLabel.IsVisible = false;
                }
            }
        }
    }
    void OnDestroy()
    {
        base.OnDestroy();
        ItemImage.Click -= OnClickEvent;
    }

    private void OnClickEvent(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int playerLevel = GameData.PlayerLevel;
        // For example, a level-20 player clicking an activity with minLevel 25 gets the level hint
        // with 25 appended, and no screen opens.
        if (playerLevel < activityInfo.minLevel)
        {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("open_less_level"), activityInfo.minLevel));
            return;
        }

        switch (activityInfo.type)
        {
            case (int)ActivityFunction.Manghan:
                EatFoodUIHandle.Create(HasEat);
                break;
            case (int)ActivityFunction.Boss:
                ResolveAltarUIHandle.Create();
                break;
            case (int)ActivityFunction.Mingjiang:
                MingjiangUIHandle.CreateMingjiang(null);
                break;
            case (int)ActivityFunction.Shanggumaolu:
                Sangumaolu.Create();
                break;
            case (int)ActivityFunction.Prepare:
                ExamUIHandle.Create(RootPanel);
                break;
            // Any activity type not listed here only shows a notice that the screen is not
            // available.
            default:
                CommonUtil.DisplayHint(StrDict.GetStr("wait_interface"));
                break;
        }
    }
}
