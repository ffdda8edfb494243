/*
 * Base for one entry in the activity list. Init finds the child controls under MainPanel and loads
 * the icon for the activity's type from a static table. It shows a multiplier sprite when the
 * matching event is open with a multiplier other than 1, and wires press and release tint handlers
 * that OnDestroy removes. Subclasses must set activityInfo and MainPanel before calling Init;
 * CheckMinlevel can then mark the entry as locked.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityInfoSlotBase : MonoBehaviour
{
    public dfControl MainPanel;
    public dfControl RootPanel;
    public dfTextureSprite ItemImage;
    public dfControl ItemBgPanel;
    public dfSprite AlreadySprite;
    public dfLabel ItemDescLabel;
    public dfSprite FanBeiSprite;
    protected int activityType;
    private int role_level = GameData.PlayerLevel;
    protected ActivityInfo activityInfo;

    /// <summary>
    /// Maps an activity type number to an icon file name; types not listed keep whatever texture
    /// ItemImage already has.
    /// </summary>
    protected static readonly Dictionary<int, string> PicPaths;
    /// <summary>
    /// Only three activity types can show the multiplier sprite; each maps to the event whose
    /// multiplier is checked and the sprite name to display.
    /// </summary>
    protected static readonly Dictionary<ActivityType, KeyValuePair<HuoDongType, string>> FanBeiMaps;
    protected static readonly string iconPathPre;
    static ActivityInfoSlotBase()
    {
        var pair = new Dictionary<int, string>();
        pair[(int)ActivityType.TYPE5] = "duobaoicon"; 
        pair[(int)ActivityType.TYPE7] = "manyiicon";
        pair[(int)ActivityType.TYPE6] = "yingxiongicon";
        pair[(int)ActivityType.TYPE9] = "zhuluicon";
        pair[(int)ActivityType.TYPE10] = "loulanicon";
        pair[(int)ActivityType.TYPE8] = "shachangicon";
        pair[(int)ActivityType.TYPE2] = "lianhunicon";
        pair[(int)ActivityType.TYPE4] = "manhanquanxiicon";
        pair[(int)ActivityType.TYPE11] = "mingjiangbaifangicon";
        pair[(int)ActivityType.TYPE12] = "guoguanzhanjiangicon";
        pair[(int)ActivityType.TYPE13] = "sangumaolu";
        pair[(int)ActivityType.TYPE15] = "exam";
        PicPaths = pair;

        var pair2 = new Dictionary<ActivityType, KeyValuePair<HuoDongType, string>>();
        pair2[ActivityType.TYPE6] = new KeyValuePair<HuoDongType, string>(HuoDongType.ZHULUKINGDOM, "fanbeijiangli");
        pair2[ActivityType.TYPE8] = new KeyValuePair<HuoDongType, string>(HuoDongType.ZHANSHACHANG, "fanbeicishu");
        pair2[ActivityType.TYPE9] = new KeyValuePair<HuoDongType, string>(HuoDongType.FIGHTKING, "fanbeicishu");
        FanBeiMaps = pair2;

        iconPathPre = "Bkg/Texture/Activity_icon/";
    }

    /// <summary>
    /// FindControls runs first because it replaces the Inspector references with the children found
    /// under MainPanel, and everything below uses them. E.g. the type mapped to "exam" loads
    /// "Bkg/Texture/Activity_icon/exam".
    /// </summary>
    protected void Init()
    {
        FindControls();
        if(PicPaths.ContainsKey(activityInfo.type))
        {
            string iconPath = CommonUtil.Strcat("{0}{1}", iconPathPre, PicPaths[activityInfo.type]);
            ItemImage.Texture = ResourceManager.Instance.LoadResource(iconPath) as Texture;
        }

        ActivityType tp = (ActivityType)activityInfo.type;
        if(FanBeiMaps.ContainsKey(tp))
        {
            var pair = FanBeiMaps[tp];
            HuoDongType huoDongType = pair.Key;
            // The sprite is set only when the event is open and GameData holds a multiplier for it
            // other than 1; a missing entry or a value of 1 leaves the sprite unchanged.
            if(HuoDongListUI.IsHuoDongOpen(huoDongType))
            {
                if (GameData.CommonFanBeiTimes.ContainsKey(huoDongType) && GameData.CommonFanBeiTimes[huoDongType] != 1)
                {
                    FanBeiSprite.SetSpriteName(pair.Value);
                }
            }
        }
        

        // OnDestroy removes these subscriptions. Init should run once per slot, since a second
        // call would add the handlers again.
        ItemImage.MouseDown += OnMouseDownEvent;
        ItemImage.MouseUp += OnMouseUpEvent;
    }

    protected void OnDestroy()
    {
        ItemImage.MouseDown -= OnMouseDownEvent;
        ItemImage.MouseUp -= OnMouseUpEvent;
    }

    private void FindControls()
    {
        ItemImage = MainPanel.Find("ItemImage") as dfTextureSprite;
        ItemBgPanel = MainPanel.Find("ItemBgPanel");
        AlreadySprite = MainPanel.Find("AlreadySprite") as dfSprite;
        ItemDescLabel = MainPanel.Find("ItemDescLabel") as dfLabel;
        FanBeiSprite = MainPanel.Find("FanBeiSprite") as dfSprite;
    }

    /// <summary>
    /// Tints the icon darker and slightly transparent while pressed; OnMouseUpEvent restores full
    /// opaque white, which leaves the texture untinted.
    /// </summary>
    private void OnMouseDownEvent(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ItemImage.Color = new Color32(90, 90, 90, 220);
    }

    private void OnMouseUpEvent(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ItemImage.Color = new Color32(255, 255, 255, 255);
    }

    /// <summary>
    /// Reads the current player level on each call. E.g. at level 10 with minLevel 15, the
    /// background panel appears, the label shows the localized text followed by 15 in red, and
    /// false is returned. At level 15 or above nothing changes and true is returned.
    /// </summary>
    protected bool CheckMinlevel()
    {
        int role_level = GameData.PlayerLevel;
        if (role_level < activityInfo.minLevel)
        {
            ItemBgPanel.IsVisible = true;
            ItemDescLabel.Text = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), activityInfo.minLevel);
            ItemDescLabel.SetColorRed();
            return false;
        }
        else
        {
            return true;
        }
    }

}
