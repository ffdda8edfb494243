/*
 * Holds one tollgate's fight event: its zero-based round, its event type, and the raw value string
 * that its handler parses.
 */
using NordeRen.Scripts.FightHandler;

public class FightEventConfig
{
    public int round;
    public FightEventType eventType;
    public string eventValue;

	public FightEventConfig(int _round, FightEventType _eventType, string _eventValue)
    {
        round = _round;
        eventType = _eventType;
        eventValue = _eventValue;
    }
}
