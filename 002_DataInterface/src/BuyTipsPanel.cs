/*
 * Shows a confirm dialog for a purchase described by a BuyTipsItem, showing the player's VIP level
 * as digit sprites, the purchases left today and the price. Create spawns the prefab, attaches the
 * panel and sets item, callback and root before Start runs. Start looks up the controls and wires
 * the buttons. Either button destroys the dialog, and the confirm button calls the callback first.
 */
using UnityEngine;

/// <summary>
/// Plain data for one purchase; Start reads its todayHasBuy and price fields.
/// </summary>
public class BuyTipsItem
{
	public string chanceName = string.Empty;
	public int todayHasBuy;
	public int price;
	public int nextBuyLimit;
}

// 购买界面
public class BuyTipsPanel : MonoBehaviour
{
	public BuyTipsItem item;
	
	public ShopSureCallback sureCallback;
	
	public dfControl root;
	
	public dfSprite VIP0;  
	public dfSprite VIP1;
	public dfLabel BuyCount;
	public dfLabel Name1;
	public dfLabel GoldNum;
	public dfLabel Goods;

	public dfButton SureBtn;
	public dfButton CancelBtn;
	
	public static void Create(GameObject parent, BuyTipsItem item, ShopSureCallback callback)
	{
		dfControl rootControl = parent.GetComponent<dfControl>();
		
		dfControl controlInstance = rootControl.AddPrefabConcentric("UIPanel/Shop/BuyTipsPanel");
		var buyTips = (controlInstance.gameObject.AddComponent<BuyTipsPanel>()) as BuyTipsPanel;
		buyTips.item = item;
		buyTips.sureCallback = callback;
		buyTips.root = controlInstance;
	}
	

	// Use this for initialization
	void Start () 
	{
		// Without an item, Start returns before the controls are looked up or the buttons are
		// wired.
		if(item == null)
		{
			return;
		}
		//查找
		InitControl();
		//VIP 10
		if(GameData.roleProperty.VipLevel < 10)
		{
			VIP1.IsVisible = true;
			VIP0.IsVisible = false;
			VIP1.SpriteName = GameData.roleProperty.VipLevel.ToString();
		}
		else
		{
			VIP1.IsVisible = true;
			VIP0.IsVisible = true;
			VIP1.SpriteName = (GameData.roleProperty.VipLevel/10).ToString();
			VIP0.SpriteName = (GameData.roleProperty.VipLevel%10).ToString();
		}

		Name1.Text = CommonUtil.Strcat(StrDict.GetStr("shop_buy_tip1"), StrDict.GetStr("shop_buy_tip13"));
		Name1.IsVisible = false;
		
		// Purchases left are the VIP limit minus today's count; for example, a limit of 5 with 2
		// bought shows 3.
		int max = GameData.GetVipCount(GameData.roleProperty.VipLevel,VipProperty.powerCoinBuyCountLimit);
		int count = max - item.todayHasBuy;
		BuyCount.Text = CommonUtil.Strcat(StrDict.GetStr("shop_buy_tip5"), count, StrDict.GetStr("shop_buy_tip13"));
		
		GoldNum.Text = CommonUtil.Strcat("x{0}", item.price.ToString());
		Goods.Text = CommonUtil.Strcat(StrDict.GetStr("shop_buy_tip2"),StrDict.GetStr("shop_buy_tip13"));
	}
	
	void OnDestroy()
	{	
		SureBtn.Click-= SureClickHandle;
		CancelBtn.Click-= CancelClickHandle;
	}
	
	public void InitControl()
	{
		VIP0 = gameObject.transform.Find("Panel1/VIP0").gameObject.GetComponent<dfSprite>();
		VIP1 = gameObject.transform.Find("Panel1/VIP1").gameObject.GetComponent<dfSprite>();
		BuyCount = gameObject.transform.Find("Panel1/BuyCount").gameObject.GetComponent<dfLabel>();
		Name1 = gameObject.transform.Find("Panel2/Name1").gameObject.GetComponent<dfLabel>();
		GoldNum = gameObject.transform.Find("Panel2/GoldNum").gameObject.GetComponent<dfLabel>();
		Goods = gameObject.transform.Find("Panel2/Goods").gameObject.GetComponent<dfLabel>();
		SureBtn = gameObject.transform.Find("SureBtn").gameObject.GetComponent<dfButton>();
		CancelBtn = gameObject.transform.Find("CancelBtn").gameObject.GetComponent<dfButton>();
		
		SureBtn.Click+= SureClickHandle;
		CancelBtn.Click+= CancelClickHandle;
	}
	
	public void CancelClickHandle(dfControl control, dfMouseEventArgs args)
	{
		GameObjectExtensions.Destroy(root.gameObject, false);
		root = null;
	}
	
	public void SureClickHandle(dfControl control, dfMouseEventArgs args)
	{
		if(sureCallback != null)
		{
			// The callback is invoked with the fixed arguments 0 and 1 before the dialog is
			// destroyed.
			sureCallback(0 , 1);
		}
		
		GameObjectExtensions.Destroy(root.gameObject, false);
		root = null;
	}
}
