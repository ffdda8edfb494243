/// <summary>
/// Skill property ids: typeId through order run from 1 to 13, and level jumps to 101.
/// </summary>
public enum skillProperty
{
	typeId = 1,
	category,
	quality,
	beginLevel,
	topLevel,
	effectType,
	targetType_id,
	conditionMode,
	conditionTypeId,
	conditionList,
	baseDeltaList,
	resource,
	order,
	level = 101
}
