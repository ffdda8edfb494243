/// <summary>
/// Message ids: msgLoginReq through msgProcessDone run from 1001 to 1005, then 2998 and 2999, and
/// msgCompressData is 3000.
/// </summary>
public enum gsclMsgId
{
	msgLoginReq = 1001,
	msgLoginRsp,
	msgLoginReq2,
	msgRetransReq,
	msgProcessDone,
	msgManyizhiluanBoss = 2998,
	msgCommonEvent,
	msgCompressData = 3000
}
