namespace NordeRen.Scripts.FightHandler
{
	/// <summary>
	/// None is 0 and the default.
	/// </summary>
	public enum FightEventType
	{
		None,
		Prize,
		FoodEvent,
		PoisonFoodEvent,
		SaveNPC,
		SaveAndGetNPC,
		Reinforcement,
		BreakingOut,
		BreakRoadBlock,
		ManYi
	}
}
