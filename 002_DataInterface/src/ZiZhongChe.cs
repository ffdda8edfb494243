/*
 * Runs a tap-to-open reward event. InitEvent positions the object and Guardians[0] relative to the
 * round start. Start caches two renderers, hides the tip, and attaches a ModelTouch whose handler
 * is TouchedModel. StartProcess moves to the event location; PrepareEvent then fires the start
 * handler, enables tapping, and registers a tutorial callback that can open the event
 * automatically. Opening parses eventValue into loot, shows each prize in turn, and fades the
 * model out. It then fires EventEndHandler once and walks the guard away unless EndTip already
 * did.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NordeRen.Project.FightEditor;
using NordeRen.Scripts.FightHandler;

[Event("TRIGGER_EVENT", 1)]
public class ZiZhongChe : MonoBehaviour, IEventHandler
{
    private Renderer _zizhongRenderer1;
    private Renderer _zizhongRenderer2;
    private Transform _zizhongche;
    private Animator _zizhongAnimator;
    private FightProcess _fightProcess;
    private FightEventProcess _fightEventProcess;
    /// <summary>
    /// Backing list for Guardians, created on first read by the getter.
    /// </summary>
    private List<HeroBehavior> _guardians;
    private GameObject _tapTip;

    public FightEventConfig fightEventConfig
    {
        get;
        set;
    }

    /// <summary>
    /// 事件结束
    /// </summary>
    public FightEventEnd EventEndHandler
    {
        get;
        set;
    }

    /// <summary>
    /// 事件开始
    /// </summary>
    public FightEventStart EventStartHandler
    {
        get;
        set;
    }

    /// <summary>
    /// Set by PrepareEvent and cleared on the first accepted tap, so TouchedModel acts once.
    /// </summary>
    private bool canTap;
	/// <summary>
	/// Set by EndTip so that ZizhongCheFade does not send the guard away a second time.
	/// </summary>
	private bool isRetreat;

    /// <summary>
    /// 守卫
    /// </summary>
    public List<HeroBehavior> Guardians { get { if (_guardians == null) { _guardians = new List<HeroBehavior>(); }  return _guardians; } set { _guardians = value; } }

    private void Awake()
    {
        _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
        _fightEventProcess = GameObject.FindWithTag("FightController").GetComponent<FightEventProcess>();
    }

    private void Start()
    {
        _zizhongche = transform.Find("zizhongche");
        _zizhongRenderer1 = _zizhongche.Find("zizhongche").GetComponent<Renderer>();
        _zizhongRenderer2 = _zizhongche.Find("______01").GetComponent<Renderer>();
        _tapTip = transform.Find("Tip").gameObject;
        _tapTip.SetActive(false);
        canTap = false;
        _zizhongAnimator = _zizhongche.GetComponent<Animator>();
        ModelTouch touchSc = gameObject.AddComponent<ModelTouch>();
        // Player taps reach TouchedModel through this delegate.
        touchSc.touchedHandle = new TapModelEventHandle(TouchedModel);
    }

	public void TouchedModel(ModelTouch model)
	{
		// Both player taps and the tutorial callback arrive here; the model argument is never
		// read, so null is accepted.
		if (canTap)
		{
			StartCoroutine("ShowPrize");
			canTap = false;
			_tapTip.SetActive(false);
			_zizhongAnimator.SetTrigger(_fightProcess.AnimHashs.openTrigger);
            Tutorial.GetInstance().SendDotComplete(15, 3);
		}
	}

    private void PrepareEvent()
    {
        if (EventStartHandler != null)
        {
            EventStartHandler();
        }
        canTap = true;

        Tutorial.CallbackFunc[] _eventParam = new Tutorial.CallbackFunc[1];
        // When the tutorial fires this callback, the event opens as if tapped, but only while
        // canTap is still true.
        _eventParam[0] = new Tutorial.CallbackFunc(delegate (int _attr)    //获取到数据  自动打开
        {
            TouchedModel(null);
            return;
        });
        Tutorial.GetInstance().ProcessTutorial(41, _eventParam);
    }

    public void StartProcess()
    {
        _fightEventProcess.MoveToTargetLocation(5f, PrepareEvent);
    }

    public void InitEvent()
    {
        Vector3 fightStartPos = FightConfigHelper.Instance.GetFightStartPos(_fightProcess.CurrentRound);
        transform.position = new Vector3(fightStartPos.x + 0.5f, fightStartPos.y + 0.12f, fightStartPos.z + 9.5f);

        // Guardians must already hold at least one entry; the lazy getter alone gives an empty
        // list, and index 0 would throw.
        Guardians[0].transform.position = new Vector3(fightStartPos.x + 0.0f, fightStartPos.y + 0.0f, fightStartPos.z + 10.5f);
        Guardians[0].transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
    }

    private IEnumerator ShowPrize()
    {
        List<FightLoot> prizeList = new List<FightLoot>();
        // Prizes are separated by '/', and each prize is "objectType|attachType|attachCount"; for
        // example, "1|2|100/3|4|5" yields two FightLoot entries for the MY camp. A prize with
        // fewer than three fields throws.
        string[] prizeStr = fightEventConfig.eventValue.Split('/');
        for (int i = 0; i < prizeStr.Length; i++)
        {
            string[] prizeFields = prizeStr[i].Split('|');
            int objectType = System.Convert.ToInt32(prizeFields[0]);
            int attachType = System.Convert.ToInt32(prizeFields[1]);
            int attachCount = System.Convert.ToInt32(prizeFields[2]);
            prizeList.Add(new FightLoot(objectType, attachType, attachCount, (int)FightCampTypes.MY));
        }

        for (int i = 0; i < prizeList.Count; i++)
        {
            _fightProcess.UIHandle.ShowPrizeRoutine(prizeList[i], _zizhongche.position);
            // Staggers prizes 0.33 s apart from the model's position.
            yield return new WaitForSeconds(0.33f);
        }

        // ShowPrize finishes only after the fade and its end steps have run.
        yield return StartCoroutine("ZizhongCheFade");
    }

    IEnumerator ZizhongCheFade()
    {
        float f = 1f;
        // Fades both renderers together, skipping either one that is missing, in 0.2 alpha steps
        // every 0.1 s.
        while (f >= 0f)
        {
            if (_zizhongRenderer1 != null)
            {
                Color col = _zizhongRenderer1.material.color;
                col.a = f;
                _zizhongRenderer1.material.color = col;
            }

            if (_zizhongRenderer2 != null)
            {
                Color col = _zizhongRenderer2.material.color;
                col.a = f;
                _zizhongRenderer2.material.color = col;
            }
            yield return new WaitForSeconds(0.1f);
            f -= 0.2f;
        }
        if (EventEndHandler != null)
        {
            EventEndHandler();
            // Cleared after the call so the end handler fires only once.
            EventEndHandler = null;
        }

		if (!isRetreat)
		{
			Vector3 heroPos = Guardians[0].transform.position;
			Guardians[0].transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			// Turns the guard to face +z, walks it 5 units, and destroys it on arrival.
			Guardians[0].MoveToPosition(new Vector3(heroPos.x, heroPos.y, heroPos.z + 5), 3f, delegate()
			{
				Destroy(Guardians[0].gameObject);
			});
		}
    }

    public bool NeedPerpareFight()
    {
        return false;
    }

    public FightEventType GetFightEventType()
    {
        return FightEventType.KILL_ALL_ENEMY;
    }


    public void StartTip()
    {
        if (_tapTip != null)
        {
            _tapTip.SetActive(true);
        }
    }

	public void EndTip()
	{
		// The guard is sent away, and isRetreat set, only when Start has already found the tip.
		if (_tapTip != null)
		{
            isRetreat = true;
			Vector3 heroPos = Guardians[0].transform.position;
			Guardians[0].transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			Guardians[0].MoveToPosition(new Vector3(heroPos.x, heroPos.y, heroPos.z + 5), 3f, delegate()
			{
                Destroy(Guardians[0].gameObject);
			});
		}
	}
}
