/*
 * Declares a delegate parsing a field string into an int-keyed dictionary, and HTTP request kinds.
 */
namespace DataInterface
{
	public delegate System.Collections.Generic.Dictionary<int, object> FieldHandle(string fieldString);

	// 管理API的请求类型
	public enum eHttpRequestType
	{
		FirstActivate,			// 初次激活
		FirstActivateQQ,		// QQ初次激活
		SubmitQuestion,			// 提交问题
		SubmitFeedback,			// 提交建议
	}
}
