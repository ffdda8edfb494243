/*
 * Drives a stationary fight unit that offers a wide set of fight behaviour calls (facing, casting,
 * skills, knock-ups and more), many with empty bodies, so those calls do nothing. Start creates an
 * HP bar from a prefab chosen by side and collects four child renderers. UpdatePosition maps the
 * controller's game position to z and carries the bar along. Hits refresh the bar and spawn a hit
 * effect, damage numbers go through FightNumPool, and on death the renderers fade out before the
 * object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

public class RoadBlockBehavior : MonoBehaviour
{

    /// <summary>
    /// Read by ShowDamageQueue, which shows one queued damage every 0.2 s and stops once the queue
    /// is empty.
    /// </summary>
    private Queue<FightDamage> damageQueue = new Queue<FightDamage>();
    private float _showHPTime;
    private GameObject _hpBar;
    public Vector3 FightOriginPosition { get; set; }
    public HeroController Controller { get; set; }
    private GameObject _bindBone;
    private Renderer _barRenderer;
    public GameObject HPBar
    {
        get
        {
            return _hpBar;
        }
        set
        {
            _hpBar = value;
        }
    }
    private FightProcess _fightProcess;

    private Animator _animator;

    private List<Renderer> _rendererList = new List<Renderer>();
    /// <summary>
    /// Requires an object tagged FightController to exist when this awakes.
    /// </summary>
    public void Awake()
    {
        _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
    }
    public void Start()
    {
        // Controller must be assigned before Start runs; each side's bar prefab needs a child
        // named Bar with a Renderer, whose material later receives _Rate.
        if (Controller.IsDefender)
        {
            _hpBar = Instantiate(Resources.Load("Fight/HPBar")) as GameObject;

            _barRenderer = _hpBar.transform.Find("Bar").gameObject.GetComponent<Renderer>();
        }
        else
        {
            _hpBar = Instantiate(Resources.Load("Fight/HPBar2")) as GameObject;

            _barRenderer = _hpBar.transform.Find("Bar").gameObject.GetComponent<Renderer>();
        }

        // The bar starts hidden, 1.5 units above the unit, and only TakeDamageBehavior shows it.
        _hpBar.SetActive(false);
        _hpBar.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + 1.5f, this.transform.position.z);

        _fightProcess.AddToFightView(_hpBar);

        _animator = this.GetComponent<Animator>();

        // These four children's renderers are the ones DeadInactive fades, and each must exist for
        // Start to finish.
        Transform luzhang = this.transform.Find("luzhang");
        _rendererList.Add(luzhang.GetComponent<Renderer>());
        _rendererList.Add((this.transform.Find("luzhang 1")).GetComponent<Renderer>());
        _rendererList.Add((this.transform.Find("luzhang 2")).GetComponent<Renderer>());
        _rendererList.Add((this.transform.Find("luzhang 3")).GetComponent<Renderer>());

    }
    public void FaceTarget(IHeroBehavior behavior)
    {
    }
    public void FaceLeft()
    {
    }
    public void FaceRight()
    {

    }
    public void StopMove()
    {
    }
    public void StartMove()
    {
    }
    public void StartCast(AnimationType animType)
    {
    }
    public void StopChannel()
    {
    }
    /// <summary>
    /// Only z follows the controller; for example, GamePos 3 with a gameLenUnit of 0.5 would put z
    /// at FightOriginPosition.z + 1.5.
    /// </summary>
    public void UpdatePosition()
    {
        this.transform.position = new Vector3(this.transform.position.x,
                                                   this.transform.position.y,
                                                   FightOriginPosition.z + Controller.GamePos * FightConfig.gameLenUnit);

        if (_hpBar != null)
        {
            _hpBar.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + 1.5f, this.transform.position.z);
        }
    }
    public void InitBehaviorPosition(float x, float y, float z)
    {
        // z is set to 0 here rather than offset from the origin; UpdatePosition is what sets z
        // from the game position.
        this.transform.position = new Vector3(FightOriginPosition.x + x, FightOriginPosition.y + y, 0f);
    }
    public void SetActive(bool isActive)
    {
        this.gameObject.SetActive(isActive);
    }
    public void RemoveCurrentEffect()
    {
    }
    public void DeadBehavior()
    {
        _animator.SetTrigger(HashIDs.Instance.deadTrigger);

        _hpBar.SetActive(false);

        StartCoroutine(DeadInactive(0.2f));
    }

    private IEnumerator DeadInactive(float time)
    {
        yield return new WaitForSeconds(time);

        // Alpha drops by 0.2 every 0.1 s starting from 1, so roughly half a second passes before
        // Destroy. Reading .material gives each renderer its own material copy, so the fade leaves
        // the shared asset unchanged.
        float fadeTime = 1f;

        while (fadeTime >= 0f)
        {
            for (int ii = 0; ii < _rendererList.Count; ii++)
            {
                Color c = _rendererList[ii].material.color;
                c.a = fadeTime;
                _rendererList[ii].material.color = c;
            }

            yield return new WaitForSeconds(0.1f);
            fadeTime -= 0.2f;
        }

        Destroy(this.gameObject);
    }
    public void CastFinished()
    {
    }

    public void UseSkill()
    {
    }
    public void InvincibleTip()
    {
    }

    public void AbsorbTip()
    {
    }

    public void ShowDamageNum(int damage, bool isCritical)
    {
        
        // A number is shown at once only while the queue is empty, as damage2 for criticals, and
        // that call also starts draining the queue.
        if (damageQueue.Count <= 0)
        {
            FightNumType numType = FightNumType.damage1;
            if (isCritical)
            {
                numType = FightNumType.damage2;
            }
            FightNumPool.Instance.ShowNum(damage, this.transform.position + Vector3.up, numType);
            StartCoroutine(ShowDamageQueue());
        }
    }

    /// <summary>
    /// Re-arms itself every 0.2 s while entries remain, so queued numbers appear 0.2 s apart rather
    /// than stacking.
    /// </summary>
    private IEnumerator ShowDamageQueue()
    {
        yield return new WaitForSeconds(0.2f);

        if (damageQueue.Count > 0)
        {
            FightDamage fightDamage = damageQueue.Dequeue();

            FightNumType numType = FightNumType.damage1;
            if (fightDamage.IsCritical)
            {
                numType = FightNumType.damage2;
            }

            int damage = fightDamage.Damage;

            FightNumPool.Instance.ShowNum(damage, this.transform.position + Vector3.up, numType);

            StartCoroutine(ShowDamageQueue());
        }
    }

    public void ApplyHealBehavior(int heal)
    {
        FightNumPool.Instance.ShowNum(heal, this.transform.position + Vector3.up, FightNumType.heal);
    }
    /// <summary>
    /// The cast yields null when the loaded asset is not a GameObject.
    /// </summary>
    GameObject CreateObject(string name)
    {
        Object prefab = ResourceManager.Instance.LoadResource(name);
        GameObject _gameObject = Instantiate(prefab) as GameObject;
        return _gameObject;
    }
    GameObject CreateEffectObject(string name)
    {
        GameObject _gameObject = CreateObject(name);
        // SelfDestroy is added only when the prefab lacks it, so every spawned effect removes
        // itself.
        if (null == _gameObject.GetComponent<SelfDestroy>())
        {
            _gameObject.AddComponent<SelfDestroy>();
        }

        _fightProcess.AddToFightView(_gameObject);

        return _gameObject;
    }

    public void TakeDamageBehavior()
    {
        // Passes the controller's current HP ratio to the bar's material as _Rate.
        _barRenderer.material.SetFloat("_Rate", Controller.CurrentHPRatio);

        _showHPTime = 3f;

        GameObject _hpEffect = CreateEffectObject(HeroBehavior.hitEffect);

        // The effect is parented to this unit's parent, so its 0.4 upward offset is measured in
        // the parent's space, not this object's.
        _hpEffect.transform.parent = this.transform.parent;
        _hpEffect.transform.localPosition = new Vector3(0f, 0.4f, 0f);

        _hpBar.SetActive(true);
        // Stopping by name only ends coroutines started by name, which is why both calls use the
        // string, and each hit restarts the 3 s hide timer.
        StopCoroutine("hideHPDelay");

        StartCoroutine("hideHPDelay");

    }

    IEnumerator hideHPDelay()
    {
        yield return new WaitForSeconds(3.0f);
        _hpBar.SetActive(false);
    }
    public void InterruptBehavior()
    {
    }


    public void CreateSkillObject(SkillObjectBlock soBlock, IHeroBehavior iTarget, int duration)
    {
    }

    public void CreateSkillObject(SkillObjectBlock soBlock, int moveDis, int duration)
    {
    }

    public void CreateSkillEffect(EffectBlock eBlock, HeroController target)
    {
    }

    private void PauseAllMonoBehavior()
    {
    }

    private void UnpauseAllMonoBehavior()
    {
    }

    private void PauseSkillObject()
    {
    }

    private void UnpauseSkillObject()
    {
    }

    public void UseSpBehavior(SkillDef skill)
    {

    }

    public void HoldOn()
    {
    }

    public void StopHoldOn()
    {
    }

    /// <summary>
    /// The tip is parented to this unit with an identity local transform, so it follows the unit.
    /// </summary>
    public IFightTip CreateFightTip(string path)
    {
        GameObject tipObject = CreateObject(path);
        FightTip tip = tipObject.AddComponent<FightTip>();
        tipObject.transform.parent = this.transform;
        tipObject.transform.localPosition = Vector3.zero;
        tipObject.transform.localRotation = Quaternion.identity;
        tipObject.transform.localScale = Vector3.one;
        return tip;
    }

    /// <summary>
    /// Both tip factories return null, so callers get no tip for buffs or debuffs on this unit.
    /// </summary>
    public IFightTip CreateBuffTip(BuffType buffType)
    {
        return null;
    }

    public IFightTip CreateDebuffTip(DebuffType debuffType)
    {
        return null;
    }

    public void KnockUpBehavior(float duration)
    {
    }

    public void KnockBackBehavior(float duration, float dis, KnockBackBlock knockBackBlock)
    {
    }

    public void RetreatBehavior()
    {
    }
}
