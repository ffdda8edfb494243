/*
 * Shows a quantity picker for buying a shop item, with hold-to-repeat plus and minus buttons
 * bounded by the player's balance and the item's purchase limit. Create instantiates the prefab
 * under a parent, attaches this component and fills goods, callback and root. Unity then calls
 * Start, which looks up the child controls, hooks the events and draws the item. The chosen count
 * is written into goods.buyCount, and confirming passes goods.order and that count to the callback
 * before the panel is destroyed. The static showFlag keeps a second panel from opening while one
 * is up.
 */
using UnityEngine;
using System.Collections;

public class ExchangePatchPanel : MonoBehaviour {	
	public ShopGoods goods;
	public ShopSureCallback sureCallback;
	GameObject root;
	public dfSprite Icon;
	public dfLabel CurrentCount;
	public dfLabel Name1;
	public dfLabel Price;
	public dfLabel Limit;
	public dfSprite CostIcon;
	public dfLabel ExchangeCount;
	
	public dfButton CountAdd;
	public dfButton CountDel;
	public dfButton SureBtn;
	public dfButton CancelBtn;
	
	public int tag;	
	/// <summary>
	/// Set by Create and cleared on close or destroy; while it is true, Create returns without
	/// doing anything.
	/// </summary>
	public static bool showFlag = false;
	public static void Create(GameObject parent, ShopGoods goods, ShopSureCallback callback){
		if (showFlag){
			return ;
		}
		dfControl mParent = parent.GetComponent<dfControl>();
		dfControl patchPanel = mParent.AddPrefabConcentric("UIPanel/Shop/ExchangePatchPanel");
		ExchangePatchPanel handle = patchPanel.gameObject.AddComponent<ExchangePatchPanel>();
		handle.goods = goods;
		handle.sureCallback = callback;
		handle.root = patchPanel.gameObject;
		showFlag = true;
	}
	
	public void InitControl(){
		Icon = gameObject.transform.Find("Panel/Icon").gameObject.GetComponent<dfSprite>();
		CurrentCount = gameObject.transform.Find("Panel/CurrentCount").gameObject.GetComponent<dfLabel>();
		Name1 = gameObject.transform.Find("Panel/Name1").gameObject.GetComponent<dfLabel>();
		Price = gameObject.transform.Find("Price").gameObject.GetComponent<dfLabel>();
		Limit = gameObject.transform.Find("Limit").gameObject.GetComponent<dfLabel>();
		CostIcon = gameObject.transform.Find("Panel 1/CostIcon").gameObject.GetComponent<dfSprite>();
		ExchangeCount = gameObject.transform.Find("ExchangeCount").gameObject.GetComponent<dfLabel>();
		CountAdd = gameObject.transform.Find("CountAdd").gameObject.GetComponent<dfButton>();
		CountDel = gameObject.transform.Find("CountDel").gameObject.GetComponent<dfButton>();
		SureBtn = gameObject.transform.Find("SureBtn").gameObject.GetComponent<dfButton>();
		CancelBtn = gameObject.transform.Find("CancelBtn").gameObject.GetComponent<dfButton>();
	}
	
	public void InitEvent(){
		CountAdd.MouseDown += PressDown;
		CountDel.MouseDown += PressDown;
		
		CountAdd.MouseUp += StopPress;
		CountDel.MouseUp += StopPress;
		
		// Tag holds the step each button applies in Pressed: +1 for add, -1 for delete.
		CountAdd.Tag = 1;
		CountDel.Tag = -1;
		
		SureBtn.Click += SureClickHandle;
		CancelBtn.Click += CancelClickHandle;
	}
	
	public void CancelEvent(){
		CountAdd.MouseDown -= PressDown;
		CountDel.MouseDown -= PressDown;
		
		CountAdd.MouseUp -= StopPress;
		CountDel.MouseUp -= StopPress;
		
		SureBtn.Click -= SureClickHandle;
		CancelBtn.Click -= CancelClickHandle;
	}
	
	/// <summary>
	/// Reads the balance for the price currency using the switch's own mapping; an unmatched
	/// priceType leaves the balance at 0, so add is disabled whenever the price is positive.
	/// </summary>
	public void UpdateButton(){
		int nowSum = 0;
		switch ((TokenType)goods.priceType) {
			case TokenType.TYPE_REPUTATION:
				nowSum = GameData.roleProperty.Reputation;
				break;
			case TokenType.TYPE_TOKEN:
				nowSum = GameData.roleProperty.Exploit;
				break;
			case TokenType.TYPE_EXPLOIT:
				nowSum = GameData.roleProperty.Contribution;
				break;
			case TokenType.TYPE_SILVER:
				nowSum = GameData.roleProperty.SilverCoin;
				break;
			case TokenType.TYPE_GOLD:
				nowSum = GameData.roleProperty.GoldCoin;
				break;
			default:
				break;
		}
		// Add is disabled when one more would cost more than the balance or go past a nonzero
		// limit; e.g. price 20, buyCount 2 and balance 50 need 60, so add is disabled. A limit of
		// 0 means no cap. Stopping Pressed ends a held press at the bound.
		if(nowSum < goods.price * (goods.buyCount + 1) || (goods.limit != 0 && (goods.limit < goods.buyCount + 1))){
			CountAdd.IsGray = true;
			CountAdd.IsEnabled = false;
			StopCoroutine("Pressed");
		}else{
			CountAdd.IsGray = false;
			CountAdd.IsEnabled = true;
		}
		
		// Delete is disabled at a count of 1 or less, so a held delete stops at 1.
		if(goods.buyCount <= 1){
			CountDel.IsGray = true;
			CountDel.IsEnabled = false;
			StopCoroutine("Pressed");
		}else{
			CountDel.IsGray = false;
			CountDel.IsEnabled = true;
		}
	}
	
