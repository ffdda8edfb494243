/*
 * Shows a reward panel for any number of prizes by adding one item prefab per prize to a
 * five-column grid inside ListPanel. Create fetches the panel from the given prefab path, using a
 * default when it is null. It attaches this component and sets the root, prize list and title
 * before Start runs. Start builds and places the items, resizes ListPanel and the root to the rows
 * used, then narrows or reshapes the panel for exactly four or more than fifteen prizes. Both
 * buttons destroy the panel, and OnDestroy resets showFlag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


//领取物品界面
public class PriceMoreThanFour : MonoBehaviour
{
    public static bool showFlag = false;
    private dfControl root;
    private dfLabel Title;
    private dfControl ListPanel;
    private dfControl SureButton;
    private dfControl BackButton;
    public string customTitle;
    public List<PrizeTable> prizeList;

    public static void Create(GameObject parent, List<PrizeTable> prizeList, string customTitle, string prefab = null)
    {
        if (prefab == null)
            prefab = "UIPanel/CommonPanel/PriceMoreThanFourPanel";

        // Returns early while showFlag is true; OnDestroy clears it.
        if (showFlag)
            return;

         dfControl parentDfControl = parent.GetComponent<dfControl>();
         dfControl root = CommonUtil.GetDfControl(prefab);

        root.BringToFront();

        //绑定到对应脚本上
        root.gameObject.AddComponent<PriceMoreThanFour>();

        //find层级下的必须值
        root.gameObject.GetComponent<PriceMoreThanFour>().root = root;
        root.gameObject.GetComponent<PriceMoreThanFour>().prizeList = prizeList;
        root.gameObject.GetComponent<PriceMoreThanFour>().Title = root.Find("Title").GetComponent<dfLabel>();
        
        // An empty title keeps the prefab's text and leaves customTitle null, so IsJiaShuMa adds
        // no effects.
        if (customTitle.Length > 0)
        {
            //已经被翻译的文字，使用的时候就不需要多余翻译
            root.gameObject.GetComponent<PriceMoreThanFour>().Title.Text = customTitle;
            root.gameObject.GetComponent<PriceMoreThanFour>().customTitle = customTitle;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (prizeList == null)
        {
            return;
        }

        ListPanel = root.Find("ListPanel");
        SureButton = root.Find("SureButton");
        BackButton = root.Find("BackButton");
        Title = root.Find("Title").GetComponent<dfLabel>();

        SureButton.Click += this.SureBtnClickHandle;
        BackButton.Click += this.SureBtnClickHandle;
        // Fallback bottom used when the list is empty; otherwise it ends as the last item's bottom
        // plus 10.
        int childY = 160;
        int count = prizeList.Count;
        for (int i = 0; i < count; i++)
        {
            string DEBRIS = "Debris";
            string COUNT = "Count";
            string NAME = "Name";
            string SPRITE = "Sprite";

            PrizeTable prize = prizeList[i];
            // Each prize gets its own PriceItemPanel child; name and count are separate labels
            // here, unlike the three-slot panel.
            dfControl tmpPanel = ListPanel.AddPrefab("UIPanel/CommonPanel/PriceItemPanel");
            tmpPanel.IsVisible = true;

            if (prize.objectType == (int)eObjectType.Pet || prize.objectType == (int)eObjectType.Card)
            {
                tmpPanel.Find(DEBRIS).IsVisible = true;
            }
            tmpPanel.Find(NAME).gameObject.GetComponent<dfLabel>().Text = CommonUtil.GetObjectName(prize.objectType, prize.attachType);
            CommonUtil.SetRewardNameColor(tmpPanel.Find(NAME) as dfLabel, prize.objectType, prize.attachType);

            tmpPanel.Find(COUNT).gameObject.GetComponent<dfLabel>().Text = CommonUtil.TrasformSliverCount(prize.attachCount.ToString());
            CommonUtil.SetIcon(tmpPanel.Find(SPRITE).gameObject.GetComponent<dfSprite>(), prize.objectType, prize.attachType);

            // Five items per row: columns are 153 apart starting at x 30, and rows are Height plus
            // 15 apart starting at y 15. For example, i 7 is column 2, row 1, giving x 336 and y
            // 30 plus Height.
            tmpPanel.RelativePosition = new Vector2((30 + 153 * (i % 5)), 15 + (tmpPanel.Height + 15) * (i / 5));
            // Overwritten on each pass, so after the loop it holds the bottom of the last item,
            // which sits in the lowest row.
            childY = (int)tmpPanel.RelativePosition.y + (int)tmpPanel.Height + 10;

            IsJiaShuMa(tmpPanel.Find(SPRITE).gameObject.GetComponent<dfSprite>(), prize.objectType, prize.attachType);
        }

        // The gap between the needed and the current ListPanel height is added to the root as
        // well, so the margins around the list stay the same.
        int changeY = childY - (int)ListPanel.Height;
        ListPanel.Height = childY;
        root.Height = root.Height + changeY;

        // With four prizes only four of the five columns are used, so the list and the root each
        // lose one fifth of the list width.
        if (count == 4)
        {
            int sub = (int)ListPanel.Width / 5;
            //关系到排列方式，和上面的间隔有关
            ListPanel.Width = ListPanel.Width - sub;
            root.Width = root.Width - sub;
        }
        else if (count > 15)
        {
            // More than fifteen prizes means more than three rows, so the panel gets a fixed
            // height of 660 and the title, list and button are moved to fixed positions to fit it.
            root.Height = 660;
            root.RelativePosition = new Vector2(root.RelativePosition.x, 30);
            Title.RelativePosition = new Vector2(151, -20);
            ListPanel.RelativePosition = new Vector2(ListPanel.RelativePosition.x, 30);
            SureButton.RelativePosition = new Vector2(SureButton.RelativePosition.x, 610);
        }
    }

    public void IsJiaShuMa(dfSprite Sprite3, int object_type, int attach_type)
    {
        //评分，4 4 5星
        if (customTitle != null && customTitle.Length > 0)
        {
            if (customTitle.Equals(StrDict.GetStr("random_prize")) || customTitle.Equals("random_prize"))
            {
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

    void OnDestroy()
    {
        showFlag = false;
        SureButton.Click -= this.SureBtnClickHandle;
        BackButton.Click -= this.SureBtnClickHandle;
    }

    /// <summary>
    /// Destroying the root also destroys this component, so OnDestroy runs and unhooks both
    /// buttons.
    /// </summary>
    public void SureBtnClickHandle(dfControl control, dfMouseEventArgs args)
    {
        Destroy(root.gameObject);
    }
}
