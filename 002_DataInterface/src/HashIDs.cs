/*
 * Hashes each animator parameter name once with Animator.StringToHash, so animator code can set
 * triggers and bools by int rather than by string. Instance returns the cached component; if there
 * is none, it searches the scene before creating a persistent one. Awake registers the first
 * component that wakes.
 */
using UnityEngine;

/// <summary>
/// Animator parameter hashes shared by the hero, wanderer and city animators. It sits on the
/// persistent "GameController" object; Instance finds it there, or makes one.
/// </summary>
public class HashIDs : MonoBehaviour
{
    private static HashIDs instance;

    public static HashIDs Instance
    {
        get
        {
            // FindObjectOfType only sees active objects. When it finds none, a new object named
            // "HashIDs" is made and kept across scene loads; its Awake runs inside AddComponent
            // and already sets instance.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(HashIDs)) as HashIDs;
                if (instance == null)
                {
                    GameObject go = new GameObject("HashIDs");
                    instance = go.AddComponent<HashIDs>();
                    DontDestroyOnLoad(go);
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// These are field initializers, so each HashIDs component computes its own hashes when it is
    /// created. Each name must match the animator parameter exactly, case included.
    /// </summary>
    public int attackTrigger = Animator.StringToHash("Attack");
    public int attackTrigger2 = Animator.StringToHash("Attack2");
    public int castTrigger = Animator.StringToHash("Cast");
    public int castTrigger2 = Animator.StringToHash("Cast2");
    public int castTrigger3 = Animator.StringToHash("Cast3");
    public int castTrigger4 = Animator.StringToHash("Cast4");
    public int castTrigger5 = Animator.StringToHash("Cast5");
    public int channelTrigger = Animator.StringToHash("Channel");
    public int channelEndTrigger = Animator.StringToHash("ChannelEnd");
    public int breakTrigger = Animator.StringToHash("Break");
    public int takeDamageTrigger = Animator.StringToHash("TakeDamage");
    public int deadTrigger = Animator.StringToHash("Dead");
    public int winTrigger = Animator.StringToHash("Win");
    public int runBool = Animator.StringToHash("Run");
    public int jumpTrigger = Animator.StringToHash("Jump");
    public int jumpEndTrigger = Animator.StringToHash("JumpEnd");
    public int openTrigger = Animator.StringToHash("Open");
    public int eatTrigger = Animator.StringToHash("Eat");
    public int intoEat1Trigger = Animator.StringToHash("IntoEat1");
    public int intoEat2Trigger = Animator.StringToHash("IntoEat2");
    public int intoEat3Trigger = Animator.StringToHash("IntoEat3");
    public int intoEat4Trigger = Animator.StringToHash("IntoEat4");
    public int intoEat5Trigger = Animator.StringToHash("IntoEat5");
    public int Idle2 = Animator.StringToHash("Idle2");
    public int Idle3 = Animator.StringToHash("Idle3");
    public int Drink = Animator.StringToHash("Drink");
    public int Tutorial = Animator.StringToHash("Tutorial");

    void Awake()
    {
        // Only the first component keeps the slot; a later one stays alive, but Instance never
        // returns it.
        if (instance == null)
        {
            instance = this;
        }
    }
}
