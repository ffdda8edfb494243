/*
 * Plain data holders for opponents, battle-run rows and battle reports, read by the panels and
 * slots.
 */
using UnityEngine;

public class DuobaoEnemyProperty
{
    public int Type;

    public long id;

    public int Level;

    public string Name;

    public int FightCapacity;

    public int CortegeTypeId1;

    public int CortegeTypeId2;

    public int CortegeTypeId3;

    public int rate;

    public int enemyIndex;
}


public class DuobaoLianzhanProperty
{
    public bool IsGet;
    public int Silver;
    public int Exp;
    public int Index;
    /// <summary>
    /// The result panel takes its DebrisTypeId from the first row only.
    /// </summary>
    public int DebrisTypeId;
}

public class DuobaoReportProperty
{
    public int DebrisTypeId;
    public bool IsWin;
    public bool IsRob;
    public long ReplayId;
    public string Name;
    public int ShowType;
    public int Level;
    public int Time;
}
