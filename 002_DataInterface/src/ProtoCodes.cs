#pragma warning disable CS8981 // errorlist: the name the screens use
/// <summary>
/// Result codes the screens compare a reply's response_type or result with; 0 is success, as
/// everywhere in the protocol.
/// </summary>
public enum RESPONE_TYPE
{
	SUCCEED = 0,
}

public enum ProtoErrorCode
{
	SUCCEED = 0,
}

public enum eMsgErrorCode
{
	Success = 0,
}

public enum eMsgOperateResult
{
	OR_OK = 0,
}

public enum eMsgResponse
{
	OK = 0,
}

public enum eResponseType
{
	SucessAck = 0,
}

public enum eResultType
{
	eResult_Succeed = 0,
}

public enum errorlist
{
	error_no_error = 0,
}

/// <summary>
/// Mail replies: setcustomerscore_ok answers a feedback score; the two errors drop the attachment
/// slot as a successful take (0) does.
/// </summary>
public enum eStatusCode
{
	setcustomerscore_ok = 0,
	getattachment_DBerror = 1,
	getattachment_mailid_DBerror = 2,
}

/// <summary>
/// Response types CommonUtil.DisplayTipString shows no hint for.
/// </summary>
public enum eMsgRetID
{
	BUILDING_LIST_SELF_RETURN = 1,
	ROLE_LIST = 2,
}

/// <summary>
/// Requests the screens send by these names, cast to eMsgEventID: the game server's own ids.
/// </summary>
public enum eMsgOperateCode
{
	eMOC_exchange_equip = (int)eMsgEventID.gsChangeItemOrder,
	eMOC_equip_cortege = (int)eMsgEventID.gsChangeCortegeOrder,
	eMOC_cheer_cortege = (int)eMsgEventID.gsChangeCortegeCheerOrder,
	eMOC_updateCity = (int)eMsgEventID.gsPutTaishou,
}

public enum eMsgOperate
{
	MSG_REQUEST_PVP_MAKE_SINGLE = (int)eMsgEventID.gsDuobaoqibingRobDebrisRequest,
	MSG_REQUEST_PVP_MAKE_TEN = (int)eMsgEventID.gsDuobaoqibingRushDebris,
}

public enum C2GS
{
	MSGID_ENM_REQUEST_REQ_COMMON_ORDER = (int)eMsgEventID.gsOrderRequest,
}
