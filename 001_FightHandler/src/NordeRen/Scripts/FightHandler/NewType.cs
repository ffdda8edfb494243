/*
 * BaseHeroType carries a hero's position, UID, slot index and side as settable properties, with
 * empty virtual Init and HeroDead hooks; its constructor calls Init.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class BaseHeroType
    {
        public float[] RealFightPosition { get; set; }
        public int GamePos { get; set; }
        public HeroTypeDef selfType { get; set; }
        public int UID { get; set; }
        public int PositionIndex { get; set; }
        public bool IsDefender { get; set; }

        public BaseHeroType(float[] realPosition, bool isDefender)
        {
            Init();
        }

        public virtual void Init()
        {

        }

        public virtual void HeroDead()
        {

        }

    }

    public class HeroTypeFactory
    {
        public void HeroTypeBreed()
        {

        }

    }

}
