/*
 * Drives the on-screen side of one fighter in a battle: its model and animators, its HP bar,
 * effects, floating numbers, tips, movement, death and loot. Awake finds the model, face, HashIDs
 * and FightProcess. Start builds the HP bar, shadow and tip anchor, picks a HeroType from TypeID
 * and the fight type, and sets the body height that every number and tip uses. After that the
 * hero's Controller calls the public methods in combat order: StartCast, then UseSkill, then
 * CastFinished, along with the damage, heal, interrupt and dead handlers. Damage numbers and tips
 * are queued and then drained by InvokeRepeating. FixedUpdate moves the hero toward _desPosition
 * and counts down how long the HP bar stays visible. The audio-clip cache and the loot list are
 * static, so every hero in the fight shares them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using NordeRen.Scripts.FightHandler;

public class HeroBehavior : MonoBehaviour, IHeroBehavior
{
	/// <summary>
	/// Prefab paths passed to CreateEffectObject by TakeDamageBehavior. The boss variant is chosen
	/// only when the controller is a ManYi boss and a face object was found.
	/// </summary>
	public static string hitEffect = "Effect/_TakeDamage/Baodianshouji";
	public static string bossHitEffect = "Effect/_TakeDamage/bossBaodianshouji";
	/// <summary>
	/// A static clip cache shared by every hero and keyed by clip name. PlayAudioClip stores the
	/// entry even when the load yields null, so a missing clip is looked up only once.
	/// </summary>
	public static Dictionary<string, AudioClip> loadedAudioClip = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Only the keys are read, by CheckHasDeadAnim. A ResourceID listed here, or any ResourceID of
	/// 5000 or more, plays its death trigger on the Model animator instead of the root animator.
	/// </summary>
	public static Dictionary<int,bool> hasDeadAnimCharacter = new Dictionary<int, bool>(){{4008,true},{4024,true},{4002,true},{4016,true},{2003,true},{3026,true}};

	/// <summary>
	/// The base point for UpdatePosition, InitBehaviorPosition and GetTargetCenterPosition. It must
	/// be set before any of them run.
	/// </summary>
	public Vector3 FightOriginPosition{get;set;}
	public HeroController Controller{get;set;}
	/// <summary>
	/// Start reads TypeID to choose the hero type and scale, so it must be assigned before Start
	/// runs.
	/// </summary>
	public int TypeID{get;set;}
	public bool IsMoving{get;set;}
	/// <summary>
	/// Used in the face texture paths, in CheckHasDeadAnim, in the Boss test and to pick the death
	/// coroutine.
	/// </summary>
	public int ResourceID{get;set;}
	
	private Animator _animator;
	private Transform _model;
	private HashIDs _hashID;
	/// <summary>
	/// _needMove, _desPosition and _moveSpeed are written by MoveToPosition and consumed each
	/// physics tick by FixedUpdate.
	/// </summary>
	private bool _needMove;
	private Vector3 _desPosition;
	private float _moveSpeed;
	/// <summary>
	/// Seconds of HP-bar visibility left. Damage and heal set it to 3, and FixedUpdate counts it
	/// down while the hero is alive.
	/// </summary>
	private float _showHPTime = 0;

	private TextMesh _shoutContentMesh;
	private GameObject _shoutContentObject;
	/// <summary>
	/// The repeat period for draining _damageList: one queued number is shown every 0.2 s.
	/// </summary>
	private float _showDamageInterval = 0.2f;
	private float _showTipInterval = 0.2f;
	/// <summary>
	/// Shout states already shown. InterruptBehavior and HitSuccess check this set so that shouts
	/// four and five appear at most once. Shouts one to three can repeat.
	/// </summary>
	private HashSet<ShoutState> _currentShoutState = new HashSet<ShoutState>();
	/// <summary>
	/// Static, so every hero in the fight appends to the same list. DeadBehavior adds one LootWrap
	/// per dropped item, and nothing in this class clears it.
	/// </summary>
	private static List<LootWrap> _currentLootList = new List<LootWrap>();
	

	/// <summary>
	/// BossShout maps each value to a fixed string key for StrDict.
	/// </summary>
	public enum ShoutState
	{
		one,
		two,
		three,
		four,
		five
	}

	HeroType _currentHeroType;
	public HeroType CurrentHeroType{
		get{
			return _currentHeroType;
		}
		set{
			_currentHeroType = value;
		}
	}
	
	private GameObject _runSmoke;
	private EffectController _runSmokeEffectController;
	private GameObject _hideWhileCastObject;
	private GameObject _hideBeforeCastObject;
	private GameObject _shadowGameObject;
	private GameObject _castBar;
	private GameObject _fightTopTipSpawn;
	private GameObject _hpBar;
	private GameObject _bindBone;
	private GameObject _body;
	private GameObject _face;
	private Renderer _barRenderer;
	private Renderer _bodyRenderer;
	private Renderer _faceRenderer;
	private Renderer _weaponRenderer;
	private Animator _legalAnimator;
	private CastBar _castBarComponent;
	private FightProcess _fightProcess;
	private HeroMoveEndHandler _heroMoveEndHandler;
	private float _bodyHeight;
	private float _numScale = 1f;
	private AudioSource audioSource;
	private NcCurveAnimation _dieCurve;
	private HeroMovement _heroMovement;
	public GameObject HPBar{
		get{
			return _hpBar;
		}
		set{
			_hpBar = value;
		}
	}

	/// <summary>
	/// Created on first access: the smoke is parented to the hero 0.5 units back on local z and
	/// starts inactive. StartMove and StopMove toggle it. The pause code checks
	/// _runSmokeEffectController first, so it never touches the smoke before it exists.
	/// </summary>
	public GameObject RunSmoke
	{
		get
		{
			if (_runSmoke == null)
			{
                UnityEngine.Object unityObj = ResourceManager.Instance.LoadResource("Effect/paobu") as GameObject;
				_runSmoke = GameObject.Instantiate(unityObj) as GameObject;
				_runSmoke.SetActive(false);
				_runSmoke.transform.parent = transform;
				_runSmoke.transform.localPosition = new Vector3(0f, 0f, -0.5f);
				_runSmokeEffectController = _runSmoke.GetComponent<EffectController>();
			}
			return _runSmoke;
		}
	}

	public float BodyHeight{
		get{
			return _bodyHeight;
		}
		set{
			_bodyHeight = value;
		}
	}

	public HeroMovement CurrentMovement
	{
		get
		{
			return _heroMovement;
		}
	}

	/// <summary>
	/// Searches go and all of its descendants, inactive ones included, in GetComponentsInChildren
	/// order. It returns the first object whose name matches exactly, or null when none does.
	/// </summary>
	public static GameObject FindChildRecursive(GameObject go, string name)
	{
		var transforms = go.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transforms.Length; i++)
		{
			if (transforms[i].name == name)
			{
				return transforms[i].gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Awake gets the Model child's Animator and the scene-wide HashIDs and FightProcess through
	/// the GameController and FightController tags. Almost every animator call below indexes
	/// _hashID, so a tagged object carrying HashIDs must exist.
	/// </summary>
	public void Awake()
	{
		_model = transform.Find("Model");
		if (_model != null)
		{
			
			_animator = _model.GetComponent<Animator>();
			if (null == _animator)
			{
				Debug.LogError("Can't find animator");
			}
		}

        // The face renderer found here lets SetFace work from Start. Start looks the face up again
        // and adds it to the fade list when a Controller is set.
        _face = gameObject.FindGoRecursive("face");
        if (_face != null)
        {
            _faceRenderer = _face.GetComponent<Renderer>();
        }

		GameObject temp = GameObject.FindWithTag("GameController");
		if (temp != null)
		{
			_hashID = temp.GetComponent<HashIDs>();
		}

		GameObject go = GameObject.FindWithTag("FightController");
		if (go != null)
		{
			_fightProcess = go.GetComponent<FightProcess>();
		}
	}

	/// <summary>
	/// Parents an object into the current fight scene. It does nothing when no FightProcess was
	/// found in Awake.
	/// </summary>
	void AddToFightView(GameObject child)
	{
		if (_fightProcess != null)
		{
			_fightProcess.CurrentFightScene.AddToFightScene(child);
		}
	}

	/// <summary>
	/// Components that Pause and ResumeAllMonoBehavior switch off and on together. Start fills it,
	/// and UseSpBehavior appends CharacterSmoothScale.
	/// </summary>
	List<UnityEngine.Behaviour> _behaviourList = new List<UnityEngine.Behaviour>();
	/// <summary>
	/// CreateSkillObject adds to _soControllerList and _soEffectControllerList in pairs, so index i
	/// in both lists refers to the same skill object. PauseSkillObject and ResumeSkillObject remove
	/// from both together to keep that alignment.
	/// </summary>
	List<SkillObjectController> _soControllerList = new List<SkillObjectController>();
	/// <summary>
	/// Effect controllers of skill effects and of the UseSpBehavior eye effect. They are paused and
	/// resumed with the hero and recycled by RemoveAllEffect.
	/// </summary>
	List<EffectController> _eControllerList = new List<EffectController>();
	List<EffectController> _soEffectControllerList = new List<EffectController>();
	List<EffectController> _tipEffectControllerList = new List<EffectController>();
	/// <summary>
	/// Renderers whose material alpha DeadFade lowers step by step.
	/// </summary>
	List<Renderer> _fadeRendererList = new List<Renderer>();
	/// <summary>
	/// Effects parented to the hero or its model. RemoveCurrentEffect returns them to the pool.
	/// </summary>
	List<GameObject> _selfEffectList = new List<GameObject>();
	List<FightDamage> _damageList = new List<FightDamage>();
	List<PrizeConfig> _trophyList = new List<PrizeConfig>();
	List<FightTipType> _tipShowList = new List<FightTipType>();
	/// <summary>
	/// On-top tips, laid out in rows of three by OrganizeTipOnTop. _isTipChanged marks the layout
	/// as stale.
	/// </summary>
	List<FightTip> _tipOnTop = new List<FightTip>();
	bool _isTipChanged = false;

	/// <summary>
	/// Most setup here runs only when Controller was assigned before Start. Without it there is no
	/// HP bar, shadow, body height or type classification. The Cortege_5 branch depends on
	/// CurrentHeroType being set beforehand. It replaces _animator with the root Animator and
	/// expects four children named luzhang, luzhang 1, luzhang 2 and luzhang 3.
	/// </summary>
	public void Start()
	{
		// set self fade list
		if (CurrentHeroType == HeroType.Cortege_5)
		{
			_animator = GetComponent<Animator>();
			Transform luzhang = transform.Find("luzhang");
			_fadeRendererList.Add(luzhang.GetComponent<Renderer>());
			_fadeRendererList.Add(transform.Find("luzhang 1").GetComponent<Renderer>());
			_fadeRendererList.Add(transform.Find("luzhang 2").GetComponent<Renderer>());
			_fadeRendererList.Add(transform.Find("luzhang 3").GetComponent<Renderer>());
		}

		if (this._model != null)
		{
			// The NcCurveAnimation on the model is enabled but set to an inactive curve status.
			this._dieCurve = this._model.GetComponent<NcCurveAnimation>();
			if (_dieCurve != null)
			{
				this._dieCurve.enabled = true;
				this._dieCurve.SetCurveStatus(false);
			}
			else
			{
				Debug.Log("can't get die curve in " + this.gameObject.name);
			}
		}

		SetFace(FaceConfig.Normal);
		_behaviourList.Add(_animator);
		_behaviourList.Add(_heroMovement);
		_behaviourList.Add(this);

		// Reuses an existing HeroMovement or adds one, then gives it back-references to this
		// behaviour and the controller.
		_heroMovement = GetComponent<HeroMovement>();
		if (_heroMovement == null)
		{
			_heroMovement = gameObject.AddComponent<HeroMovement>();
		}
		_heroMovement.CurrentBehavior = this;
		_heroMovement.Controller = Controller;
		_behaviourList.Add(_heroMovement);
		
		
		// audio is the legacy Component.audio shortcut. An AudioSource is added when the hero has
		// none, because PlayAudioClip needs one.
		audioSource = audio;
		if (audioSource == null)
		{
			audioSource = gameObject.AddComponent<AudioSource>();
		}

		if(Controller != null)
		{
			if (Controller.IsDefender)
			{
				// Defenders get the HPBar2 prefab and everyone else gets HPBar. The Bar child's
				// material _Rate is later set to the HP ratio.
				_hpBar = GameObject.Instantiate(ResourceManager.Instance.LoadResource("Fight/HPBar2")) as GameObject;
				_barRenderer = _hpBar.transform.Find("Bar").gameObject.GetComponent<Renderer>();
			}
			else
			{
				_hpBar = GameObject.Instantiate(ResourceManager.Instance.LoadResource("Fight/HPBar")) as GameObject;
				_barRenderer = _hpBar.transform.Find("Bar").gameObject.GetComponent<Renderer>();
			}
			_hpBar.SetActive(false);
			_hpBar.name = name + "HP";
			// Two skeleton naming conventions are tried for the spine bone.
			_bindBone = FindChildRecursive(gameObject, "Bip01 Spine");
			if (null == _bindBone)
			{
				_bindBone = FindChildRecursive(gameObject, "Bip001 Spine");
			}
			
			// The branches are tested in order and the first match wins, overriding any
			// CurrentHeroType set earlier. The listed TypeIDs and the inclusive range
			// 911010019–911010022 become MagicGirls: scaled 4x, damage numbers scaled 3x, and
			// given a shout bubble hidden at a fixed local offset.
			if(TypeID == 401111001 
			  ||TypeID == 401111002 
			  ||TypeID == 401111003 
			  ||TypeID == 401111004 
			  ||TypeID == 401111009 
			  ||(TypeID >= 911010019 && TypeID <= 911010022))
			{
				CurrentHeroType = HeroType.MagicGirls;
				transform.localScale = Vector3.one * 4;
				_numScale = 3f;
				
				_shoutContentObject = GameObject.Instantiate(ResourceLoader.Instance.GetResourceInRuntime("Fight/ShoutContent")) as GameObject;
				if(_shoutContentObject != null)
				{
					_shoutContentObject.SetActive(false);
					_shoutContentObject.transform.parent = transform;
					_shoutContentObject.transform.localPosition = new Vector3(-1.31f, 1.63f, 0f);
					_shoutContentObject.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
					
					Transform shoutContent = _shoutContentObject.transform.Find("Content");
					// The bubble text lives on the Content child's TextMesh, which
					// ShowShoutContent rewrites.
					_shoutContentMesh = shoutContent.GetComponent<TextMesh>();
				}
			}
			else if(TypeID == 401111005
					|| TypeID == 401111006
					|| TypeID == 401111007
					|| TypeID == 401111008
					|| TypeID == 401111010)
			{
				// SpHero types double in size and use a body height of 2.5.
				CurrentHeroType = HeroType.SpHero;
				transform.localScale = Vector3.one * 2;
			}
			else if(FightHandle.fightType == 12)
			{
				// In fight type 12, cortege configs with resource 6002–6005 become Boss_1 with no
				// scale change.
				CortegeConfig config = CortegeProperty.GetCortegeConfig(TypeID);
				if(config.resource >= 6002 && config.resource <= 6005)
				{
					CurrentHeroType = HeroType.Boss_1;
				}
			}
			else if(FightHandle.fightType == 6 || FightHandle.fightType == 10 )
			{
				// In fight types 6 and 10, only defenders are tested. Quality 3 or more, or a
				// ResourceID above 3000, makes a doubled-size Boss. For example, quality 2 with
				// ResourceID 3001 still qualifies.
				if(Controller.IsDefender)
				{
					CortegeConfig config = CortegeProperty.GetCortegeConfig(TypeID);
					if(config.quality >= 3 || ResourceID > 3000)
					{
						CurrentHeroType = HeroType.Boss;
						transform.localScale = Vector3.one * 2f;
					}
				}
			}
			
			
			// Body, face and weapon renderers are collected so that DeadFade fades the whole
			// figure.
			_body = GameObjectExtensions.FindGoRecursive(gameObject,"body");
			if (_body != null)
			{
				_bodyRenderer = _body.GetComponent<Renderer>();
				_fadeRendererList.Add(_bodyRenderer);
			}
			
			// The root Animator, separate from the Model's _animator, is rebound and tracked for
			// pausing. DeadTrigger uses it for heroes without their own death animation, and
			// UseSpBehavior uses it for the cast trigger.
			_legalAnimator = GetComponent<Animator>();
			if (_legalAnimator != null)
			{
				_legalAnimator.Rebind();
				_behaviourList.Add(_legalAnimator);
			}
			
			GameObject face = GameObjectExtensions.FindGoRecursive(gameObject,"face");
		    if (face != null)
		    {
		        _faceRenderer = face.GetComponent<Renderer>();
		        _fadeRendererList.Add(_faceRenderer);
		    }
			
			GameObject weapon = GameObjectExtensions.FindGoRecursive(gameObject, "wuqi");
			if (null != weapon)
			{
				_weaponRenderer = weapon.GetComponent<Renderer>();
				_fadeRendererList.Add(_weaponRenderer);
			}


			// BodyHeight sets how high above the root damage numbers, heals and tips appear. Only
			// MagicGirls get a cast bar, which StartCast fills.
			if(CurrentHeroType == HeroType.MagicGirls)
			{
				_bodyHeight = 7.5f;
				_castBar = GameObjectExtensions.Create("Fight/CastBar");
				_castBar.transform.parent = transform;
				_castBar.transform.localPosition = Vector3.up * 1.8f;
				_castBar.transform.localScale = Vector3.one;
				_castBar.SetActive(false);
			}
			else if(CurrentHeroType == HeroType.Cortege_5)
			{
				_bodyHeight = 1f;
			}
			else if(CurrentHeroType == HeroType.SpHero)
			{
				_bodyHeight = 2.5f;
			}
			else if(CurrentHeroType == HeroType.Boss)
			{
				_bodyHeight = 3.2f;
			}
			else if(CurrentHeroType == HeroType.Boss_1)
			{
				_bodyHeight = 3.2f;
			}
			else
			{
				_bodyHeight = 1.5f;
			}
			
			// The bar sits 1.8 units above the hero in local space and is hidden until damage or
			// healing sets _showHPTime.
			_hpBar.transform.parent = transform;      
			_hpBar.transform.localPosition = Vector3.up * 1.8f;
			_hpBar.transform.localScale = Vector3.one;

			
			_shadowGameObject = GameObjectExtensions.Create("Characters/Shadow");
			_shadowGameObject.transform.parent = transform;
			_shadowGameObject.transform.localPosition = Vector3.zero;
		}
		
		// An anchor for on-top tips. NcBillboard keeps it facing the camera, and OrganizeTipOnTop
		// positions tips relative to it.
		_fightTopTipSpawn = new GameObject("FightTip");
		_fightTopTipSpawn.transform.parent = transform;
		_fightTopTipSpawn.transform.localPosition = Vector3.zero;
		_fightTopTipSpawn.transform.localRotation = Quaternion.identity;
		_fightTopTipSpawn.transform.localScale = Vector3.one;
		_fightTopTipSpawn.AddComponent<NcBillboard>();

		// Seeds the cached layer so that SetLayer skips work when asked for the layer the hero
		// already has.
		_currentLayerNum = gameObject.layer;

		// Run last, after ResourceID is known. The result is read only in DeadTrigger.
		_hadDeadAnim = CheckHasDeadAnim();
	}

	int _currentLayerNum;

	public void SetLayer(string layerName)
	{
		int layerNum = LayerMask.NameToLayer(layerName);
		SetLayer(layerNum);
	}

	/// <summary>
	/// Rewrites the layer of every descendant, inactive ones included. The early return compares
	/// only with the cached value, so layer changes made elsewhere are not detected.
	/// </summary>
	public void SetLayer(int layerNum)
	{
		if (layerNum != _currentLayerNum)
		{
			_currentLayerNum = layerNum;
			var transforms = GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < transforms.Length; i++)
			{
				transforms[i].gameObject.layer = layerNum;
			}
		}
	}

	/// <summary>
	/// Does nothing when no face renderer exists or the texture fails to load. Reading
	/// Renderer.material gives this renderer its own material instance, so other heroes are not
	/// affected.
	/// </summary>
	public void SetFace(FaceConfig faceType)
	{

		if (_faceRenderer != null)
		{

			var texture = GetFaceTexture(faceType);
			if (texture != null)
			{
				_faceRenderer.material.mainTexture = texture;
			}
		}
	}

	Dictionary<FaceConfig, Texture> _faceTextureDict;
	/// <summary>
	/// Loads and caches one texture per face type per hero. The path is
	/// Characters/{ResourceID}/{name}, so ResourceID 1001 with Pained loads Characters/1001/Ouch. A
	/// failed load is not cached and is retried on every call. The cache ignores later ResourceID
	/// changes.
	/// </summary>
	Texture GetFaceTexture(FaceConfig faceType)
	{
		if (_faceTextureDict == null)
		{
			_faceTextureDict = new Dictionary<FaceConfig, Texture>();
		}

		if (_faceTextureDict.ContainsKey(faceType))
		{
			return _faceTextureDict[faceType];
		}

		Texture texture = null;
		switch (faceType)
		{
			case FaceConfig.Normal:
				{
					UnityEngine.Object unityObj = ResourceManager.Instance.LoadResource("Characters/" + ResourceID + "/" + "Normal") as Texture;
					texture = unityObj as Texture;
					break;
				}
			case FaceConfig.Angry:
				{
					UnityEngine.Object unityObj = ResourceManager.Instance.LoadResource("Characters/" + ResourceID + "/" + "Angry") as Texture;
					texture = unityObj as Texture;
					break;
				}
			case FaceConfig.Pained:
				{
					UnityEngine.Object unityObj = ResourceManager.Instance.LoadResource("Characters/" + ResourceID + "/" + "Ouch") as Texture;
					texture = unityObj as Texture;
					break;
				}
			case FaceConfig.Happy:
				{
					UnityEngine.Object unityObj = ResourceManager.Instance.LoadResource("Characters/" + ResourceID + "/" + "Win") as Texture;
					texture = unityObj as Texture;
					break;
				}
			case FaceConfig.Failed:
				{
					UnityEngine.Object unityObj = ResourceManager.Instance.LoadResource("Characters/" + ResourceID + "/" + "Lose") as Texture;
					texture = unityObj as Texture;
					break;
				}
			case FaceConfig.Cute:
				{
					UnityEngine.Object unityObj = ResourceManager.Instance.LoadResource("Characters/" + ResourceID + "/" + "Cute") as Texture;
					texture = unityObj as Texture;
					break;
				}
			case FaceConfig.Stunned:
				{
					UnityEngine.Object unityObj = ResourceManager.Instance.LoadResource("Characters/" + ResourceID + "/" + "Stunned") as Texture;
					texture = unityObj as Texture;
					break;
				}
		}

		if (texture != null)
		{
			_faceTextureDict.Add(faceType, texture);
			return texture;
		}
		return null;
	}

	/// <summary>
	/// Returns at once when sound effects are off. Each hero has a single AudioSource, so assigning
	/// a new clip and calling Play cuts off whatever this hero was playing.
	/// </summary>
	public void PlayAudioClip(string audio)
	{
		if (!AudioController.EffectOn)
		{
			return;
		}
		AudioClip clip = null;
		if (loadedAudioClip.ContainsKey(audio))
		{
			clip = loadedAudioClip[audio];
		}
		else
		{
			UnityEngine.Object unityObj = ResourceManager.Instance.LoadResource("Audio/FightAudioClip/" + audio) as AudioClip;
			clip = unityObj as AudioClip;
			loadedAudioClip.Add(audio, clip);
		}
		if (clip != null)
		{
			audioSource.clip = clip;
			audioSource.Play();
		}

	}
	
	/// <summary>
	/// Only Common heroes are scaled, growing from 1.05 toward 1.15 across the ally line. With 4
	/// allies, count is 3, so index 0 gives 1.05 and index 3 gives 1.05 + 0.10/3*3 = 1.15. With a
	/// single ally, count is clamped to 1.
	/// </summary>
	public void SetScaleWithPosition(int positionIndex)
	{
		if(CurrentHeroType == HeroType.Common)
		{	
			int count = Controller.AllyList.Count > 1? Controller.AllyList.Count-1:1;
			float scale = 1.05f + 0.10f/count*positionIndex;
			transform.localScale = new Vector3(scale,scale,scale);
		}
	}

	/// <summary>
	/// Static controllers and MagicGirls never turn. Only targets backed by a HeroBehavior are
	/// looked at.
	/// </summary>
	public void FaceTarget(IHeroBehavior behavior)
	{
		if(Controller.IsStatic)
		{
			return;
		}
		if (CurrentHeroType == HeroType.MagicGirls)
		{
			return;
		}
		HeroBehavior target = behavior as HeroBehavior;
		if (null != target)
		{
			transform.LookAt(target.transform.position);
		}
	}
	
	public void FaceLeft()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
	}

	public void FaceRight()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
	}

	/// <summary>
	/// The smoke is hidden even if the hero was not flagged as moving. The run bool is written only
	/// on a real transition. Reading RunSmoke creates the smoke if needed.
	/// </summary>
	public void StopMove()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		if (RunSmoke.activeInHierarchy)
		{
			RunSmoke.SetActive(false);
		}
		if(!IsMoving)
		{
			return;
		}
		IsMoving = false;
		_animator.SetBool(_hashID.runBool, false);
	}
	
	/// <summary>
	/// Unlike StopMove, this tolerates a null Controller, so MoveToPosition can run before one is
	/// assigned.
	/// </summary>
	public void StartMove()
	{
		if(Controller != null && Controller.IsStatic)
		{
			return;
		}
		if (!RunSmoke.activeInHierarchy)
		{
			RunSmoke.SetActive(true);
		}
		if(IsMoving)
		{
			return;
		}
		IsMoving = true;
		_animator.SetBool(_hashID.runBool, true);
	}

	public void SetAnimatorTrigger(int trigger)
	{
		_animator.SetTrigger(trigger);
	}

	/// <summary>
	/// Stops and restarts the 2-second hide timer so the newest shout stays up for the full time.
	/// Both calls use the string form, because StopCoroutine by name only stops coroutines started
	/// by name. It needs the bubble that Start creates for MagicGirls.
	/// </summary>
	private void ShowShoutContent(string key)
	{
		StopCoroutine("HideShoutContent");
		_shoutContentObject.SetActive(true);
		_shoutContentMesh.text = StrDict.GetStr(key);
		StartCoroutine("HideShoutContent");	
	}

	private IEnumerator HideShoutContent()
	{
		yield return new WaitForSeconds(2f);
		_shoutContentObject.SetActive(false);
	}

	/// <summary>
	/// Shows the text for the given state only for a ManYi boss, and records the state so later
	/// callers can avoid repeating shouts four and five.
	/// </summary>
	void BossShout(ShoutState state)
	{
		if(Controller.IsManYiBoss)
		{
			switch(state)
			{
			case ShoutState.one:
				ShowShoutContent("manyiShout1");
				break;
			case ShoutState.two:
				ShowShoutContent("manyiShout2");
				break;
			case ShoutState.three:
				ShowShoutContent("manyiShout3");
				break;
			case ShoutState.four:
				ShowShoutContent("manyiShout4");
				break;
			case ShoutState.five:
				ShowShoutContent("manyiShout5");
				break;
			}
			_currentShoutState.Add(state);
		}
	}

	/// <summary>
	/// Clears pending hit, break and channel-end triggers so a trigger queued earlier cannot cut
	/// into the new cast. A normal attack shouts state one and any other skill shouts two. The
	/// named child is hidden until CastFinished. The hero stops running, and the skill's aniType
	/// picks one animator trigger.
	/// </summary>
	public void StartCast(SkillData skillData)
	{
		SkillDef skill = skillData.Def;
		_animator.ResetTrigger(_hashID.takeDamageTrigger);
		_animator.ResetTrigger(_hashID.breakTrigger);
		_animator.ResetTrigger(_hashID.channelEndTrigger);
		AnimationType type = skill.aniType;

		if (skillData.IsNormalAttack)
		{
			BossShout(ShoutState.one);
		}
		else
		{
			BossShout(ShoutState.two);
		}

		if(skill.hideBeforeCast != null && skill.hideBeforeCast.Length > 0)
		{
			Transform hideBeforeCastTransform = transform.Find(skill.hideBeforeCast);
			if (hideBeforeCastTransform != null)
			{
				_hideBeforeCastObject = hideBeforeCastTransform.gameObject;
				_hideBeforeCastObject.SetActive(false);
			}
		}
		// Only MagicGirls have a cast bar. The bar is shown and told the skill's frontSwing as its
		// fill time, and the component is kept so InterruptBehavior can stop it.
		if(_castBar != null)
		{
			if(!_castBar.activeInHierarchy)
			{
				_castBar.SetActive(true);
			}
			CastBar cb = _castBar.GetComponent<CastBar>();
			if(null == cb)
			{
				cb = _castBar.AddComponent<CastBar>();
			}
			_castBarComponent = cb;
			float castTime = skill.frontSwing;
			cb.SetCastTime(castTime);
		}
		
		StopMove();

		switch (type)
		{
			case AnimationType.Normal:
				_animator.SetTrigger(_hashID.attackTrigger);
				break;
			case AnimationType.Normal2:
				_animator.SetTrigger(_hashID.attackTrigger2);
				break;
			case AnimationType.Normal3:
				_animator.SetTrigger(_hashID.castTrigger);
				break;
			case AnimationType.Special1:
				_animator.SetTrigger(_hashID.castTrigger2);
				break;
			case AnimationType.Special2:
				_animator.SetTrigger(_hashID.castTrigger3);
				break;
			case AnimationType.Special3:
				_animator.SetTrigger(_hashID.castTrigger4);
				break;
			case AnimationType.Special4:
				_animator.SetTrigger(_hashID.castTrigger5);
				break;
			case AnimationType.Channel:
				_animator.SetTrigger(_hashID.channelTrigger);
				break;
			default:
				Debug.LogError("undefined hash id");
				break;
		}
	}

	public void StopChannel()
	{
		_animator.SetTrigger(_hashID.channelEndTrigger);
	}
	
	/// <summary>
	/// Only z follows the logical position. For example, GamePos 3 puts z at FightOriginPosition.z
	/// + 3 * gameLenUnit, and x and y are left unchanged.
	/// </summary>
	public void UpdatePosition()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		transform.position = new Vector3(transform.position.x, transform.position.y, FightOriginPosition.z + Controller.GamePos * FightConfig.gameLenUnit);
	}

	/// <summary>
	/// x and y are offsets from the origin, but z is forced to 0 absolute; UpdatePosition is what
	/// places z.
	/// </summary>
	public void InitBehaviorPosition(float x,float y,float z)
	{
		transform.position = new Vector3(FightOriginPosition.x + x, FightOriginPosition.y + y, 0);
	}

	public void SetActive(bool isActive)
	{
		gameObject.SetActive(isActive);
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not shift entries still to be visited. Destroyed entries
	/// are dropped, live ones go back to the pool, and the list is emptied at the end.
	/// </summary>
	public void RemoveCurrentEffect()
	{
		int upper = _selfEffectList.Count - 1;
		for (int i = upper; i >= 0; i--)
		{
			if (null == _selfEffectList[i])
			{
				_selfEffectList.RemoveAt(i);
				continue;
			}
			PoolManager.Instance.RecyclePooledObject(_selfEffectList[i].gameObject);
		}
		_selfEffectList.Clear();
	}

	public void RemoveAllEffect()
	{
		int upper = _eControllerList.Count - 1;
		for (int i = upper; i >= 0; i--)
		{
			if (null == _eControllerList[i])
			{
				_eControllerList.RemoveAt(i);
				continue;
			}
			PoolManager.Instance.RecyclePooledObject(_eControllerList[i].gameObject);
		}
		_eControllerList.Clear();
	}

	public static List<LootWrap> CurrentLootList 
	{
		get{
			return _currentLootList;
		}
		set{
			_currentLootList = value;
		}
	}

	/// <summary>
	/// Closes the skill UI when the attacking side's main hero dies, and tells every hero's
	/// movement about this death. It hides the bar and shadow and fires the death trigger after 0.2
	/// s. ResourceID 5014 is checked before the Cortege_5 test, so it is always recycled after 1.5
	/// s. Cortege_5 fades after 0.5 s, and everything else is recycled after 1.5 s.
	/// </summary>
	public void DeadBehavior()
	{
		if (Controller.IsMainHero && !Controller.IsDefender)
		{
			Debug.Log("==============================MainHero is dead!!!");
			_fightProcess.UIHandle.HideAllSkillEffect();
            _fightProcess.UIHandle.CloseForHerosDead();
		}

		List<HeroController> allHeroes = _fightProcess.Controller.AllList;
		for(int i = 0; i < allHeroes.Count; i++){
			HeroBehavior behavior = allHeroes[i].Behavior as HeroBehavior;
			if(behavior != null)
			{
				behavior.CurrentMovement.SolveDead(CurrentMovement);
			}
		}
		
		
		_animator.enabled = true;
		_hpBar.SetActive(false);
		_shadowGameObject.SetActive(false);

		StartCoroutine(DeadTrigger());

		if (ResourceID == 5014)
		{
			StartCoroutine(DeadInactive(1.5f));
		}
		else if (CurrentHeroType == HeroType.Cortege_5)
		{
			StartCoroutine(DeadFade(0.5f));
		}
		else
		{
			StartCoroutine(DeadInactive(1.5f));
		}
		
		
		
		// One pooled Trophy per loot item is spawned 0.5 units above the hero and pushed by a
		// random force. Random.Range gets int arguments here, so x is an integer from -150 to 149,
		// y from 100 to 299 and z from -100 to 99.
		if (Controller != null && Controller.Data.Loot != null && Controller.Data.Loot.Count > 0) 
		{
			List<FightLoot> loots = Controller.Data.Loot;
			GameObject original = ResourceLoader.Instance.GetResourceInRuntime ("Fight/Trophy") as GameObject;
			for (int i = 0; i < loots.Count; i++) 
			{
				GameObject lootGo = PoolManager.Instance.GetPooledObject (original,false);
				AddToFightView (lootGo);
				lootGo.transform.position = new Vector3 (transform.position.x,transform.position.y + 0.5f,transform.position.z);
				float x = UnityEngine.Random.Range (-150,150);
				float y = UnityEngine.Random.Range (100,300);
				float z = UnityEngine.Random.Range (-100,100);
				
				AddForceToRigidbody force = lootGo.GetComponent <AddForceToRigidbody>();
				if(null == force)
				{
					force = lootGo.AddComponent<AddForceToRigidbody>();
				}
				force.SetForce(new Vector3(x,y,z));

				FightLoot loot = loots [i];
				ModelTouch touch = lootGo.GetComponent <ModelTouch>();
				if(null == touch)
				{
					touch = lootGo.AddComponent <ModelTouch>();
				}

				int index = i;
				LootWrap wrap = new LootWrap(lootGo,loot);

				CurrentLootList.Add(wrap);
				
				// lootGo, wrap and loot are declared inside the loop, so each handler captures its
				// own item. A touch returns the trophy to the pool, marks its wrap as looted and
				// shows the prize at the trophy's position.
				touch.touchedHandle = delegate(ModelTouch obj) {
					PoolManager.Instance.RecyclePooledObject(lootGo);
					wrap.isLooted = true;
					if(_fightProcess != null)
					{
						_fightProcess.UIHandle.ShowPrizeRoutine(loot,lootGo.transform.position);
					}
				};
			}
		}
	}

	/// <summary>
	/// The 0.2 s wait lets the hit reaction start first. Heroes without their own death animation
	/// are triggered on the root _legalAnimator, and the rest on the Model _animator.
	/// </summary>
	private IEnumerator DeadTrigger()
	{
		yield return new WaitForSeconds(0.2f);
		
		if(!_hadDeadAnim)
		{
			if (_legalAnimator != null)
			{
				_legalAnimator.enabled = true;
				_legalAnimator.SetTrigger(_hashID.deadTrigger);
			}
		}
		else
		{
			if (_animator != null)
			{
				_animator.enabled = true;
				_animator.SetTrigger(_hashID.deadTrigger);
			}
		}
		
	}

	private bool _hadDeadAnim;
	/// <summary>
	/// For example, ResourceID 5014 passes the &gt;= 5000 test, 4008 is found in
	/// hasDeadAnimCharacter, and 1001 returns false.
	/// </summary>
	bool CheckHasDeadAnim()
	{
		if(ResourceID >= 5000 || hasDeadAnimCharacter.ContainsKey(ResourceID))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// After the delay, alpha drops by 0.2 every 0.1 s on each renderer in the fade list, starting
	/// from 1, until it goes below zero. Then the whole object returns to the pool.
	/// </summary>
	IEnumerator DeadFade(float time)
	{
		yield return new WaitForSeconds(time);
		float alpha = 1.0f;
		while (alpha >= 0f)
		{
			for(int i = 0; i < _fadeRendererList.Count; i++)
			{
				Color c = _fadeRendererList[i].material.color;
				c.a = alpha;
				_fadeRendererList[i].material.color = c;
			}

			yield return new WaitForSeconds(0.1f);
			alpha -= 0.2f;
		}	
		
		PoolManager.Instance.RecyclePooledObject(gameObject);
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the rest of this coroutine still runs. The
	/// model's local transform is reset so that a pooled reuse starts from a neutral pose.
	/// </summary>
	IEnumerator DeadInactive(float time)
	{
		yield return new WaitForSeconds(time);
		Destroy(this);
		Destroy(_heroMovement);
		if (_model != null)
		{
			_model.transform.localPosition = Vector3.zero;
			_model.transform.localRotation = Quaternion.identity;
		}
		PoolManager.Instance.RecyclePooledObject(gameObject);
	}
	
	/// <summary>
	/// A deactivated or pooled hero drops any pending shout-hide, boss-shout, death or fade
	/// coroutine.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Re-shows the objects hidden by StartCast and UseSkill. Only the most recently hidden object
	/// of each kind is remembered.
	/// </summary>
	public void CastFinished()
	{
		if (null != _hideWhileCastObject)
		{
			_hideWhileCastObject.SetActive(true);
		}
		if(null != _hideBeforeCastObject)
		{
			_hideBeforeCastObject.SetActive(true);
		}
	}

	/// <summary>
	/// At release, MagicGirls end their channel pose. A skill's hideWhileCast child stays hidden
	/// until CastFinished.
	/// </summary>
	public void UseSkill(SkillData skillData)
	{
		SkillDef skill = skillData.Def;
		if(Controller.IsStatic)
		{
			return;
		}
		if(CurrentHeroType == HeroType.MagicGirls)
		{
			_animator.SetTrigger(_hashID.channelEndTrigger);
		}

		if(skill.hideWhileCast != null && skill.hideWhileCast.Length > 0)
		{
			Transform hideWhileCastTransform = transform.Find(skill.hideWhileCast);
			if (hideWhileCastTransform != null)
			{
				_hideWhileCastObject = hideWhileCastTransform.gameObject;
				_hideWhileCastObject.SetActive(false);
			}
		}

	}

	public void InvincibleTip()
	{
	}

	public void AbsorbTip()
	{
	}

	/// <summary>
	/// Calls on an inactive hero are ignored. The first queued entry starts draining with no delay,
	/// and IsInvoking stops a second schedule. For example, three hits in one frame appear at 0,
	/// 0.2 and 0.4 s, and the next tick finds the queue empty and cancels.
	/// </summary>
	public void ShowDamageNum(int damage, bool isCritical, bool needEnhance = false)
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		_damageList.Add(new FightDamage(damage,isCritical,needEnhance));
		if (_damageList.Count <= 1)
		{
			if(!IsInvoking("ShowNum"))
			{
				InvokeRepeating("ShowNum", 0, _showDamageInterval);
			}
		}
	}

	/// <summary>
	/// For a ManYi boss whose fifth shout has not yet been recorded, shows that shout one second
	/// later. Each such call starts its own delayed coroutine.
	/// </summary>
	public void HitSuccess()
	{
		if (Controller.IsManYiBoss && !_currentShoutState.Contains(ShoutState.five))
		{
			StartCoroutine ("ShowBossHitShout");
		}
	}

	private IEnumerator ShowBossHitShout()
	{
		yield return new WaitForSeconds(1);
		BossShout(ShoutState.five);
	}

	/// <summary>
	/// Takes the oldest queued damage. Criticals use the damage2 style, and both criticals and
	/// enhanced hits double the scale. A critical on a MagicGirls hero (_numScale 3) is drawn at
	/// scale 6.
	/// </summary>
	private void ShowNum()
	{
		if (_damageList.Count <= 0)
		{
			CancelInvoke("ShowNum");
			return;
		}
		else
		{
			FightDamage damageTextPair = _damageList[0];
			_damageList.RemoveAt(0);
			FightNumType numType = FightNumType.damage1;
			if (damageTextPair.IsCritical)
			{
				numType = FightNumType.damage2;
			}
			
			int hitDamage = damageTextPair.Damage;

			if(damageTextPair.NeedEnhance)
			{
				FightNumPool.Instance.ShowNum(hitDamage, transform.position + Vector3.up * BodyHeight,numType ,_numScale * 2);
			}
			else
			{
				if(damageTextPair.IsCritical)
				{
					FightNumPool.Instance.ShowNum(hitDamage, transform.position + Vector3.up * BodyHeight,numType ,_numScale * 2);
				}
				else
				{
					FightNumPool.Instance.ShowNum(hitDamage, transform.position + Vector3.up * BodyHeight,numType ,_numScale);
				}
			}
		}
	}

	public void ShowPowerIncreaseNum(int num)
	{
		FightNumPool.Instance.ShowNum(num, transform.position + Vector3.up, FightNumType.power,1f);
	}

	/// <summary>
	/// Only heroes with an HP bar show heals. The number appears at 1.4 times the body height, so
	/// BodyHeight 1.5 puts it 2.1 units up, at fixed scale 1.5.
	/// </summary>
	public void ApplyHealBehavior(int heal)
	{
		if (_barRenderer != null)
		{
			_barRenderer.material.SetFloat("_Rate", Controller.CurrentHPRatio);
			_showHPTime = 3;
			FightNumPool.Instance.ShowNum(heal, transform.position + Vector3.up * BodyHeight * 1.4f, FightNumType.heal,1.5f);
		}
	}

	public void DodgeBehavior()
	{
		FightNumPool.Instance.ShowFightTip(FightTipType.dodge,transform.position + Vector3.up);
	}

	public void HitMiss()
	{
		BossShout(ShoutState.three);
	}

	/// <summary>
	/// Updates the bar and keeps it visible for 3 s. Resetting both triggers before setting the hit
	/// trigger leaves exactly one pending hit reaction. The hit spark is attached to the face at a
	/// small offset or, with no face, 0.8 units above the root.
	/// </summary>
	public void TakeDamageBehavior()
	{	
		if(_barRenderer != null)
		{
			_barRenderer.material.SetFloat("_Rate",Controller.CurrentHPRatio);
			_showHPTime = 3;
		}

		if(!Controller.IsStatic){
			_animator.ResetTrigger(_hashID.takeDamageTrigger);
			_animator.ResetTrigger(_hashID.breakTrigger);
			_animator.SetTrigger(_hashID.takeDamageTrigger);
			if(null != _face)
			{
				
				GameObject go = CreateEffectObject(Controller.IsManYiBoss ? bossHitEffect : hitEffect);
				go.transform.parent = _face.transform;
				go.transform.localPosition = new Vector3(0.1f,0.1f,0.1f);
				go.transform.localRotation = Quaternion.Euler(Vector3.zero);
				go.transform.localScale = Vector3.one;
			}
			else
			{
				GameObject go = CreateEffectObject(hitEffect);
				go.transform.parent = transform;
				go.transform.localPosition = new Vector3(0f,0.8f,0f);
			}
		}
	}

	/// <summary>
	/// Clears pending hit, break and channel triggers before setting break, so the interruption
	/// wins over anything queued. The cast bar is stopped. A ManYi boss hides its current shout and
	/// shows shout four the first time only.
	/// </summary>
	public void InterruptBehavior()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		_animator.ResetTrigger(_hashID.takeDamageTrigger);
		_animator.ResetTrigger(_hashID.breakTrigger);
		_animator.ResetTrigger(_hashID.channelTrigger);
		_animator.SetTrigger(_hashID.breakTrigger);
		if(_castBarComponent != null)
		{
			_castBarComponent.StopCast();
		}

		if (Controller.IsManYiBoss)
		{
			_shoutContentObject.SetActive(false);
			if (!_currentShoutState.Contains(ShoutState.four))
			{
				BossShout(ShoutState.four);
			}
		}
	}

	/// <summary>
	/// The object is placed using the hero's local space and then unparented so it flies in world
	/// space. Offsets with y &lt;= 0 are lifted by 0.7, so (1, 0, 0) becomes local (1, 0.7, 0). The
	/// duration is converted with gameTimeUnit, and the controller pair is recorded for pausing.
	/// </summary>
	public void CreateSkillObject(SkillObjectBlock soBlock, IHeroBehavior iTarget, int duration)
	{
		if(Controller.IsStatic)
		{
			return;
		}
		if (soBlock.objectName != null)
		{
			HeroBehavior target = iTarget as HeroBehavior;

			GameObject go = CreateEffectObject(soBlock.objectName);
			go.transform.parent = transform;
			if(soBlock.offset.y <= 0)
			{
				go.transform.localPosition = new Vector3(soBlock.offset.x, soBlock.offset.y + 0.7f, soBlock.offset.z);

			}else{
				go.transform.localPosition = new Vector3(soBlock.offset.x, soBlock.offset.y, soBlock.offset.z);
			}
			go.transform.parent = null;
			SkillObjectController soc = go.GetComponent<SkillObjectController>();
			if (soc == null)
			{
				soc = go.AddComponent<SkillObjectController>();
			}
			soc.MoveToTarget(this, target, duration * FightConfig.gameTimeUnit, soBlock.moveType);
			_soControllerList.Add(soc);
			EffectController ec = go.GetComponent<EffectController>();
			if (ec == null)
			{
				ec = go.AddComponent<EffectController>();
			}
			_soEffectControllerList.Add(ec);
		}
	}

	/// <summary>
	/// No height lift is applied here. Defenders' objects are turned 180 degrees. A new
	/// SkillObjectController is always added, and the distance and duration are converted with the
	/// game's length and time units.
	/// </summary>
	public void CreateSkillObject(SkillObjectBlock soBlock, int moveDis, int duration)
	{
		if(Controller.IsStatic)
		{
			return;
		}
		if (soBlock.objectName != null)
		{
			GameObject go = CreateEffectObject(soBlock.objectName);
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(soBlock.offset.x, soBlock.offset.y, soBlock.offset.z);
			go.transform.parent = null;
			if(Controller.IsDefender)
			{
				go.transform.localRotation = Quaternion.Euler(0,180,0);
			}
			SkillObjectController soc = go.AddComponent<SkillObjectController>();
			soc.MoveDistance(this, moveDis * FightConfig.gameLenUnit, duration * FightConfig.gameTimeUnit, soBlock.moveType);
			_soControllerList.Add(soc);
			EffectController ec = go.GetComponent<EffectController>();
			if (ec == null)
			{
				ec = go.AddComponent<EffectController>();
			}
			_soEffectControllerList.Add(ec);
		}
	}

	/// <summary>
	/// Expects a non-empty list. The midpoint of the extreme GamePos values uses integer division
	/// before scaling: positions 1 and 4 give 5/2 = 2, and positions -3 and 0 give -1, because
	/// integer division truncates toward zero.
	/// </summary>
	private Vector3 GetTargetCenterPosition(List<HeroController> targetList)
	{
		int farestRight = targetList[0].GamePos;
		int farestLeft = targetList[0].GamePos;
		for (int i = 0; i < targetList.Count; i++)
		{
			int tempGamePos = targetList[i].GamePos;
			if (tempGamePos > farestRight)
			{
				farestRight = tempGamePos;
			}
			if (tempGamePos < farestLeft)
			{
				farestLeft = tempGamePos;
			}
		}

		return new Vector3(FightOriginPosition.x, FightOriginPosition.y, FightOriginPosition.z + (farestRight + farestLeft)/2 * FightConfig.gameLenUnit);
	}

	/// <summary>
	/// Trims the name and instantiates a fresh copy rather than a pooled one. Tips use it.
	/// </summary>
	GameObject CreateObject(string name)
	{
		name = name.Trim();
        GameObject go = GameObject.Instantiate(ResourceLoader.Instance.GetResourceInRuntime(name)) as GameObject;
		return go;
	}

	/// <summary>
	/// Returns a pooled instance of the prefab, or an empty GameObject when the prefab is not a
	/// GameObject. On first use, a SelfDestroy is replaced by a SelfRecycle with the same time, so
	/// the effect returns to the pool instead of being destroyed. On reuse, the recycle timer
	/// restarts. Any EffectController is reset and linked to the recycler, and the object joins the
	/// fight scene.
	/// </summary>
	GameObject CreateEffectObject(string name)
	{
		ResourceLoader rl = ResourceLoader.Instance;
		GameObject go = null;
        // 资源表里名字不对称，暂时改成从缓存中取
        UnityEngine.Object effObj = ResourceLoader.Instance.GetResourceInRuntime(name) as GameObject;
        GameObject eff = effObj as GameObject;
		if (eff == null)
		{
			go = new GameObject();
		}
		else
		{
			go = PoolManager.Instance.GetPooledObject(eff, true);
		}
		
		
		if (null != go)
		{
			SelfRecycle selfRecycle = go.GetComponent<SelfRecycle>();
			if (null != selfRecycle)
			{
				selfRecycle.RecycleCoroutine();
			}
			else
			{
				selfRecycle = go.AddComponent<SelfRecycle>();
				var selfDestroy = go.GetComponent<SelfDestroy>();
				if (null != selfDestroy)
				{
					selfRecycle.recycleTime = selfDestroy.destroyTime;
					Destroy(selfDestroy);
				}
				selfRecycle.RecycleCoroutine();
			}

			EffectController effectController = go.GetComponent<EffectController>();
			if (null != effectController)
			{
				effectController.ResetAnimation();
				effectController.AutoRecycle = true;
				effectController.NewAddBehavior.Add(selfRecycle);
			}

			AddToFightView(go);
		}
		return go;
	}

	/// <summary>
	/// Makes sure the effect has an EffectController and registers it in _eControllerList, so the
	/// effect is paused, resumed and removed with the hero.
	/// </summary>
	GameObject CreateSkillEffectGameObject(string name, int skillID)
	{
		GameObject go = CreateEffectObject(name);

		if (go != null)
		{
			EffectController effectController = go.GetComponent<EffectController>();
			if (effectController == null)
			{
				effectController = go.AddComponent<EffectController>();
			}
			_eControllerList.Add(effectController);
		}
		else
		{
			StringBuilder sb = new StringBuilder();
			Debug.LogError(sb.AppendFormat("Create skill {0} effect: {1} failed", skillID, name).ToString());
		}
		return go;
	}

	/// <summary>
	/// Has no IsStatic check. The hero's world position is used as the local position under the
	/// fight-scene parent. Facing left subtracts the whole offset and turns the effect 180 degrees:
	/// from (0, 0, 10) with offset (0, 1, 2) it goes to (0, -1, 8).
	/// </summary>
	public void CreateSkillEffectAffectDead(EffectBlock eBlock, HeroController target, int skillID)
	{
		GameObject go = CreateSkillEffectGameObject(eBlock.name, skillID);
		AddToFightView(go);

		// 目标是自己
		if (!Controller.FaceRight)
		{
			go.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
			go.transform.localPosition = transform.position - new Vector3(eBlock.offset.x, eBlock.offset.y, eBlock.offset.z);
		}
		else
		{
			go.transform.localPosition = transform.position + new Vector3(eBlock.offset.x, eBlock.offset.y, eBlock.offset.z);
		}
	}

	/// <summary>
	/// A bone effect is looked up with transform.Find, which resolves a child path relative to the
	/// hero rather than searching recursively. When the bone is missing, the effect is still
	/// created and left unparented in the fight scene.
	/// </summary>
	public void CreateSkillEffect(EffectBlock eBlock, HeroController target, int skillID)
	{
		if(Controller.IsStatic)
		{
			return;
		}
		// effect bind bone
		if (eBlock.bineBone != null && eBlock.bineBone.Length > 0)
		{
			GameObject go = CreateSkillEffectGameObject(eBlock.name, skillID);
			Transform bind = transform.Find(eBlock.bineBone);
			if (bind == null)
			{
				Debug.LogError("can't find bone : " + eBlock.bineBone);
			}
			else
			{
				go.transform.parent = bind;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				_selfEffectList.Add(go);
			}

		}
		else // effect in scene
		{
			switch (eBlock.effectBind)
			{
				// Model and Hero bindings parent the effect so it follows the figure, and record
				// it for RemoveCurrentEffect.
				case EffectBind.Model:
					GameObject model = CreateSkillEffectGameObject(eBlock.name, skillID);
					model.transform.parent = _model.transform;
					model.transform.localPosition = new Vector3(eBlock.offset.x, eBlock.offset.y, eBlock.offset.z);
					model.transform.localRotation = Quaternion.identity;
					model.transform.localScale = Vector3.one;
					_selfEffectList.Add(model);
					break;
				case EffectBind.Hero:
					GameObject hero = CreateSkillEffectGameObject(eBlock.name, skillID);
					hero.transform.parent = transform;
					hero.transform.localPosition = new Vector3(eBlock.offset.x, eBlock.offset.y, eBlock.offset.z);
					hero.transform.localRotation = Quaternion.identity;
					hero.transform.localScale = Vector3.one;
					_selfEffectList.Add(hero);
					break;
				// Skipped when the target is missing, dead or has no behaviour. The effect is
				// placed at the target's position but not parented to it.
				case EffectBind.Target:
					if (null != target && !target.Dead && null != target.Behavior)
					{
						GameObject united = CreateSkillEffectGameObject(eBlock.name, skillID);
						AddToFightView(united);
						HeroBehavior mate = target.Behavior as HeroBehavior;
						united.transform.localPosition = mate.transform.position;
						united.transform.localRotation = Quaternion.identity;
						united.transform.localScale = Vector3.one;
					}
					break;
				// Self effects are mirrored by facing in the same way as
				// CreateSkillEffectAffectDead.
				case EffectBind.Self:
					GameObject go = CreateSkillEffectGameObject(eBlock.name, skillID);
					AddToFightView(go);

					if (!Controller.FaceRight)
					{
						go.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
						go.transform.localPosition = transform.position - new Vector3(eBlock.offset.x, eBlock.offset.y, eBlock.offset.z);
					}
					else
					{
						go.transform.localPosition = transform.position + new Vector3(eBlock.offset.x, eBlock.offset.y, eBlock.offset.z);
					}
					break;
				// enemyList and allyList effects appear at the centre of the list's GamePos span,
				// and only when the list is non-empty.
				case EffectBind.enemyList:
					if (Controller.TargetList.Count > 0)
					{
						GameObject wt = CreateSkillEffectGameObject(eBlock.name, skillID);
						AddToFightView(wt);
						wt.transform.localPosition = GetTargetCenterPosition(Controller.TargetList);
					}
					break;
				case EffectBind.allyList:
					if (Controller.AllyList.Count > 0)
					{
						GameObject ally = CreateSkillEffectGameObject(eBlock.name, skillID);
						AddToFightView(ally);
						ally.transform.localPosition = GetTargetCenterPosition(Controller.AllyList);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Freezes everything this hero owns: the tracked components, every live skill effect, the cast
	/// bar and, when active, the run smoke. Destroyed effect entries are pruned backwards along the
	/// way.
	/// </summary>
	void PauseAllMonoBehavior()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		if (_behaviourList.Count > 0)
		{
			for (int i = 0; i < _behaviourList.Count; i++)
			{
				if (_behaviourList[i] != null)
				{
					_behaviourList[i].enabled = false;
				}
			}
		}
		int upper = _eControllerList.Count - 1;
		for (int i = upper; i >= 0; i--)
		{
			if (null == _eControllerList[i])
			{
				_eControllerList.RemoveAt(i);
				continue;
			}
			_eControllerList[i].PauseAllMonoBehavior();
		}
		if (null != _castBarComponent)
		{
			_castBarComponent.enabled = false;
		}

		if (_runSmokeEffectController != null && _runSmoke.activeInHierarchy)
		{
			_runSmokeEffectController.PauseAllMonoBehavior();
		}
	}

	/// <summary>
	/// Mirrors PauseAllMonoBehavior, pruning destroyed entries in the same way.
	/// </summary>
	void ResumeAllMonoBehavior()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		if (_behaviourList.Count > 0)
		{
			for (int i = 0; i < _behaviourList.Count; i++)
			{
				if (_behaviourList[i] != null)
				{
					_behaviourList[i].enabled = true;
				}
			}
		}
		int upper = _eControllerList.Count - 1;
		for (int i = upper; i >= 0; i--)
		{
			if (null == _eControllerList[i])
			{
				_eControllerList.RemoveAt(i);
				continue;
			}
			_eControllerList[i].ResumeAllMonoBehavior();
		}
		if (null != _castBarComponent)
		{
			_castBarComponent.enabled = true;
		}
		if (_runSmokeEffectController != null && _runSmoke.activeInHierarchy)
		{
			_runSmokeEffectController.ResumeAllMonoBehavior();
		}
	}

	/// <summary>
	/// Removes a dead entry from both lists at the same index, so each remaining
	/// SkillObjectController still matches its EffectController.
	/// </summary>
	void PauseSkillObject()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		int upper = _soControllerList.Count - 1;
		for (int i = upper; i >= 0; i--)
		{
			if (null == _soControllerList[i])
			{
				_soControllerList.RemoveAt(i);
				_soEffectControllerList.RemoveAt(i);
				continue;
			}
			_soControllerList[i].enabled = false;
			_soEffectControllerList[i].PauseAllMonoBehavior();
		}
	}
	
	void ResumeSkillObject()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		int upper = _soControllerList.Count - 1;
		for (int i = upper; i >= 0; i--)
		{
			if (null == _soControllerList[i])
			{
				_soControllerList.RemoveAt(i);
				_soEffectControllerList.RemoveAt(i);
				continue;
			}
			_soControllerList[i].enabled = true;
			_soEffectControllerList[i].ResumeAllMonoBehavior();
		}
	}
	
	/// <summary>
	/// The main hero gets the EYE effect and others get EYE_2, plus the root cast trigger.
	/// CharacterSmoothScale runs with time1 = totalSwing + 0.2 and time2 = totalSwing at scale 0.4,
	/// so a 1.0 totalSwing gives 1.2 and 1.0.
	/// </summary>
	public void UseSpBehavior(SkillDef skill)
	{
		if(Controller.IsStatic)
		{
			return;
		}
		GameObject effect = null;
		if (Controller.IsMainHero)
		{
			effect = CreateEffectObject ("Effect/_SceneEffect/Fight/EYE");
		}
		else
		{
			effect = CreateEffectObject ("Effect/_SceneEffect/Fight/EYE_2");
		}
		if (_legalAnimator != null)
		{
			_legalAnimator.SetTrigger(_hashID.castTrigger);
		}
		effect.transform.parent = transform;
		effect.transform.localPosition = Vector3.zero;
		EffectController ec = effect.AddComponent<EffectController>();
		_eControllerList.Add (ec);
		CharacterSmoothScale css = GetComponent<CharacterSmoothScale>();
		if(null == css)
		{
			css = gameObject.AddComponent<CharacterSmoothScale>();
		}
		float time1 = skill.totalSwing +0.2f;
		float time2 = skill.totalSwing;
		float scale = 0.4f;
		css.StartSmoothScale(time1,time2,scale);
		_behaviourList.Add(css);
	}

	/// <summary>
	/// Pauses the hero's components and its flying skill objects. Static controllers are left
	/// running.
	/// </summary>
	public void PauseBehavior()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		PauseAllMonoBehavior();
		PauseSkillObject();
	}
	
	public void ResumeBehavior()
	{
		if(Controller.IsStatic)
		{
			return;
		}
		ResumeAllMonoBehavior();
		ResumeSkillObject();
	}
	
	
	// Tip
	public IFightTip CreateFightTip(string path, bool isOnTop = false, bool isPositive = false)
	{
		GameObject tipGo = CreateObject(path);
		FightTip feffect = tipGo.AddComponent<FightTip>();
		tipGo.transform.parent = transform;
		tipGo.transform.localPosition = Vector3.zero;
		tipGo.transform.localRotation = Quaternion.identity;
		tipGo.transform.localScale = Vector3.one;

		if (isOnTop)
		{
			feffect.transform.parent = _fightTopTipSpawn.transform;
			feffect.transform.localPosition = Vector3.zero;
			feffect.transform.localRotation = Quaternion.identity;
			feffect.transform.localScale = Vector3.one;


			_isTipChanged = true;
			_tipOnTop.Add(feffect);
			OrganizeTipOnTop();
		}
		return feffect;
	}

	/// <summary>
	/// Tips that are not FightTip are ignored. Removing an on-top tip re-lays out the remaining
	/// ones.
	/// </summary>
	public void DestroyFightTip(IFightTip tip, bool isOnTop)
	{
		FightTip ft = tip as FightTip;
		if (ft != null)
		{
			ft.DestroyTip();
			if (isOnTop)
			{
				_tipOnTop.Remove(ft);
				_isTipChanged = true;
				OrganizeTipOnTop();
			}
		}
	}
	
	float _tipSpace = 0.5f;
	/// <summary>
	/// Lays tips out in rows of three, 0.8 units apart upward. With 5 tips, indices 0–2 sit at
	/// height 0 and indices 3–4 at 0.8. The flag avoids recomputing when nothing has changed.
	/// </summary>
	public void OrganizeTipOnTop()
	{
		if (_isTipChanged)
		{
			float height = 0;
			int count = 3;
			float heightInterval = 0.8f;
			for (int i = 0; i < _tipOnTop.Count; )
			{
				OrganizeRow(i, count, height);
				height += heightInterval;
				i += count;
			}

			_isTipChanged = false;
		}
	}

	/// <summary>
	/// Clamps the count to the tips remaining and centres the row around x = 0 with 0.5 spacing. A
	/// full row sits at -0.5, 0 and 0.5. Two tips starting at index 3 of 5 sit at -0.25 and 0.25. A
	/// null slot is skipped without advancing x.
	/// </summary>
	void OrganizeRow(int startIndex, int count, float height)
	{
		if (count > 1 && startIndex < _tipOnTop.Count)
		{
			count = startIndex + count < _tipOnTop.Count ? count : _tipOnTop.Count - startIndex;
			// full display distance
			float distance = _tipSpace * (count - 1);

			// left handed coordinate system
			float currentX = -distance / 2;
			for (int i = 0; i < count; i++)
			{
				int currentIndex = startIndex + i;
				if (_tipOnTop[currentIndex] != null)
				{
					_tipOnTop[currentIndex].transform.localPosition = new Vector3(currentX, height, 0);
					currentX += _tipSpace;
				}
			}
		}
	}

	/// <summary>
	/// Like ShowDamageNum, but the first tip appears only after one 0.2 s interval.
	/// </summary>
	public void ShowFightTip(FightTipType tipType)
	{
		_tipShowList.Add(tipType);
		if (_tipShowList.Count <= 1)
		{
			if (!IsInvoking("ShowTip"))
			{
				InvokeRepeating("ShowTip", _showTipInterval, _showTipInterval);
			}
		}
	}

	/// <summary>
	/// Shows the oldest queued tip above the body and cancels the repeat once the queue is empty.
	/// </summary>
	void ShowTip()
	{
		if (_tipShowList.Count <= 0)
		{
			CancelInvoke("ShowTip");
			return;
		}
		else
		{
			FightTipType tipType = _tipShowList[0];
			FightNumPool.Instance.ShowFightTip(tipType, transform.position + Vector3.up * BodyHeight);
			_tipShowList.RemoveAt(0);
		}
	}

	/// <summary>
	/// Returns null for every buff type.
	/// </summary>
	public IFightTip CreateBuffTip(BuffType buffType)
	{
		IFightTip tipManager = null;
		return tipManager;
	}

	/// <summary>
	/// Only invincible produces a tip, 1.5 units above the hero. Every other debuff type returns
	/// null.
	/// </summary>
	public IFightTip CreateDebuffTip(DebuffType debuffType)
	{
		IFightTip tipManager = null;
		GameObject tipGo;
		switch (debuffType)
		{
			case DebuffType.invincible:
				tipGo = FightNumPool.Instance.CreateStaticFightTip(transform, FightTipType.invincible,Vector3.up * 1.5f);
				tipManager = tipGo.AddComponent<FightTip>();
				break;
		}

		return tipManager;
	}

	/// <summary>
	/// Reuses the hero's KnockUpHero component, adding one on first use.
	/// </summary>
	public void KnockUpBehavior(float duration)
	{
		if(Controller.IsStatic)
		{
			return;
		}
		KnockUpHero kuh = gameObject.GetComponent<KnockUpHero>();
		if (kuh == null)
		{
			kuh = gameObject.AddComponent<KnockUpHero>();
		}
		kuh.StartKnockUp(duration, this);
	}

	/// <summary>
	/// The push goes against the facing: a hero facing right with dis 2 is moved by -2, and one
	/// facing left by +2.
	/// </summary>
	public void KnockBackBehavior(float duration, float dis, KnockBackBlock knockBackBlock)
	{
		if(Controller.IsStatic)
		{
			return;
		}
		KnockBackHero kbh = gameObject.GetComponent<KnockBackHero>();
		if (kbh == null)
		{
			kbh = gameObject.AddComponent<KnockBackHero>();
		}
		if (Controller.FaceRight)
		{
			kbh.StartKnockBack(duration, -dis, this);
		}
		else
		{
			kbh.StartKnockBack(duration, dis, this);
		}
	}

	public void RetreatBehavior()
	{
		// Walks 5 units along +z at speed 3 and then destroys the object rather than pooling it. A
		// static controller never moves, so it is never destroyed here.
		MoveToPosition(new Vector3(transform.position.x,transform.position.y,transform.position.z + 5),3,delegate
		{
			Destroy(gameObject);
		});
	}

	/// <summary>
	/// A new call replaces the destination, the speed and the end handler. A previous pending
	/// handler is dropped without being called.
	/// </summary>
	public void MoveToPosition(Vector3 des,float moveSpeed,HeroMoveEndHandler heroMoveEnd = null)
	{
		if(Controller != null && Controller.IsStatic)
		{
			return;
		}
		_desPosition = des;
		_needMove = true;
		_moveSpeed = moveSpeed;

		StartMove();
		_heroMoveEndHandler = heroMoveEnd;
	}

	/// <summary>
	/// Cancels any walk in progress. The stored end handler is not called.
	/// </summary>
	public void PrepareForFight()
	{
		_needMove = false;
	}
	public void CurrentFightEnd()
	{
		_heroMovement.ResetSolveList();
	}
	
	/// <summary>
	/// Arrival is checked before each step, so the end handler fires on the tick after the hero
	/// comes within a squared distance of 0.001, about 0.03 units. Time.deltaTime in FixedUpdate is
	/// the fixed step, so speed 3 with a 0.02 s step moves 0.06 units per tick. While moving, the
	/// HP bar is snapped 1.5 units above the hero.
	/// </summary>
	void FixedUpdate()
	{
		if (_needMove)
		{
			if((transform.position - _desPosition).sqrMagnitude < 0.001f){
				_needMove = false;
				if (_heroMoveEndHandler != null)
				{
					_heroMoveEndHandler();
					_heroMoveEndHandler = null;
				}
			}
			transform.position = Vector3.MoveTowards(transform.position, _desPosition, Time.deltaTime * _moveSpeed);
			if (_hpBar != null)
			{
				_hpBar.transform.position = new Vector3(transform.position.x, transform.position.y + 1.5f, transform.position.z);
			}
		}

		// MagicGirls bars are never toggled here. The bar shows while time remains and the hero is
		// alive. A dead hero's bar is hidden and its timer stops counting down.
		if(_hpBar != null && CurrentHeroType != HeroType.MagicGirls)
		{
			if (_showHPTime > 0)
			{
				if(!Controller.Dead)
				{
					_hpBar.SetActive(true);
					_showHPTime -= Time.deltaTime;
				}else
				{
					_hpBar.SetActive(false);
				}
			}else if(_hpBar.activeInHierarchy){
				_hpBar.SetActive(false);
			}
		}
	}
}
