namespace NordeRen.Scripts.FightHandler
{
	/// <summary>
	/// Fight types FightController compares CurrentFightType with. ManyiTaskID is the manyi fight
	/// (FightType.manyizhiluanFight); the others lie past the server's 1 to 16.
	/// </summary>
	public class FightMainType
	{
		public const int ManyiTaskID = 2;
		public const int DaZuo = 17;
		public const int ManyiTaskRelay = 18;
		public const int TutorBattle = 19;
	}
}
