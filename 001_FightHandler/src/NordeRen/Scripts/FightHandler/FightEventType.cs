/*
 * Fight event kinds: None is 0, and Prize through KILL_ALL_ENEMY run from 1 to 10.
 */
namespace NordeRen.Scripts.FightHandler
{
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
		ManYi,
		KILL_ALL_ENEMY,
		/// <summary>
		/// Each name from here down is a second name for a member above, so RIENFORCEMENT and
		/// EVENT_TYPE_EINFORCEMENT both equal Reinforcement (6).
		/// </summary>
		EVENT_TYPE_ITEM = Prize,
		EVENT_TYPE_FOOD = FoodEvent,
		EVENT_TYPE_POISION_FOOD = PoisonFoodEvent,
		EVENT_TYPE_SAVE_WITHOUT_ADD_TO_MYLIST = SaveNPC,
		EVENT_TYPE_SAVE_WITH_ADD_TO_MYLIST = SaveAndGetNPC,
		EVENT_TYPE_EINFORCEMENT = Reinforcement,
		EVENT_TYPE_BREAK_OUT = BreakingOut,
		EVENT_TYPE_BREAK_ROAD_BLOCK = BreakRoadBlock,
		RIENFORCEMENT = Reinforcement,
		ROAD_BLOCK = BreakRoadBlock,
		SAVE_NPC = SaveNPC
	}
}
