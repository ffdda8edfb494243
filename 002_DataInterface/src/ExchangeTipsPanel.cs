/*
 * Shows a purchase confirmation for one item, with its icon, name, owned count, price and bundle
 * size. Create instantiates the prefab, attaches this component and stores the goods plus two
 * optional callbacks. Start then finds the children, hooks the buttons and picks the currency icon
 * from shopType and priceType. Confirming calls each callback that is set and then destroys the
 * panel, and the static showFlag keeps only one panel open at a time. GetObjectCountByType is
 * static and is also used by ExchangePatchPanel.
 */
using UnityEngine;

public class ExchangeTipsPanel : MonoBehaviour {	
	public ShopGoods goods;
	public ShopSureCallback sureCallback;
	GameObject root;
	public dfSprite Icon;
	public dfLabel CurrentCount;
	public dfLabel Name1;
	public dfLabel Name2;
	public dfSprite CostIcon;
	public dfLabel JiangHunCount;
	public dfLabel BuyCount;
	public dfLabel ExchangeLimit;
	
	public dfButton SureBtn;
	public dfButton CancelBtn;
	
	object _commonGoods;
	CommonShopSureCallback _commonSureCallback;	
	public static bool showFlag = false;
	/// <summary>
	/// commonCallback and commonGoods are optional; when they are given, the confirm button also
	/// passes commonGoods to commonCallback.
	/// </summary>
	public static void Create(GameObject parent, ShopGoods goods, ShopSureCallback callback, CommonShopSureCallback commonCallback = null, object commonGoods = null){
		if (showFlag){
			return ;
		}
		dfControl mParent = parent.GetComponent<dfControl>();
		dfControl obj = mParent.AddPrefabConcentric("UIPanel/Shop/ExchangeTipsPanel");
		ExchangeTipsPanel handle = obj.gameObject.AddComponent<ExchangeTipsPanel>();
		handle.goods = goods;
		handle.sureCallback = callback;
		handle._commonGoods = commonGoods;
		handle._commonSureCallback = commonCallback;
		handle.root = obj.gameObject;
		showFlag = true;
	}
	
	// Use this for initialization
	void Start () {
		if (root == null){
			return ;
		}
		
		Debug.Log (goods.priceType);
		InitControl();
		InitEvent();	
		string icon = string.Empty;
		// The currency icon depends on both shop type and priceType; a combination not listed here
		// leaves icon as string.Empty.
		if (goods.shopType == "vip_shop"){
			if (goods.priceType == 1){
				icon = "silver";
			}else if (goods.priceType == 2){
				icon = "gold";
			}
		}else if (goods.shopType == "mysterious_shop"){
			if (goods.priceType == 1){
				icon = "silver";
			}else if (goods.priceType == 2){
				icon = "gold";
			}else if (goods.priceType == 3){
				icon = "soul";
			}
		}else if (goods.shopType == "token_shop"){
			if (goods.priceType == 1){
				icon = "reputation_icon";
			}else if (goods.priceType == 2){
				icon = "dianliang";
			}
		}else if (goods.shopType == "spirit_shop"){
			icon = "soul";
		}else if (goods.shopType == "exploit_shop"){
			icon = "exploit_icon";
		}else if (goods.shopType == "family_limited_shop"){
			icon = "gold";
		}else if (goods.shopType == "family_shop"){
			icon = "contribution";
		}else if (goods.shopType == "mysterious_businessman"){
			if (goods.priceType == 2){
				icon = "gold";
			}else if (goods.priceType == 3){
				icon = "soul";
			}
		}
		int composeCount = 0;
		int count = GetObjectCountByType(goods.objectType, goods.attachType, ref composeCount);
		string sum =  composeCount == 0 ? count.ToString() : string.Format("{0}/{1}", count, composeCount);
		CostIcon.SpriteName = icon;
		
		CommonUtil.SetIcon(Icon, goods.objectType, goods.attachType);
		Name1.Text = CommonUtil.GetObjectName(goods.objectType, goods.attachType);
		Name2.Text = CommonUtil.GetObjectName(goods.objectType, goods.attachType);
		CurrentCount.Text = sum;
		
		// Shows the unit price and the number of items in one purchase (attachCount); buyCount is
		// not shown here.
		JiangHunCount.Text = CommonUtil.Strcat("x{0}", goods.price);
		BuyCount.Text = CommonUtil.Strcat("X {0}", goods.attachCount);
	}
	
