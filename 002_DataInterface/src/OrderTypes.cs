/// <summary>
/// order_event of an order request (eMsgEventID_Order / gsOrderRequest); sent as a number.
/// </summary>
public static class eMsgOrderEventID
{
	public const int eMsgOrderEventID_CreateOrder = 1;
	public const int eMsgOrderEventID_Special_Balance = 2;
}

public enum RequestOrderEvents
{
	DONE = 3,
}

/// <summary>
/// response_type of the order replies ChargeUIHandle and ThirdPartyAPI read.
/// </summary>
public static class eMsgReponseType
{
	public const int eMsgReponseType_OrderBack = 1;
	public const int eMsgReponseType_OrderMPMix = 2;
	public const int eMsgReponseType_OrderThirdGame = 3;
	public const int eMsgReponseType_YYB_Balance = 4;
}

public enum RspOrderType
{
	ORDER_CHARGE_SUCCESS = 1,
	ORDER_BUY_SUCCESS = 2,
	ORDER_FAILED = 3,
}

/// <summary>
/// item_type of a bought order item: gold or a month card.
/// </summary>
public enum YueKaType
{
	CHONGZHI = 1,
	YUEKA = 2,
}
