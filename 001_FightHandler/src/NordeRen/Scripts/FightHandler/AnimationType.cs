namespace NordeRen.Scripts.FightHandler
{
	/// <summary>
	/// Starts at 1. The default 0 names no animation.
	/// </summary>
	public enum AnimationType
	{
		Attack = 1,
		Attack2,
		Cast,
		Cast2,
		Cast3,
		Cast4,
		Cast5,
		Channel
	}
}
