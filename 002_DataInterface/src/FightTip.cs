/*
 * Lets a tip destroy its own GameObject through IFightTip.
 */
using NordeRen.Scripts.FightHandler;

public class FightTip : UnityEngine.MonoBehaviour, IFightTip
{
    public void DestroyTip()
    {
        Destroy(gameObject);
    }
}
