/*
 * Numbers its members from 0 to 23 in declaration order, so inserting or reordering members shifts
 * every later value. The last member reuses an existing value.
 */
namespace DataInterface
{
	public enum eRecoveryConfigIndex
	{
		CortegeExperienceToUpgradeItem,
		CortegeAdvanceLevelToOther,
		EquipToDebris,
		CortegeSkillLevelToUpgradePoint,
		CortegeAdvanceLevelToTokens,
		CortegeLevelToSilverCoin,
		EquipToSilver,
		CortegeLevelToExperience,
		CortegeToDebris,
		TalismanLevelToSilverCoin,
		CortegeAdvanceLevelToCards,
		TalismanLevelToExperience,
		CortegeAdvanceLevelToSilverCoin,
		MinLevel,
		EquipLevelToSilverCoin,
		EquipLevelToUpgradeItem,
		CortegeExperienceToUpgradePoint,
		CortegeSkillLevelToSilverCoin,
		EquipRefineToRefineItem,
		TalismanLevelToItem,
		TalismanIntensifyToSilverCoin,
		TalismanIntensifyToItem,
		EquipExpectation,
		EquipIntensifyRate,
		/// <summary>
		/// Alias for EquipExpectation: both names hold 22, so they compare equal and ToString may
		/// return either name.
		/// </summary>
		expectation = EquipExpectation
	}
}
