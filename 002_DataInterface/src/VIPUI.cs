/*
 * Shows the VIP panel: a progress bar toward the player's next VIP level and a browsable page of
 * each level's privileges and purchasable gift bag. Create adds the VIPPanel prefab under the
 * given root, or under the last active GUI manager, attaches this component and calls Init. Init
 * finds each child control, hooks the buttons, draws the bar with refreshBarPanel and picks the
 * first page to show. The browsed level vipLevel is separate from the player's own level: Switch
 * moves it within 1..maxLevel and plays the tweens, and the completion of the tween named "a"
 * calls refresh to redraw the page. Buying goes through Purchase, then ConfirmPurchase, which
 * registers ReceiveResult and sends the request, then ReceiveResult, which unregisters itself and
 * shows the prizes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class VIPUI : MonoBehaviour
{
	#region ----------对象属性----------
    //VIP构造 vip构造表的每个索引都和vipbag的末尾构造表的索引一样
    private static readonly int[] VIPPropertyList = new int[] { (int)enumRoleProperty.FishRecruitMask, 
                                                                (int)enumRoleProperty.FishReceiverMask, 
                                                                (int)enumRoleProperty.FishEnergyMask, 
                                                                (int)enumRoleProperty.FishTradeMask,
                                                                (int)enumRoleProperty.FishSpeedIncRevo,
                                                                (int)enumRoleProperty.FishSpeedIncBomb,
                                                                (int)enumRoleProperty.FishSpeedIncDisco, 
                                                                (int)enumRoleProperty.FishSpeedIncGold,
                                                                (int)enumRoleProperty.FishSpeedIncCrystal,
                                                                (int)enumRoleProperty.ExploreAssist,
                                                                (int)enumRoleProperty.Exploit,
                                                                (int)enumRoleProperty.Promotion,
                                                                (int)enumRoleProperty.Skill,
                                                                (int)enumRoleProperty.Technology,
                                                                (int)enumRoleProperty.FishBlowMask};

    private dfControl root;
    //左边面板
    private dfControl leftPanel;
    //充值
    private dfControl rechargeBtn;
    //关闭
    private dfControl closeBtn;

    private dfControl leftBtn;
    private dfControl rightBtn;
    //进度条贴图
    private dfSprite progressBar;    
    //进度条标签
    private dfLabel progressLabel;

    private dfControl progressLabel2;
    private dfControl progressLabel3;

	private UnityEngine.Vector3 barNumPadPos;
	private UnityEngine.Vector3 barLabel2Pos;
	private UnityEngine.Vector3 barLabel3Pos;

    //当前等级贴图
    private dfControl vipBtn;
    private dfSprite level1;
    private dfSprite level2;
    //距离下个VIP差距
    private dfLabel NeedMoney;
    private dfLabel NextVip;

    //左边当前等级
    private dfSprite leftLevel1;
    private dfSprite leftLevel2;

    //VIP构造
    private dfRichTextLabel vipContentTitle;
    private dfRichTextLabel vipContentTitle2;
    private dfRichTextLabel vipContent;

    //VIP礼包
    private dfLabel packageTitle;
    private dfSprite[] packageIcon;
    private dfLabel[] packageIconNum;
    private dfRichTextLabel packageDesc;
    private dfControl packagePurchase;
    private dfLabel bestPrize;

    //提示面板
    private dfControl hintPanel;
    private dfLabel hintContent;
    private dfLabel hintName;
    private dfControl hintButton;
    private dfLabel hintPrice;
    private dfControl hintClose;
    private dfSprite hintIcon;

    //黑色遮罩
    private dfControl shade;

    //等级切换动画组件
    private dfTweenGroup leftTween;
    private dfTweenGroup rightTween;

    //当前VIP等级，购买的VIP等级
	int vipLevel;
	/// <summary>
	/// Config entry count minus one, the highest level Switch will move to.
	/// </summary>
	int maxLevel;

    //礼包价格
    int bagPrice;

    //VIP配置
    Dictionary<string, object> vipConfig;
	#endregion

	#region ----------私有方法----------
    //初始化资源
    private void Init()
    {
        dfControl childRoot = base.gameObject.GetComponent<dfControl>();

        rechargeBtn = childRoot.Find("RechargeNow");
        closeBtn = childRoot.Find("CloseBtn");
        leftPanel = childRoot.Find("LeftPanel");

        dfControl barPanel = childRoot.Find("BarPanel");
        //等级贴图
        level1 = barPanel.Find("VIPLevel1") as dfSprite;
        level2 = barPanel.Find("VIPLevel2") as dfSprite;
        NextVip = barPanel.Find("NextVIP") as dfLabel;
        //进度条和文字信息
        progressBar = barPanel.Find("ProgressBar") as dfSprite;
        progressLabel = barPanel.Find("ProgressLabel") as dfLabel;
        progressLabel2 = barPanel.Find("ProgressLabel2");
        progressLabel3 = barPanel.Find("ProgressLabel3");
        NeedMoney = barPanel.Find("NeedMoney") as dfLabel;

        //左边等级
        leftLevel1 = childRoot.Find("LeftVIPLevel1") as dfSprite;
        leftLevel2 = childRoot.Find("LeftVIPLevel2") as dfSprite;
		
        //VIP构造
        vipContentTitle = childRoot.Find("VIPContentTitle") as dfRichTextLabel;
        vipContentTitle2 = childRoot.Find("VIPContentTitle2") as dfRichTextLabel;
        vipContent = childRoot.Find("VIPContent") as dfRichTextLabel;

        packageTitle = childRoot.Find("VIPPackageTitle") as dfLabel;
        // Six gift slots, found as Icon1..Icon6 and IconNum1..IconNum6 and stored at indices 0 to
        // 5.
        packageIcon = new dfSprite[6];
        packageIconNum = new dfLabel[6];
		
        for(int i=1; i<=6; ++i)
        {
            packageIcon[i-1] = childRoot.Find("Icon" + i.ToString()) as dfSprite;
            packageIconNum[i-1] = childRoot.Find("IconNum" + i.ToString()) as dfLabel;
        }
        packageDesc = childRoot.Find("VIPPackageDesc") as dfRichTextLabel;
        packagePurchase = childRoot.Find("VIPPackagePurchase");
        bestPrize = childRoot.Find("VIPPackageBestPrice") as dfLabel;

        //提示面板
        hintPanel = childRoot.Find("HintPanel");
        hintContent = hintPanel.Find("HintContent") as dfLabel;
        hintName = hintPanel.Find("HintName") as dfLabel;
        hintButton = hintPanel.Find("HintButton");
        hintPrice = hintPanel.Find("HintPrice") as dfLabel;
        hintClose = hintPanel.Find("HintClose");
        hintIcon = hintPanel.Find("HintIcon") as dfSprite;

        shade = childRoot.Find("Shade");

        //左右切换按钮
        leftBtn = childRoot.Find("LeftBtn");
        rightBtn = childRoot.Find("RightBtn");

        //等级切换动画
        leftTween = childRoot.Find("LeftPanel").GetComponent<dfTweenGroup>();
        dfTweenFloat[] tweens = (childRoot.Find("LeftPanel").GetComponents<dfTweenFloat>());

		// Only the tween named "a" calls refresh, so the page is redrawn once per switch, when
		// that tween completes.
		for (int i = 0; i < tweens.Length; i++){
			if(tweens[i].TweenName == "a")
			{
				tweens[i].TweenCompleted += refresh;
				break;
			}
		}

        rightTween = childRoot.Find("RightPanel").GetComponent<dfTweenGroup>();

        // Read by Switch: 1 steps down a level, 2 steps up.
        leftBtn.Tag = 1;
        rightBtn.Tag = 2;    

        //注册事件
        leftBtn.MouseUp += Switch;
        rightBtn.MouseUp += Switch;
        closeBtn.Click += Close;
        rechargeBtn.Click += Recharge;
        //VIP礼包事件
        for (int i = 0; i < 6; ++i)
        {
            packageIcon[i].Click += ShowPackageContent;
            // The tag is the 1-based slot number, which matches the prize config keys "1".."n"
            // used by ShowPackageContent.
            packageIcon[i].Tag = i + 1;
        }
        packagePurchase.Click += Purchase;
        //提示面板事件
        hintClose.Click += CloseHint;
        hintButton.Click += ConfirmPurchase;
        //------------------------初始化GUI显示--------------------    
        vipLevel = GameData.roleProperty.VipLevel;
        vipContentTitle.Text = StrDict.GetStr("vip_content_title");
        // Levels of 10 and above use two digit sprites; for example, 12 shows "1" and "2".
        if (vipLevel < 10)
        {
            level1.IsVisible = true;
            level2.IsVisible = false;
            level1.SpriteName = vipLevel.ToString();
        }
        else //2位数标签
        {
            level1.IsVisible = true;
            level2.IsVisible = true;
            level1.SpriteName = (vipLevel / 10).ToString();
            level2.SpriteName = (vipLevel % 10).ToString();
        }
        // The page level is kept at 1 or above because refresh also reads the entry for the level
        // below.
        if (vipLevel < 1)
            vipLevel = 1;
        vipConfig = GameData.ServiceData[1] as Dictionary<string, object>;
		maxLevel = vipConfig.Count - 1;

		barNumPadPos = NeedMoney.RelativePosition;
		barLabel2Pos = progressLabel2.RelativePosition;
		barLabel3Pos = progressLabel3.RelativePosition;

        // The bar uses the player's real level, so it is drawn before vipLevel is moved to a page
        // below.
        refreshBarPanel();       
        // Opens on the highest level at or below the player's whose bag is unbought. For example,
        // at level 5 with bags 5 and 4 bought, the page starts at 3; if every bag is bought, it
        // stays at the player's level.
        for(int i=vipLevel; i>= 1; --i)
        {
            if (!GameData.VipBagIsBought(i))
            {
                vipLevel = i;
				break;
			}	
        }
        refresh();
	}

    /// <summary>
    /// Always reflects the player's own level; the local maxLevel hides the field of the same name.
    /// </summary>
    private void refreshBarPanel()
    {
        vipConfig = GameData.ServiceData[1] as Dictionary<string, object>;
        int maxLevel = vipConfig.Count - 1;
        int nowLevel = GameData.roleProperty.VipLevel;

        if (nowLevel < 10)
        {
            level1.IsVisible = true;
            level2.IsVisible = false;
            level1.SpriteName = nowLevel.ToString();
        }
        else //2位数标签
        {
            level1.IsVisible = true;
            level2.IsVisible = true;
            level1.SpriteName = (nowLevel / 10).ToString();
            level2.SpriteName = (nowLevel % 10).ToString();
        }

        Dictionary<string, object> nextLevelConfig;
        int totalPrice;
        int hasBoughtPrice;
        // Below the top level, the bar is based on the next level's charge threshold.
        if (nowLevel < maxLevel)
        {
            nextLevelConfig = vipConfig[(nowLevel + 1).ToString()] as Dictionary<string, object>;
            totalPrice = System.Convert.ToInt32(nextLevelConfig[((int)enumPropLink.viplv_up_link_charge).ToString()]);//总共需要的钱
            hasBoughtPrice = (int)GameData.roleProperty.NextChargeGold;//已经消费的钱

            // Fill is (total - NextChargeGold) / total; for example, a total of 1000 with
            // NextChargeGold 250 gives 0.75.
            progressBar.FillAmount = (float)(totalPrice - hasBoughtPrice) / (float)totalPrice;
            progressLabel.Text = StrDict.GetStr("vip_progress");
			
            progressLabel2.IsVisible = true;
            progressLabel3.IsVisible = true;
			(NextVip as dfLabel).Text = CommonUtil.Strcat("VIP{0}",(nowLevel + 1));

            // Shows half of NextChargeGold and counts its digits to shift ProgressLabel3 13 units
            // per digit beyond three. For example, 20000 shows 10000, with five digits, and moves
            // it 26 right; a value of 0 counts no digits and moves it 39 left.
            int goldVal = hasBoughtPrice / 2;
			int numPadSpaceCount = 0;
            (NeedMoney as dfLabel).Text = goldVal.ToString();
			while(goldVal > 0){
				++numPadSpaceCount;
				goldVal = goldVal / 10;
			}
			progressLabel3.RelativePosition = progressLabel3.RelativePosition + new Vector3(13*(numPadSpaceCount-3),0,0);
            
        }
        else
        {
            // At the top level the bar is full and the next-level labels are hidden.
            progressBar.FillAmount = 1.0f;
            progressLabel.Text = "vip_max";
            progressLabel2.IsVisible = false;
            progressLabel3.IsVisible = false;
            NeedMoney.IsVisible = false;
            (NextVip as dfLabel).IsVisible = false;
        }
    }
	#endregion

	#region ----------生命周期----------
    private void OnDestroy()
    {
        leftBtn.Click -= Switch;
        rightBtn.Click -= Switch;
        closeBtn.Click -= Close;
        rechargeBtn.Click -= Recharge;

        for (int i = 0; i < 6; ++i)
        {
            packageIcon[i].Click -= ShowPackageContent;
        }
        packagePurchase.Click -= Purchase;
        //提示面板事件
        hintClose.Click -= CloseHint;
        hintButton.Click -= ConfirmPurchase;
    }

    /// <summary>
    /// The optional parameter lets this serve as the tween completion handler and also be called
    /// directly.
    /// </summary>
    private void refresh(dfTweenPlayableBase a = null)
    {
        // Reads the shown level and the one below; at level 1 these are entries "1" and "0".
        Dictionary<string, object> nextLevelConfig = vipConfig[vipLevel.ToString()] as Dictionary<string, object>;
        Dictionary<string, object> nowLevelConfig = vipConfig[(vipLevel - 1).ToString()] as Dictionary<string, object>;
        packageDesc.Text = StrDict.GetStr("vippackage_desc").Replace("{0}", vipLevel.ToString());
        bestPrize.Text = nextLevelConfig[((int)enumPropLink.viplv_up_link_price).ToString()].ToString();
		// Kept numerically for the gold check in ConfirmPurchase.
		bagPrice = nextLevelConfig[((int)enumPropLink.viplv_up_link_price).ToString()].ToInt();
		// Shows the shown level's charge threshold halved, matching the halving on the progress
		// bar.
		vipContentTitle2.Text = StrDict.GetStr("vip_content_title2").Replace("{0}", (System.Convert.ToInt32(nextLevelConfig[((int)enumPropLink.viplv_up_link_charge).ToString()])/2).ToString());
        
        packageTitle.Text = StrDict.GetStr("vippackage_title").Replace("{0}", vipLevel.ToString());

        //构造VIP描述的动态拼接
        string sTemp = string.Empty;

        // Pages above level 1 begin with a line saying they include the previous level's
        // privileges.
        if (vipLevel != 1)
        {
            sTemp = StrDict.GetStr("vip_include").Replace("{0}", vipLevel.ToString()) + "<br>";
        }

        int len = 0;
        // Adds a description line only for properties whose value changed from the level below,
        // filled with the new value.
        for (int i = 0; i < VIPPropertyList.Length; i++)
		{
            string index = VIPPropertyList[i].ToString();
            if (nextLevelConfig[index].ToInt() != nowLevelConfig[index].ToInt())
			{
                ++len;
				sTemp = sTemp + StrDict.GetStr("vip_desc" + index).Replace("{0}", nextLevelConfig[index].ToString()) + "<br>";
			}
		}
		// Level 9 alone gets an extra recruit line.
		if (vipLevel == 9)
        {
            sTemp = sTemp + StrDict.GetStr("vip_desc_recruit") + "<br>";
        }

        // The content label is replaced by a fresh prefab on each refresh and placed at 78,32
        // inside the left panel.
        UnityEngine.Object.Destroy(vipContent.gameObject);
        vipContent = leftPanel.AddPrefab("UIPanel/VIP/VIPContent") as dfRichTextLabel;
        vipContent.RelativePosition = new UnityEngine.Vector2(78f, 32f);
        vipContent.Text = sTemp;

        //是否已购买VIP礼包
        if (GameData.VipBagIsBought(vipLevel))
        {
            packagePurchase.IsVisible = false;
        }
        else
        {
			packagePurchase.IsVisible = true;
        }
        
        //计算转换的等级标签
        if (vipLevel < 10)
        {
            leftLevel1.IsVisible = true;
            leftLevel2.IsVisible = false;
            leftLevel1.SpriteName = vipLevel.ToString();
        }
        else
        {
            leftLevel1.IsVisible = true;
            leftLevel2.IsVisible = true;
            leftLevel1.SpriteName = (vipLevel / 10).ToString();
            leftLevel2.SpriteName = (vipLevel % 10).ToString();
        }

        displayPackegeContent();        
    }

    private void displayPackegeContent()
    {
        // Prize entries must be keyed "1" to Count and number at most six, one per icon slot; the
        // loop below hides any unused slots.
        Dictionary<string, object> vipConfig = this.vipConfig[vipLevel.ToString()] as Dictionary<string, object>;
        Dictionary<string, object> packageConfig = vipConfig[((int)enumPropLink.viplv_up_link_prize).ToString()] as Dictionary<string, object>;

        int index = 0;
        for (int i = 1; i <= packageConfig.Count; ++i)
        {
            Dictionary<string, object> packageItem = packageConfig[i.ToString()] as Dictionary<string, object>;
            CommonUtil.SetIcon(packageIcon[index], packageItem["object_type"].ToInt(), packageItem["attach_type"].ToInt(), false);
            packageIconNum[index].Text = CommonUtil.TrasformSliverCount(packageItem["attach_count"].ToString());
            packageIcon[index].IsVisible = true;
            packageIconNum[index].IsVisible = true;

            ++index;
        }
        for (; index < 6; ++index)
        {
            packageIcon[index].IsVisible = false;
            packageIconNum[index].IsVisible = false;
        }
    }

	#endregion

	#region ----------共有方法----------
    
    //构造VIP界面
    public static void Create(dfControl root)
    {
        dfControl newRoot;

        // Without a root, the panel goes under the last active GUI manager.
        if (root == null)
        {
            dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
            GameObject obj = ResourceManager.Instance.LoadResource("UIPanel/VIP/VIPPanel") as GameObject;
            newRoot = manager.AddPrefab(obj);
            newRoot.SetRelativePosition(new UnityEngine.Vector3(0, 0, 0));
        }
        else
        {
            newRoot = root.AddPrefabWithPosition("UIPanel/VIP/VIPPanel", new UnityEngine.Vector3(0, 0, 0));
        }
        VIPUI vipUI = newRoot.gameObject.AddComponent<VIPUI>();
        // The root is kept so Recharge can open the charge panel under the same parent, which may
        // be null.
        vipUI.root = root;
        vipUI.Init();
    }
	#endregion

	#region ----------点击事件----------
    //等级转换触发函数
	public void Switch(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Clicks are ignored while the left tween plays, so vipLevel can change only once per
		// animation.
		if (leftTween.IsPlaying)
			return;
		int paramValue = (int)control.Tag;
		if (paramValue == 1)
		{
			vipLevel = vipLevel - 1;
			// Example: at level 1, pressing left makes 0, resets to 1 and returns without playing
			// the tweens; stepping past maxLevel behaves the same way.
			if (vipLevel < 1)
            {
				vipLevel = 1;
				return;
			}
		}
		else
		{
			vipLevel = vipLevel + 1;
			if (vipLevel > maxLevel)
            {
				vipLevel = maxLevel;
				return;
			}
		}
        leftTween.Play();
        rightTween.Play();
    }

    //接收领取礼包
    public void ReceiveResult(Dictionary<string, object> msg)
    {
        // Unregisters first so each ConfirmPurchase gets exactly one reply handled.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eReceiveVipBagReward, ReceiveResult);

        WaitUIHandle.Stop(false);

        // Only a response_type of 0 shows the shown level's bag prizes and hides its purchase
        // button.
        if (System.Convert.ToInt32(msg["response_type"] as string) == 0)
        {
            Dictionary<string, object> vipConfig = this.vipConfig[vipLevel.ToString()] as Dictionary<string, object>;
            Dictionary<string, object> packageConfig = vipConfig[((int)enumPropLink.viplv_up_link_prize).ToString()] as Dictionary<string, object>;

            CommonUtil.DisplayPrizeWithWebData(base.gameObject, packageConfig, string.Empty);
            packagePurchase.IsVisible = false;

        }
    }

    //关闭按钮
    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }

    //关闭购买礼包提示
    public void CloseHint(dfControl control, dfMouseEventArgs mouseEvent)
    {
        hintPanel.IsVisible = false;
        shade.IsVisible = false;
    }

    //确认购买
    public void ConfirmPurchase(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Not enough gold opens the charge prompt and sends nothing.
        if (GameData.roleProperty.GoldCoin < bagPrice)
        {
            MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
            return;
        }

        // The handler is registered before the request goes out, so the reply finds it.
        MsgHandler.RegistRequestFun(eMsgRequestType.eReceiveVipBagReward, ReceiveResult);

        Dictionary<string, object> package = new Dictionary<string, object>();
        package["buy_level"] = vipLevel;
        Network.SendCommonMsg(eMsgEventID.ePick_VIP_Bag, package);
        hintPanel.IsVisible = false;
        shade.IsVisible = false;

        // Wait overlay, stopped by ReceiveResult.
        WaitUIHandle.Start(20, "wait_server_tip_default");
    }

    //转到充值页面
	public void Recharge(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// This panel is destroyed and the charge panel opened under the root given to Create.
		Object.Destroy (base.gameObject);

		ChargeUIHandle.Create(root, 0f);
	}

    //购买VIP礼包
    public void Purchase(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Bags above the player's own VIP level cannot be bought.
        if (vipLevel > GameData.roleProperty.VipLevel)
        {
            CommonUtil.DisplayHint("not_enough_vip_level");
            return;
        }
        Dictionary<string, object> vipConfig = this.vipConfig[vipLevel.ToString()] as Dictionary<string, object>;

        hintContent.Text = StrDict.GetStr("vip_package_purchase_hint").Replace("{0}", vipLevel.ToString());
        hintName.Text = StrDict.GetStr("vip_package_purchase_name").Replace("{0}",vipLevel.ToString());
        hintPrice.Text = vipConfig[((int)enumPropLink.viplv_up_link_price).ToString()].ToString();
        // The hint icon comes from the shown level's price type.
        CommonUtil.SetIcon(hintIcon, (int)enumUpgradeLevelPackage.FGOLD, System.Convert.ToInt32(vipConfig[((int)enumPropLink.viplv_up_link_price_type).ToString()]), false);
        hintPanel.IsVisible = true;
        shade.IsVisible = true;
    }

    //VIP礼包内的图标点击事件
    public void ShowPackageContent(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Dictionary<string, object> vipConfig = this.vipConfig[vipLevel.ToString()] as Dictionary<string, object>;
        Dictionary<string, object> packageConfig = vipConfig[((int)enumPropLink.viplv_up_link_prize).ToString()] as Dictionary<string, object>;
        // The icon's tag is the 1-based slot number, used as the prize key in the shown level's
        // bag.
        Dictionary<string, object> packageItem = packageConfig[control.Tag.ToString()] as Dictionary<string, object>;

        CommonUtil.ShowInfo(packageItem["object_type"].ToInt(), packageItem["attach_type"].ToInt());
    }
	#endregion
}
