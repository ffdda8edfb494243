/*
 * Numbers fields 0 to 2; ColumnCount equals 3, the members preceding it.
 */
namespace DataInterface
{
	internal enum eTipStringField
	{
		RequestType,
		ResponseType,
		StringInfo,
		ColumnCount
	}
}
