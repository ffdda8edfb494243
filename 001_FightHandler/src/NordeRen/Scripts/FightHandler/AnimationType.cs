/*
 * Numbers animation slots 1 to 8; Normal through Special4 reuse the values 1 to 7 as second names.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum AnimationType
	{
		Attack = 1,
		Attack2,
		Cast,
		Cast2,
		Cast3,
		Cast4,
		Cast5,
		Channel,
		Normal = Attack,
		Normal2 = Attack2,
		Normal3 = Cast,
		Special1 = Cast2,
		Special2 = Cast3,
		Special3 = Cast4,
		Special4 = Cast5
	}
}
