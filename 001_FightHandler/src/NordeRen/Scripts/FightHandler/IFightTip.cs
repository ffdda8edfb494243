/*
 * Tip handle returned by hero behaviors; DestroyTip removes the tip.
 */
namespace NordeRen.Scripts.FightHandler
{
	public interface IFightTip
	{
		void DestroyTip();
	}
}
