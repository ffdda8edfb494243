/*
 * Shows a reward panel that lists up to three prizes in fixed slots. Create claims the static
 * showFlag, fetches the panel, attaches this component and hands it the prize list, root and title
 * before Unity calls Start. Start fills one preset slot per prize, stacks the slots vertically and
 * grows the panel to fit. IsJiaShuMa marks some random-prize items with an effect. Either button
 * destroys the panel, and OnDestroy clears showFlag so the panel can be opened again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


//领取物品界面
public class PriceLessThanFour : MonoBehaviour
{
    /// <summary>
    /// Static gate shared by every instance: while it is true, Create returns without building a
    /// second panel, and OnDestroy resets it.
    /// </summary>
    public static bool showFlag = false;
    private dfControl root;
    private dfControl ListPanel;

    private dfControl ItemPanel1;
    private dfControl ItemPanel2;
    private dfControl ItemPanel3;

    private dfLabel Title;

    private dfSprite Debris1;
    private dfSprite Sprite1;
    private dfLabel Name1;


    private dfSprite Debris2;
    private dfSprite Sprite2;
    private dfLabel Name2;

    private dfSprite Debris3;
    private dfSprite Sprite3;
    private dfLabel Name3;


    /// <summary>
    /// Already translated title text; IsJiaShuMa compares it to decide whether prizes get the
    /// highlight effect.
    /// </summary>
    public string customTitle;

    private dfControl SureButton;
    private dfControl BackButton;
    public List<PrizeTable> prizeList;

    public static void Create(GameObject parent, List<PrizeTable> prizeList, string customTitle)
    {
        // Checked and set before any other work, so a second call while the panel is open does
        // nothing.
        if (showFlag) return;
        showFlag = true;

        dfControl parentDfControl = parent.GetComponent<dfControl>();
        dfControl root = CommonUtil.GetDfControl("UIPanel/CommonPanel/PriceLessThanFourPanel");
        
        root.BringToFront();

        //绑定到对应脚本上
        root.gameObject.AddComponent<PriceLessThanFour>();
        // Fields are assigned here and not in Start because Start runs later and reads prizeList
        // and root, so both must already be set by then.
        root.gameObject.GetComponent<PriceLessThanFour>().prizeList = prizeList;

        //find层级下的必须值
        root.gameObject.GetComponent<PriceLessThanFour>().root = root;
        root.gameObject.GetComponent<PriceLessThanFour>().Title = root.Find("Title").GetComponent<dfLabel>();
        
        // An empty title leaves the panel's own Title text in place and customTitle null, so
        // IsJiaShuMa adds no effects.
        if (customTitle.Length > 0)
        {
            //已经被翻译的文字，使用的时候就不需要多余翻译
            root.gameObject.GetComponent<PriceLessThanFour>().Title.Text = customTitle;
            root.gameObject.GetComponent<PriceLessThanFour>().customTitle = customTitle;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Without a prize list nothing is looked up or filled and the buttons get no click
        // handler.
        if (prizeList == null)
        {
            return;
        }
        ListPanel = root.Find("ListPanel");

        ItemPanel1 = root.Find("ItemPanel1");
        ItemPanel2 = root.Find("ItemPanel2");
        ItemPanel3 = root.Find("ItemPanel3");

        Name1 = root.Find("Name1").GetComponent<dfLabel>();
        Debris1 = root.Find("Debris1").GetComponent<dfSprite>();
        Sprite1 = root.Find("Sprite1").GetComponent<dfSprite>();


        Debris2 = root.Find("Debris2").GetComponent<dfSprite>();
        Sprite2 = root.Find("Sprite2").GetComponent<dfSprite>();
        Name2 = root.Find("Name2").GetComponent<dfLabel>();

        Debris3 = root.Find("Debris3").GetComponent<dfSprite>();
        Sprite3 = root.Find("Sprite3").GetComponent<dfSprite>();
        Name3 = root.Find("Name3").GetComponent<dfLabel>();


        SureButton = root.Find("SureButton");
        BackButton = root.Find("BackButton");

        // Both buttons share one handler, so Back behaves exactly like confirm.
        SureButton.Click += this.SureBtnClickHandle;
        BackButton.Click += this.SureBtnClickHandle;

        // Each slot block runs only when the list reaches its index, so prizes past the third are
        // not shown.
        if (prizeList.Count >= 1)
        { 
            ItemPanel1.IsVisible = true;
            // The label reads as the object name, then 'x', then the count formatted by
            // TrasformSliverCount.
            Name1.Text = CommonUtil.Strcat("{0}x{1}", CommonUtil.GetObjectName(prizeList[0].objectType, prizeList[0].attachType), CommonUtil.TrasformSliverCount(prizeList[0].attachCount.ToString()));
            CommonUtil.SetIcon(Sprite1, prizeList[0].objectType, prizeList[0].attachType);

            CommonUtil.SetRewardNameColor(Name1, prizeList[0].objectType, prizeList[0].attachType);

            // The debris sprite is switched on only for pets and cards.
            if (prizeList[0].objectType == (int)eObjectType.Pet || prizeList[0].objectType == (int)eObjectType.Card) //宠物和英雄
            {
                Debris1.IsVisible = true;
            }
            // Every filled slot rewrites ListPanel.Height, so the final value follows the lowest
            // visible slot plus a 20 margin.
            ListPanel.Height = ItemPanel1.RelativePosition.y + ItemPanel1.Height + 20;

            IsJiaShuMa(Sprite1, prizeList[0].objectType, prizeList[0].attachType);
        }

        if (prizeList.Count >= 2)
        {
            ItemPanel2.IsVisible = true;
            Name2.Text = CommonUtil.Strcat("{0}x{1}", CommonUtil.GetObjectName(prizeList[1].objectType, prizeList[1].attachType), CommonUtil.TrasformSliverCount(prizeList[1].attachCount.ToString()));
            CommonUtil.SetIcon(Sprite2, prizeList[1].objectType, prizeList[1].attachType);
            CommonUtil.SetRewardNameColor(Name2, prizeList[1].objectType, prizeList[1].attachType);

            if (prizeList[1].objectType == (int)eObjectType.Pet || prizeList[1].objectType == (int)eObjectType.Card) //宠物和英雄
            {
                Debris2.IsVisible = true;
            }
            // Slot 2 is pushed down from its prefab position by one slot height plus 30; for
            // example, starting at y 10 with Height 100 it lands at y 140.
            ItemPanel2.SetRelativePosition(new Vector2(ItemPanel2.Position.x, (ItemPanel2.RelativePosition.y + ItemPanel2.Height + 30)));
            ListPanel.Height = ItemPanel2.RelativePosition.y + ItemPanel2.Height + 20;

            IsJiaShuMa(Sprite2, prizeList[1].objectType, prizeList[1].attachType);
        }

        if (prizeList.Count >= 3)
        {
            ItemPanel3.IsVisible = true;
            Name3.Text = CommonUtil.Strcat("{0}x{1}", CommonUtil.GetObjectName(prizeList[2].objectType, prizeList[2].attachType), CommonUtil.TrasformSliverCount(prizeList[2].attachCount.ToString()));
            CommonUtil.SetIcon(Sprite3, prizeList[2].objectType, prizeList[2].attachType);
            CommonUtil.SetRewardNameColor(Name3, prizeList[2].objectType, prizeList[2].attachType);

            if (prizeList[2].objectType == (int)eObjectType.Pet || prizeList[2].objectType == (int)eObjectType.Card) //宠物和英雄
            {
                Debris3.IsVisible = true;
            }
            // Slot 3 is pushed down two steps of Height plus 30; for example, y 10 with Height 100
            // gives y 270.
            ItemPanel3.SetRelativePosition(new Vector2(ItemPanel3.Position.x, (ItemPanel3.RelativePosition.y + (ItemPanel3.Height + 30) * 2)));
            ListPanel.Height = ItemPanel3.RelativePosition.y + ItemPanel3.Height + 20;

            IsJiaShuMa(Sprite3, prizeList[2].objectType, prizeList[2].attachType);
        }

        // The panel grows by one step of ItemPanel3.Height plus 30 for each prize after the first:
        // one prize leaves it unchanged, and three prizes with Height 100 add 260.
        root.Height = root.Height + (ItemPanel3.Height + 30) * (prizeList.Count - 1);
    }

    /// <summary>
    /// Adds the baopao2 effect as a child of the given sprite only when the title is the
    /// random-prize title (translated or the raw key), the prize is a rune or pet, and its item
    /// config is a HighLevelRune of quality 1.
    /// </summary>
    public void IsJiaShuMa(dfSprite Sprite3, int object_type, int attach_type)
    {
        if (customTitle != null && customTitle.Length > 0)
        {
            if (customTitle.Equals(StrDict.GetStr("random_prize")) || customTitle.Equals("random_prize"))
            {
                //评分，4 4 5星
                if (object_type == (int)eObjectType.Rune || object_type == (int)eObjectType.Pet)
                {
                    ItemConfig itemConfig = ItemProperty.GetItemConfig(attach_type);
                    if (itemConfig.mainType == (int)eItemCatalogue.HighLevelRune && itemConfig.quality == 1)
                    {
                        GameObject uiEffect = UnityEngine.Object.Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/baopao2")) as GameObject;
                        Sprite3.gameObject.AddChild(uiEffect);
                        uiEffect.SetLocalPosition(0.1381503f, -0.1458254f, 0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs when SureBtnClickHandle destroys the root; releasing showFlag here lets Create open the
    /// panel again.
    /// </summary>
    void OnDestroy()
    {
        showFlag = false;

        SureButton.Click -= this.SureBtnClickHandle;
        BackButton.Click -= this.SureBtnClickHandle;
    }

    /// <summary>
    /// Destroying the root removes this component too and so triggers OnDestroy; after that, step
    /// 66 and a Battle/Return notification are passed to the tutorial.
    /// </summary>
    public void SureBtnClickHandle(dfControl control, dfMouseEventArgs args)
    {
        Destroy(root.gameObject);

        Tutorial.GetInstance().ProcessTutorial(66);
        Tutorial.GetInstance().ProcessExtra((int)eTutorialMenu.Battle, (int)eTutorialCtl.Return, null, null, null);
    }
}
