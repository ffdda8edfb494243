using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

public class GenerateEnemyDef
{
    public GenerateEnemyDef(int preEnter, List<HeroData> overwriteEnemy)
    {
        PreEnter = preEnter;
        // Keeps the caller's list, not a copy; null passes through unchecked.
        OverwriteEnemy = overwriteEnemy;
    }

    public int PreEnter { get; set; }
    public List<HeroData> OverwriteEnemy { get; set; }
}
