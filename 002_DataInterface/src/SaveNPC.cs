/*
 * Stages a prisoner-rescue event. InitEvent places the event object relative to the round start,
 * spawns three guard models, and builds the prisoner model inside the prison's bone chain.
 * StartProcess has FightEventProcess move to the target location; PrepareEvent then fires
 * EventStartHandler and enables tapping. The first touch move opens the prison and runs
 * FadePrison, which adds the prisoner to the fight view and fades the prison. It then fires
 * EventEndHandler once and destroys this object, and either destroys the prisoner or turns it into
 * an ally depending on NeedAddToMyList. EndTip sends the guards off and removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NordeRen.Project.FightEditor;
using NordeRen.Scripts.FightHandler;

/// <summary>
/// 救烈马
/// </summary>
[Event("TRIGGER_EVENT", 4)]
public class SaveNPC : MonoBehaviour, IEventHandler, IModelTouchEx
{
	private FightProcess _fightProcess;
    private FightEventProcess _fightEventProcess;
    private GameObject _tapTip;
	/// <summary>
	/// Found in Start; supplies the Animator and the renderers that FadePrison fades.
	/// </summary>
	private Transform _prison;
	private Animator _prisonAnimator;
	private Transform _prisonBox;
	private GameObject _currentPrisoner;
	private int _currentPrisonerTypeID;
	/// <summary>
	/// The seven renderers collected in Start whose alpha FadePrison lowers.
	/// </summary>
	private List<Renderer> _prisonRendererList = new List<Renderer>();
	/// <summary>
	/// Filled by InitEvent, walked off by RetreatGuardians and emptied by DestroyGuardians.
	/// </summary>
	private List<HeroBehavior> _guardianList = new List<HeroBehavior>();
	/// <summary>
	/// Set only by PrepareEvent, so touches before the move finishes are ignored.
	/// </summary>
	private bool _canTap;
	/// <summary>
	/// Ensures the open sequence in TouchMoved runs only once.
	/// </summary>
	private bool _triggered;

    public FightEventEnd EventEndHandler
    {
        get;
        set;
    }

    public FightEventStart EventStartHandler
    {
        get;
        set;
    }

    public FightEventConfig fightEventConfig
    {
        get;
        set;
    }

    /// <summary>
    /// Decides at the end of FadePrison whether the prisoner joins the player's side or is
    /// destroyed.
    /// </summary>
    public bool NeedAddToMyList
    {
        get;
        set;
    }

    private void Awake()
    {
        _fightProcess = GameObject.FindWithTag("FightController").GetComponent<FightProcess>();
        _fightEventProcess = GameObject.FindWithTag("FightController").GetComponent<FightEventProcess>();
    }


    void Start()
    {
        _canTap = false;
        _prison = transform.Find("laolong");
        _prisonAnimator = _prison.GetComponent<Animator>();
        _prisonRendererList.Add(_prison.Find("______").GetComponent<Renderer>());
        _prisonRendererList.Add(_prison.Find("______01").GetComponent<Renderer>());
        _prisonRendererList.Add(_prison.Find("______02").GetComponent<Renderer>());
        _prisonRendererList.Add(_prison.Find("______03").GetComponent<Renderer>());
        _prisonRendererList.Add(_prison.Find("______04").GetComponent<Renderer>());
        _prisonRendererList.Add(_prison.Find("______05").GetComponent<Renderer>());
        _prisonRendererList.Add(_prison.Find("______06").GetComponent<Renderer>());
        _tapTip = transform.Find("Tip").gameObject;
        _tapTip.SetActive(false);
    }

    public void TouchBegan(Vector2 screenPosition)
    {

    }

    public void TouchEnd(Vector2 screenPosition)
    {

    }



    public void TouchMoved(Vector2 screenPosition)
    {
		// Opening needs both a prepared event and no earlier trigger; afterwards further moves do
		// nothing.
		if (!_triggered && _canTap)
		{
			_prisonAnimator.SetTrigger(_fightProcess.AnimHashs.openTrigger);
			_triggered = true;
			StartCoroutine(FadePrison());
			_tapTip.SetActive(false);
            Tutorial.GetInstance().SendDotComplete(18, 4);
		}
    }

    private void AddToMyAlly()
    {
        // Uses the same type id that selected the CortegeConfig in InitEvent, so the model and the
        // ally data match.
        HeroData currentPrisonerConfig = FightEventProcess.GetEventNPCConfig(_currentPrisonerTypeID);
        HeroBehavior hb = _currentPrisoner.AddComponent<HeroBehavior>();
        // The prisoner model receives a fresh HeroBehavior and is registered with the controller
        // through AddPrisoner.
        _fightProcess.Controller.AddPrisoner(currentPrisonerConfig, hb);
    }

    private void PrepareEvent()
    {
        if (EventStartHandler != null)
        {
            EventStartHandler();
        }
        // Tapping is enabled only after the start handler has run.
        _canTap = true;
    }

    public void StartProcess()
    {
        // PrepareEvent runs as the callback of MoveToTargetLocation.
        _fightEventProcess.MoveToTargetLocation(5f, PrepareEvent);
    }

    public void InitEvent()
    {
        Vector3 fightStartPos = FightConfigHelper.Instance.GetFightStartPos(_fightProcess.CurrentRound);
        // x and y are fixed world values; only z follows the round's start position, 9.5 ahead of
        // it.
        transform.position = new Vector3(-4.89f, -0.8f, fightStartPos.z + 9.5f);

		StringBuilder sb = new StringBuilder();
		// Produces the guard prefab path "Characters/2001/2001".
		string prefabName = sb.AppendFormat("Characters/{0}/{1}", 2001, 2001).ToString();
		//////////////////创建守卫
		Vector3[] positons = new Vector3[]{
				new Vector3(-1.6f, 0, fightStartPos.z + 9.5f),
				new Vector3(-4.8f, 0, fightStartPos.z + 8.76f),
				new Vector3(0.06f, 0, fightStartPos.z + 7.7f)
				};
		// Each guard is created without a parent, so localPosition acts as a world position; a
		// 180° Y rotation turns it to face -z.
		for (int i = 0; i < 3; i++)
		{
			GameObject go = Instantiate(Resources.Load(prefabName)) as GameObject;
			go.transform.localPosition = positons[i];
			go.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			HeroBehavior hb = go.AddComponent<HeroBehavior>();
			_guardianList.Add(hb);
		}
		
        // Here eventValue is a single integer id, not a list.
        _currentPrisonerTypeID = Convert.ToInt32(fightEventConfig.eventValue);
        CortegeConfig config = CortegeProperty.GetCortegeConfig(_currentPrisonerTypeID);
        int resourceID = config.resource;
        // The model comes from the resource id stored in the CortegeConfig.
        _currentPrisoner = HeroModel.CreateByResourceID(resourceID).gameObject;

        // Parenting into the bone chain keeps the prisoner at the chain's origin as the prison
        // animates.
        _prisonBox = transform.Find("laolong/Bone10/Bone14/Bone01/Prisoner");
        _currentPrisoner.transform.parent = _prisonBox;
        _currentPrisoner.transform.localPosition = Vector3.zero;
    }

	private void DestroyGuardians()
	{
		// Destroys every guard's GameObject and empties the list, so a second call finds nothing
		// to remove.
		for (int i = 0; i < _guardianList.Count; i++)
		{
			GameObject go = _guardianList[i].gameObject;
			Destroy(go);
		}
		_guardianList.Clear();
	}

	private void RetreatGuardians()
	{
		for (int i = 0; i < _guardianList.Count; i++)
		{
			Vector3 heroPos = _guardianList[i].transform.position;
			// Turns each guard to face +z before it walks 3 units forward.
			_guardianList[i].transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			GameObject go = _guardianList[i].gameObject;
			if (i == 0)
			{
				// Only the first guard's callback removes the guards, and it removes all of them
				// when that guard arrives.
				_guardianList[i].MoveToPosition(new Vector3(heroPos.x, heroPos.y, heroPos.z + 3), 4f, DestroyGuardians);
			}
			else
			{
				_guardianList[i].MoveToPosition(new Vector3(heroPos.x, heroPos.y, heroPos.z + 3), 4f, null);
			}
		}
	}

	private System.Collections.IEnumerator FadePrison()
	{
        // The delay lets the open animation play before the prisoner is added to the fight view.
        yield return new WaitForSeconds(0.8f);
        _fightProcess.AddToFightView(_currentPrisoner.gameObject);
        
		float f = 1f;
		// Lowers alpha by 0.2 every 0.1 s while it stays non-negative: 1, 0.8, 0.6 and so on down
		// toward 0.
		while (f >= 0f)
		{
			for (int i = 0; i < _prisonRendererList.Count; i++)
			{
				Color col = _prisonRendererList[i].material.color;
				col.a = f;
				_prisonRendererList[i].material.color = col;
			}
			yield return new WaitForSeconds(0.1f);
			f -= 0.2f;
		}

        if (EventEndHandler != null)
        {
            EventEndHandler();
            // Cleared after the call so the end handler cannot fire twice.
            EventEndHandler = null;
        }
        
        // Destroy takes effect at the end of the frame, so the remaining lines still run.
        Destroy(gameObject);
        if (!NeedAddToMyList)
        {
            Destroy(_currentPrisoner.gameObject);
        }
        else
        {
            AddToMyAlly();
        }
	}

    public bool NeedPerpareFight()
    {
        // Returns false, unlike the reinforcement and road-block events.
        return false;
    }

    public FightEventType GetFightEventType()
    {
        return FightEventType.SAVE_NPC;
    }

    public void StartTip()
    {
        // The tip is shown only if Start has already found it.
        if (_tapTip != null)
        {
            _tapTip.SetActive(true);
        }
    }

    public void EndTip()
    {
		RetreatGuardians();
    }
}
