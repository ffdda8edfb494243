using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

public class GenerateEnemyDef
{
    // Reinforcement passes GenerateMonsterType.BOSS as preEnter; it shifts the wave by nothing.
    public static class GenerateMonsterType
    {
        public const int BOSS = 0;
    }

    public GenerateEnemyDef(int preEnter, List<HeroData> overwriteEnemy = null)
    {
        PreEnter = preEnter;
        // Keeps the caller's list, not a copy; null passes through unchecked.
        OverwriteEnemy = overwriteEnemy;
    }

    public int PreEnter { get; set; }
    public List<HeroData> OverwriteEnemy { get; set; }
}
