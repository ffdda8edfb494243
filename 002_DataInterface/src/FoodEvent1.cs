/*
 * Fight event on a food cart prop: after the heroes walk up, tapping the cart fills every player
 * hero's power to its maximum and fades the cart out. InitEvent places the cart from the current
 * round's start position. StartProcess moves the heroes 5 units forward, and their arrival runs
 * PrepareEvent, which fires the start handler and enables taps. TouchedModel grants power and
 * starts FadeFood, which ends the event when foodCount reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NordeRen.Scripts.FightHandler;

public class FoodEvent1 : MonoBehaviour, IEventHandler
{
	/// <summary>
	/// The number of finished fades needed before the end handler fires.
	/// </summary>
	public int foodCount = 1;
    private FightProcess _fightProcess;
    private FightEventProcess _fightEventProcess;
    private List<Renderer> _foodRendererList = new List<Renderer>();
    private List<GameObject> _foodTipList = new List<GameObject>();
    private GameObject _tapTip;
    private bool _canTap;

    public FightEventConfig fightEventConfig { get; set; }
    public FightEventEnd EventEndHandler { get; set; }
    public FightEventStart EventStartHandler { get; set; }

    void Awake()
    {
        _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
        _fightEventProcess = GameObject.FindWithTag("FightController").GetComponent<FightEventProcess>();
    }

	void Start()
	{
		_canTap = false;
		// Tag 0 is this renderer's index in _foodRendererList, which FadeFood uses.
		ModelTouch modelTouch = transform.gameObject.AddComponent<ModelTouch>();
		modelTouch.touchedHandle = TouchedModel;
		modelTouch.ModelTag = 0;
		_foodRendererList.Add(modelTouch.transform.GetComponent<Renderer>());
		
	}

    private void TouchedModel(ModelTouch modelTouch)
    {
        if (_canTap)
        {
            var mt = modelTouch;
            var tipTran = modelTouch.transform.Find("Tip");
            if (tipTran != null)
            {
                Destroy(tipTran.gameObject);
            }

            StartCoroutine(FadeFood(mt.ModelTag));
            // Removing the touch component stops further taps on this cart.
            Destroy(mt);
            
            for (var i = 0; i < _fightProcess.Controller.MyList.Count; i++)
            {
                var hero = _fightProcess.Controller.MyList[i];
				hero.AddPower(hero.MaxPower, ChangeLog.GetChangeLog(ModifyReason.ADD_POWER_BY_EVENT));
                if (hero.IsMainHero)
                {
                    _fightProcess.UIHandle.UpdateMainHeroPowerBar(hero);
                }
                else
                {
                    _fightProcess.UIHandle.UpdateHeroPowerLine(hero, true);
                }
            }


        }
    }

    void PrepareEvent()
    {
        if (EventStartHandler != null)
        {
            EventStartHandler();
        }
        _canTap = true;
    }

    public void StartProcess()
    {
        _fightEventProcess.MoveToTargetLocation( 5, PrepareEvent);
    }

    public void InitEvent()
    {
        var posZ = FightConfigHelper.Instance.GetFightStartPos(_fightProcess.CurrentRound);
        // For a start position of (0,0,11), the cart goes to (1,0.5,19.8).
        transform.position = new Vector3(posZ.x + 1, posZ.y + 0.5f, posZ.z + 8.8f);
    }

    IEnumerator FadeFood(int index)
    {
        Debug.Log(_foodRendererList[index] != null);
        // Alpha drops by 0.2 every 0.1 seconds, from 1 toward 0.
        for (var f = 1f; f >= 0; f -= 0.2f)
        {
            if (_foodRendererList[index] != null)
            {
                var c = _foodRendererList[index].material.color;
                c.a = f;
                _foodRendererList[index].material.color = c;
                Debug.Log("---------------" + _foodRendererList[index].material.color);
            }

            yield return new WaitForSeconds(0.1f);
        }

        foodCount--;

        if (foodCount <= 0 && EventEndHandler != null)
        {
            EventEndHandler();
            // Cleared so the end handler runs only once.
            EventEndHandler = null;
        }
    }

    public bool NeedPerpareFight()
    {
        return false;
    }

    public FightEventType GetFightEventType()
    {
        return FightEventType.EVENT_TYPE_FOOD;
    }

    public void StartTip()
    {
    }

    public void EndTip()
    {
    }
}