	// Use this for initialization
	void Start () {
		// root is set only by Create, so a component added any other way does nothing.
		if (root == null){
			return ;
		}
		
		InitControl();
		InitEvent();	
		string icon = string.Empty;
		if (goods.priceType == (int)TokenType.TYPE_REPUTATION){
			icon = "reputation_icon";
		}else if (goods.priceType == (int)TokenType.TYPE_TOKEN){
			icon = "dianliang";
		}else if (goods.priceType == (int)TokenType.TYPE_EXPLOIT){
			// Only this currency resizes CostIcon, to 43 by 42; the others keep the prefab size.
			icon = "contribution";
			CostIcon.Size = new Vector2(43, 42);
		}else if (goods.priceType == (int)TokenType.TYPE_SILVER){
			icon = "silver";
		}else if (goods.priceType == (int)TokenType.TYPE_GOLD){
			icon = "gold";
		}
		CostIcon.SpriteName = icon;
		
		Name1.Text = CommonUtil.GetObjectName(goods.objectType, goods.attachType);
		CommonUtil.SetIcon(Icon, goods.objectType, goods.attachType);
		int composeCount = 0;
		// The owned count is shown as count/composeCount when the item has a compose target, e.g.
		// 3/10.
		int count = ExchangeTipsPanel.GetObjectCountByType(goods.objectType, goods.attachType, ref composeCount);
		string sum =  composeCount == 0 ? count.ToString() : string.Format("{0}/{1}", count, composeCount);
		CurrentCount.Text = sum;
		
		// Start shows the unit price; later changes show price times buyCount.
		Price.Text = CommonUtil.Strcat("x{0}", goods.price);
		Limit.Text = goods.limitDes;
		ExchangeCount.Text = CommonUtil.Strcat("{0}", goods.buyCount * goods.attachCount);
		
		UpdateButton();
	}
	
	void OnDestroy(){		
		CancelEvent ();
		showFlag = false;
	}

	public void CancelClickHandle (dfControl control, dfMouseEventArgs args){
		// root and showFlag are cleared at once so Create can open a new panel before the deferred
		// Destroy runs; OnDestroy then unhooks the buttons.
		Object.Destroy(root);
		root = null;	
		showFlag = false;
	}
	
	public void SureClickHandle(dfControl control, dfMouseEventArgs args){
		if (sureCallback != null){
			// The callback receives the goods' order and the chosen count.
			sureCallback(goods.order, goods.buyCount);
		}
		Object.Destroy(root);
		root = null;	
		showFlag = false;
	}
	
	public void OnCountAdd(dfControl control, dfMouseEventArgs args){
		goods.buyCount += 1;
		Price.Text = CommonUtil.Strcat("x{0}", goods.price * goods.buyCount);
		ExchangeCount.Text = CommonUtil.Strcat("{0}", goods.attachCount * goods.buyCount);
		
		UpdateButton();
	}
	
	/// <summary>
	/// The count never drops below 1 here; the labels are rewritten even when it stays the same.
	/// </summary>
	public void OnCountDel(dfControl control, dfMouseEventArgs args){
		if(goods.buyCount - 1 > 0)
			goods.buyCount -= 1;
		Price.Text = CommonUtil.Strcat("x{0}", goods.price * goods.buyCount);
		ExchangeCount.Text = CommonUtil.Strcat("{0}", goods.attachCount * goods.buyCount);
		
		UpdateButton();
	}
	
	/// <summary>
	/// Starts the repeat on mouse down; the first step is applied at once.
	/// </summary>
	private void PressDown(dfControl control, dfMouseEventArgs mouseEvent){
		tag = (int)control.Tag;
		StartCoroutine("Pressed");
	}
	
	private void StopPress(dfControl control, dfMouseEventArgs mouseEvent){
		tag = (int)control.Tag;
		StopCoroutine("Pressed");
	}
	
	/// <summary>
	/// Applies the step every 0.1 seconds until mouse up, or until UpdateButton stops it at a
	/// bound.
	/// </summary>
	IEnumerator Pressed(){
		while(true){
			goods.buyCount += tag;
			Price.Text = CommonUtil.Strcat("x{0}", goods.price * goods.buyCount);
			ExchangeCount.Text = CommonUtil.Strcat("{0}", goods.attachCount * goods.buyCount);

			UpdateButton();
			yield return new WaitForSeconds(0.1f);
		}
	}
}
