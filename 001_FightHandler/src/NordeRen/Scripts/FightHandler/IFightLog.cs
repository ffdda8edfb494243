/*
 * Receives fight log text through three methods, each taking one string.
 */
namespace NordeRen.Scripts.FightHandler
{
	public interface IFightLog
	{
		void LogError(string log);

		void LogStr(string log);

		void AddToLog(string log);
	}
}