	void OnDestroy(){		
		CancelEvent ();	
		showFlag = false;
	}
	
	public void InitControl(){
		Icon = gameObject.transform.Find("Panel/Icon").gameObject.GetComponent<dfSprite>();
		CurrentCount = gameObject.transform.Find("Panel/CurrentCount").gameObject.GetComponent<dfLabel>();
		Name1 = gameObject.transform.Find("Panel/Name1").gameObject.GetComponent<dfLabel>();
		Name2 = gameObject.transform.Find("Panel2/Name2").gameObject.GetComponent<dfLabel>();
		CostIcon = gameObject.transform.Find("Panel2/CostIcon").gameObject.GetComponent<dfSprite>();
		JiangHunCount = gameObject.transform.Find("Panel2/JiangHunCount").gameObject.GetComponent<dfLabel>();
		BuyCount = gameObject.transform.Find("Panel/BuyCount").gameObject.GetComponent<dfLabel>();
		ExchangeLimit = gameObject.transform.Find("Panel2/Limit").gameObject.GetComponent<dfLabel>();
		SureBtn = gameObject.transform.Find("SureBtn").gameObject.GetComponent<dfButton>();
		CancelBtn = gameObject.transform.Find("CancelBtn").gameObject.GetComponent<dfButton>();		
	}
	
	public void InitEvent(){
		SureBtn.Click += SureClickHandle;
		CancelBtn.Click += CancelClickHandle;
	}
	
	public void CancelEvent(){
		SureBtn.Click -= SureClickHandle;
		CancelBtn.Click -= CancelClickHandle;
	}

	public void CancelClickHandle (dfControl control, dfMouseEventArgs args){
		Object.Destroy(root);
		root = null;	
		showFlag = false;
	}
	
	/// <summary>
	/// sureCallback runs before _commonSureCallback, and both run before the panel is destroyed.
	/// </summary>
	public void SureClickHandle(dfControl control, dfMouseEventArgs args){
		if (sureCallback != null){
			sureCallback(goods.order, goods.buyCount);
		}
		if (_commonSureCallback != null){
			_commonSureCallback(_commonGoods);
		}
		Object.Destroy(root);
		root = null;	
		showFlag = false;
	}
	
	/// <summary>
	/// Returns how many of an object the player owns. composeCount is reset to 0 and is filled only
	/// for OBJ_BAOWU and OBJ_HUN, where GameData reports it alongside the count.
	/// </summary>
	public static int GetObjectCountByType(int objectType, int typeId, ref int composeCount){
		composeCount = 0;
		int count = 0;
		// OBJ_JIU_GUI and OBJ_JIU_BI are remapped to role property lookups with their own property
		// ids, so the passed typeId is ignored for them.
		if (objectType == (int)ObjectType.OBJ_JIU_GUI){
			objectType = (int)ObjectType.OBJ_PROPERTY_ROLE;
			typeId = (int)AttachTipsType.TYPE_JIUGUI;
		}else if (objectType == (int)ObjectType.OBJ_JIU_BI){
			objectType = (int)ObjectType.OBJ_PROPERTY_ROLE;
			typeId = (int)AttachTipsType.TYPE_JIUBI;
		}
		switch ((ObjectType)objectType){
			case ObjectType.OBJ_ITEM:
				count = GameData.GetItemCountByType(typeId);	
				break;
			case ObjectType.OBJ_TUPO:
				count = GameData.GetCortegeCountByType(typeId);
				break;
			case ObjectType.OBJ_BAOWU:
				count = GameData.GetDebrisCountByType(objectType, typeId, ref composeCount);
				break;
			case ObjectType.OBJ_HUN:
				count = GameData.GetDebrisCountByType(objectType, typeId, ref composeCount);
				break;
			case ObjectType.OBJ_PROPERTY_ROLE:
				count = GameData.roleProperty.GetIntProperty(typeId);
				break;
			// Unlisted types return 0.
			default:
				break;
		}
		
		return count;
	}
}
