/*
 * Numbers fields 0 to 6, pairs alternating; ColumnCount equals 7.
 */
namespace DataInterface
{
	internal enum eTalismanListShowPropertyField
	{
		TypeId,
		ShowProperty1,
		IsRate1,
		ShowProperty2,
		IsRate2,
		ShowProperty3,
		IsRate3,
		ColumnCount
	}
}
