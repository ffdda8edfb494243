/// <summary>
/// Box states run from 1 to 3; 0, the default value, is none of them.
/// </summary>
public enum weeklyBoxStatus
{
	noActive = 1,
	active,
	hasTakenPrize
}
