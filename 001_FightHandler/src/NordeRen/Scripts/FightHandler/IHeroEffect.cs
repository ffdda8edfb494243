/*
 * Effect state that a holder can check: whether the effect is deposed, whether it can be cleaned,
 * and a method that cleans it.
 */
namespace NordeRen.Scripts.FightHandler
{
	public interface IHeroEffect
	{
		bool IsDepose
		{
			get;
			set;
		}

		bool CanBeClean
		{
			get;
			set;
		}

		void CleanEffect();
	}
}
