/*
 * Builds the visual side of a fight. Awake creates a FightView root, and the battlefield, the
 * ground and every spawned character are parented under it. Awake also places the camera carrier,
 * scales the main camera's field of view to the screen aspect, and sets up a hidden second camera
 * and mask for the dark super-power effect. Start applies per-level linear fog to single battles
 * by tollgate difficulty. DarkScene and BackToNormal are a pair, guarded by one flag, that move a
 * caster and its skill targets onto the SuperPower layer and back to Characters.
 * CreateHeroBehavior attaches a new HeroBehavior to each character and sets its start position
 * from the current round.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NordeRen.Scripts.FightHandler;

public class FightSceneImpl : MonoBehaviour, IFightScene 
{ 
	#region 字段

	/// <summary>
	/// Heroes that DarkScene moved onto the SuperPower layer; BackToNormal walks this list to put
	/// each one on the Characters layer and then empties it.
	/// </summary>
	List<HeroBehavior> _spBehaviorList = new List<HeroBehavior>();
	/// <summary>
	/// Snapshot of LightmapSettings.lightmaps, taken by InitSceneLightmap as the last step of
	/// Awake.
	/// </summary>
	private LightmapData[] currentLightMapData;
	private GameObject _fightView;
	private GameObject _fightEnv;
	private GameObject _fightCameraCarrier;
	/// <summary>
	/// Child of the main camera, created in Awake to carry _secondCamera so it shares the main
	/// camera's position and rotation.
	/// </summary>
	private GameObject _secondCameraObject;

	private CameraTouch _cameraTouch;
	private FightCameraMovement _fightCameraMovement;

    private CameraAnimationCurve _cameraAnimationCurve;

	private Camera _fightCamera;
	private Camera _secondCamera;
	/// <summary>
	/// Set by DarkScene and cleared by BackToNormal. A second DarkScene before BackToNormal does
	/// nothing, and so does a BackToNormal with no DarkScene before it.
	/// </summary>
	private bool _isCurrentSceneDark = false;
	private FightProcess _fightProcess;
	/// <summary>
	/// Layer indices looked up by name in Awake; LayerMask.NameToLayer gives -1 when the project
	/// has no layer of that name.
	/// </summary>
	private int _superPowerLayer;
	private int _characterLayer;
	/// <summary>
	/// Mask kept in front of the main camera and shown only while a caster is highlighted by
	/// DarkScene.
	/// </summary>
	private GameObject _cameraMask;
	#endregion

    #region 属性
	public GameObject FightCameraCarrier
	{
		get { return _fightCameraCarrier; }
		set { _fightCameraCarrier = value; }
	}

	public FightCameraMovement CameraMovement
	{
		get { return _fightCameraMovement; }
		set { _fightCameraMovement = value; }
	}

	/// <summary>
	/// Root created first in Awake; AddToFightScene parents objects under it, so it must exist
	/// before that method is called.
	/// </summary>
	public GameObject FightView
	{
		get;
		set;
	}
	
	/// <summary>
	/// Fight/Spike instance created and hidden in Awake; nothing in this class activates it, so
	/// callers control its visibility.
	/// </summary>
	public GameObject GoNext
	{
		get;
		set;
	}
    #endregion

    /// <summary>
    /// The order of steps matters. FightView must exist before AddToFightScene. The field-of-view
    /// scaling must come before the second camera copies the field of view.
    /// </summary>
    void Awake () 
	{
		FightView = new GameObject("FightView");
		ViewController.pushStack(FightView);
        _fightEnv = GameObject.FindWithTag("Battlefield");
		
		AddToFightScene(_fightEnv);
		
		// The object tagged Battlefield must have a child named CameraCarrier, because the result
		// of Find is dereferenced directly.
		_fightCameraCarrier = _fightEnv.transform.Find("CameraCarrier").gameObject;
		_fightCameraMovement = _fightCameraCarrier.AddComponent<FightCameraMovement>();

		Vector3 offset = FightConfigHelper.Instance.GetFightStartPos(0);
		// In every mode except MultiAthletics and RealtimeMultiplayer, the carrier moves to the
		// round-0 start position shifted half the battle length along z. The two multiplayer modes
		// keep the authored position.
		if (FightHandle.fightType != (int)FightType.MultiAthletics && FightHandle.fightType != (int)FightType.RealtimeMultiplayer)
		{
			_fightCameraCarrier.transform.localPosition = new Vector3(offset.x, offset.y, offset.z + FightConfig.battleLength / 2);
		}
        _fightCamera = Camera.main;

        _cameraAnimationCurve = _fightCamera.GetComponent<CameraAnimationCurve>();

		GameObject groundPrefab = GameObjectExtensions.Create("Fight/Ground");
		groundPrefab.transform.parent = FightView.transform;
		
		GameObject fightControllerObject = GameObject.FindWithTag("FightController");
		if (null != fightControllerObject)
        {
			_fightProcess = fightControllerObject.GetComponent<FightProcess>();
			
            if (!_fightProcess.IsFirstSceneShow)
            {
				// Only perspective cameras are scaled. w and h are the long and short screen
				// sides, so portrait and landscape give the same result.
				if(!_fightCamera.isOrthoGraphic)
				{
					int w = 0;
					int h = 0;
					if(Screen.width > Screen.height)
					{
						w = Screen.width;
						h = Screen.height;
					}
					else
					{
						w = Screen.height;
						h = Screen.width;
					}
					
					// The larger of the two ratios scales the field of view. At 1920x1080 both
					// ratios are 1 and nothing changes. At 2436x1125 the first is 2000/2436 ≈ 0.82
					// and the second is 1370.25/1125 ≈ 1.22, so the FOV grows by 1.22. That is
					// more than 0.1 away from 1, so BGtongyong is also scaled by 1.62.
					float referenceproportion1 = (float)(16f * h / 9f) / (float) w;
					float referenceproportion2 = (float)(9f * w / 16f) / (float) h;
					float referenceproportion = referenceproportion1 > referenceproportion2?referenceproportion1:referenceproportion2;
					_fightCamera.fieldOfView *= referenceproportion;
					if(Math.Abs(referenceproportion - 1)>0.1f)
					{
						Transform bgHuanjing = _fightCamera.gameObject.transform.Find("BGtongyong");
						if(null != bgHuanjing)
						{
							bgHuanjing.localScale *= (referenceproportion+0.4f);
						}
					}
				}
				
				// In single battles the curve is turned off only for tollgates 1011 and 1021. When
				// IsFirstSceneShow is true, it is turned off in every mode.
				if (FightHandle.fightType == (int)FightType.singleBattle && _cameraAnimationCurve != null) {
					if (TollgateUIHandle.requestTollgateID == 1011 ||
					    TollgateUIHandle.requestTollgateID == 1021) {
						_cameraAnimationCurve.enabled = false;
					}
				}
            }
            else
            {
                if (_cameraAnimationCurve != null)
                {
                    _cameraAnimationCurve.enabled = false;
                }
			}
	    }
		
		
		// Resolved here so DarkScene, BackToNormal and the second camera's culling mask all use
		// the same indices.
		_superPowerLayer = LayerMask.NameToLayer("SuperPower");
		_characterLayer = LayerMask.NameToLayer("Characters");

		_secondCameraObject = new GameObject("SecondCamera");
		_secondCameraObject.transform.parent = _fightCamera.transform;
		_secondCameraObject.transform.localPosition = Vector3.zero;
		_secondCameraObject.transform.localRotation = Quaternion.identity;

		// Depth-only clearing lets the second camera draw its SuperPower-layer objects over the
		// main camera's image; it stays disabled until DarkScene.
		_secondCamera = _secondCameraObject.AddComponent<Camera>();
		_secondCamera.clearFlags = CameraClearFlags.Depth;
		_secondCamera.cullingMask = 1 << _superPowerLayer;
		_secondCamera.enabled = false;

		// let camera rect is same with main camera
		_secondCamera.AddComponent<CameraSetting>();
		// This copy runs after the aspect scaling above, so both cameras use the same field of
		// view.
		_secondCamera.fieldOfView = _fightCamera.fieldOfView;

		// Sits 2 units ahead of the camera, scaled 25 by 25 with zero depth scale, and stays
		// hidden until DarkScene.
		_cameraMask = Instantiate(ResourceManager.Instance.LoadResource("CameraMask")) as GameObject;
		_cameraMask.transform.parent = _fightCamera.transform;
		_cameraMask.transform.localPosition = new Vector3(0, 0, 2);
		_cameraMask.transform.localScale = new Vector3(25, 25, 0);
		_cameraMask.SetActive(false);
		
		this.GoNext = Instantiate(ResourceManager.Instance.LoadResource("Fight/Spike")) as GameObject;
		this.GoNext.SetActive(false);

		// Touch control is on once Awake finishes.
		EnableCameraTouch();

		InitSceneLightmap();
	}

	/// <summary>
	/// Fog is set only in singleBattle. Each listed level gets linear fog with its own end
	/// distance. Difficulty 1 starts the fog at 0 and difficulty 2 at -10, each with its own
	/// colour. Any other difficulty, level or fight type keeps the scene's RenderSettings.
	/// </summary>
	void Start()
	{
		FightType type = (FightType)FightHandle.fightType;
		if(type == FightType.singleBattle)
		{
			switch (Application.loadedLevelName)
			{
			case "bingshan":
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			case "changcheng":
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 100f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					RenderSettings.fogEndDistance = 100f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			case "cunzhuang":
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 80f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					RenderSettings.fogEndDistance = 80f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			case "gongdian":
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 100f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					RenderSettings.fogEndDistance = 100f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			case "guanai":
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			case "hebian":
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			case "junying":
		
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 80f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					RenderSettings.fogEndDistance = 80f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			case "qiuling":
				
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			case "shulin":
		
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					// On this level difficulty 2 ends the fog at 40, closer than the 50 used for
					// difficulty 1.
					RenderSettings.fogEndDistance = 40f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			case "zhulin":
				
				if(TollgateUIHandle.requestTollgateDifficulty == 1)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = 0.0f;
					RenderSettings.fogEndDistance = 50f;
					RenderSettings.fogColor = new Color(0.06f, 0f, 0.15f);
				}
				else if(TollgateUIHandle.requestTollgateDifficulty == 2)
				{
					RenderSettings.fogMode = FogMode.Linear;
					RenderSettings.fogStartDistance = -10.0f;
					RenderSettings.fogEndDistance = 40f;
					RenderSettings.fogColor = new Color(0.12f, 0f, 0.015f);
				}
				break;
			}
		}
	}

	public void EnableCameraTouch()
	{
		// Does nothing while there is no main camera, so _cameraTouch can stay null.
		if (Camera.main != null)
		{
			// The first call adds a CameraTouch component to the main camera, and later calls
			// re-enable that same component.
			if (_cameraTouch == null)
				_cameraTouch = Camera.main.gameObject.AddComponent<CameraTouch>();
			_cameraTouch.enabled = true;
            
		    if (_cameraAnimationCurve != null)
		    {
		        _cameraAnimationCurve.touchEnabled = true;
		    }
		}
	}


	/// <summary>
	/// If EnableCameraTouch never created the component, the curve's touch flag is also left
	/// unchanged.
	/// </summary>
	public void DisableCameraTouch()
	{
		if (_cameraTouch != null)
		{
			_cameraTouch.enabled = false;
		    if (_cameraAnimationCurve != null)
		    {
		        _cameraAnimationCurve.touchEnabled = false;
            }
        }
    }


	/// <summary>
	/// Reads the lightmaps array from LightmapSettings once, when Awake finishes.
	/// </summary>
	void InitSceneLightmap()
	{
		currentLightMapData = LightmapSettings.lightmaps;
	}
	
	/// <summary>
	/// A null definition is ignored. Otherwise the main camera's ShakeCamera is reused, or added on
	/// first use.
	/// </summary>
	public void ShakeSceneCamera(ShakeCameraDef shakeCameraDef)
	{
		if(shakeCameraDef == null)
			return;
		
		ShakeCamera shakeCamera = _fightCamera.GetComponent<ShakeCamera>();
		if (shakeCamera == null)
		{
			shakeCamera = _fightCamera.AddComponent<ShakeCamera>();
		}
		
		int cureveID = shakeCameraDef.amountCurveID;
	    // The amount curve comes from the prefab at Fight/ShakeCurve/<amountCurveID>, so ID 3
	    // loads "Fight/ShakeCurve/3". If the prefab or its ShakeCamera is missing, an error is
	    // logged and the shake still starts with the curve the component already had.
	    GameObject curveResource = ResourceManager.Instance.LoadResource("Fight/ShakeCurve/" + cureveID) as GameObject;
	    if (null != curveResource)
	    {
	        ShakeCamera amountCurve = curveResource.GetComponent<ShakeCamera>();
	        if (null != amountCurve)
	        {
	            shakeCamera.amountCurve = amountCurve.amountCurve;
	        }
	        else
	        {
	            Debug.LogError("can't find ShakeCamera component in curve def gameobject");
	        }
	    }
	    else
	    {
	        Debug.LogError("can't find gameobject of curve def");
	    }
			
		shakeCamera.StartShake(shakeCameraDef.duration, shakeCameraDef.amount, shakeCameraDef.frequency);
    }
	
	
	/// <summary>
	/// Highlights the caster and its skill targets by moving them onto the layer that only the
	/// second camera draws, then shows the mask.
	/// </summary>
	public void DarkScene(IHeroBehavior iBehavior,SkillData skillData)
	{		
		if (!_isCurrentSceneDark)
		{
			_isCurrentSceneDark = true;
			_secondCamera.enabled = true;

			// If the behavior is not a HeroBehavior, the scene is still flagged dark and the
			// second camera enabled, but no hero moves and the mask stays hidden.
			HeroBehavior hero = iBehavior as HeroBehavior;
		    if (null != hero)
		    {
				_spBehaviorList.Add(hero);
				hero.SetLayer(_superPowerLayer);

				// Targets are resolved from the skill data relative to the caster's controller;
				// null controllers and behaviors that are not HeroBehavior are skipped.
				HashSet<HeroController> targetControllers = FightControllerHelper.ParseSkillTarget(skillData, hero.Controller);
				foreach (HeroController ctrl in targetControllers)
                {
                    if (null != ctrl)
                    {
                        HeroBehavior target = ctrl.Behavior as HeroBehavior;
                        if (null != target)
                        {
                            _spBehaviorList.Add(target);
                            target.SetLayer(_superPowerLayer);
                        }						
					}
                }
				
				_cameraMask.SetActive (true);
			}
		}
	}
	
	
	/// <summary>
	/// Undoes DarkScene: it turns off the second camera, moves each recorded hero back and hides
	/// the mask.
	/// </summary>
	public void BackToNormal()
	{
		if (_isCurrentSceneDark)
		{
			_isCurrentSceneDark = false;
			_secondCamera.enabled = false;
			
			// The mask is hidden only when the list has entries, which matches DarkScene showing
			// it only after a hero was recorded.
			if (_spBehaviorList.Count > 0)
			{
				for (int i = 0; i < _spBehaviorList.Count; i++)
				{
					if (null != _spBehaviorList[i])
					{
						// Each recorded hero goes to the Characters layer, whatever layer it had
						// before DarkScene.
						_spBehaviorList[i].SetLayer(_characterLayer);
		            }
		        }
				
				_spBehaviorList.Clear();
				_cameraMask.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Spawns the character for a controller and assigns its HeroBehavior to controller.Behavior,
	/// with the start position set from the current round.
	/// </summary>
	public void CreateHeroBehavior(HeroController controller, HeroBehaviorType behaviorType = HeroBehaviorType.Hero)
	{
		if (behaviorType == HeroBehaviorType.D6)
		{
			StringBuilder strBuilder = new StringBuilder();
			// D6 characters load Characters/6001/6001 through Resources.Load and Instantiate, not
			// through the pool used by CreateNewCharacter.
			GameObject newCharacter = GameObject.Instantiate(Resources.Load(strBuilder.AppendFormat("Characters/{0}/{1}", 6001, 6001).ToString())) as GameObject;
			AddToFightScene(newCharacter);

			HeroBehavior _Behavior = newCharacter.GetComponent<HeroBehavior>();
			// Any HeroBehavior already on the prefab is destroyed and a new one added; Unity's
			// Destroy takes effect at the end of the frame.
			if (null != _Behavior)	GameObject.Destroy(_Behavior);
			_Behavior = newCharacter.AddComponent<HeroBehavior>();
			_Behavior.CurrentHeroType = HeroType.D6;
			SetBehaviorFightOrigin(_Behavior);
			
			controller.Behavior = _Behavior;
		}
		else
		{
			HeroBehavior _Behavior = CreateNewCharacter(controller.Data.TypeID, controller.Data.ResourceID);
			
			controller.Behavior = _Behavior;
			
			// Only the defender's character is turned to face left.
			if (controller.IsDefender)
			{
				_Behavior.FaceLeft();
			}
			
			SetBehaviorFightOrigin(_Behavior);
		}
	}
	
	/// <summary>
	/// Finds the character resource, takes an instance from the pool, parents it under FightView
	/// and gives it a new HeroBehavior holding both IDs.
	/// </summary>
	HeroBehavior CreateNewCharacter(int typeID, int ResourceID)
	{
		CortegeConfig cortegeConfig = CortegeProperty.GetCortegeConfig(typeID);
		// A non-zero ResourceID takes priority over the config's resource, and typeID 401111009
		// always uses 2017. For example, charID 1001 gives the path "Characters/1001/1001".
		int charID = ResourceID != 0 ? ResourceID : cortegeConfig.resource;
		if (typeID == 401111009)
			charID = 2017;
		StringBuilder sb = new StringBuilder();
		string resPath = sb.AppendFormat("Characters/{0}/{1}", charID, charID).ToString();;

		GameObject characterPrefab = ResourceLoader.Instance.GetResourceInRuntime(resPath) as GameObject;
		// Instances come from PoolManager, so a character can be a reused object; the HeroBehavior
		// replacement below resets its behavior component.
		GameObject newCharacter = PoolManager.Instance.GetPooledObject(characterPrefab);
		AddToFightScene(newCharacter);

		HeroBehavior _Behavior = newCharacter.GetComponent<HeroBehavior>();
		if (null != _Behavior)	GameObject.Destroy(_Behavior);
		_Behavior = newCharacter.AddComponent<HeroBehavior>();
		_Behavior.ResourceID = charID;
		_Behavior.TypeID = typeID;

		return _Behavior;
	}
	
	/// <summary>
	/// Falls back to round 0 when Awake found no FightProcess, so the start position is always
	/// defined.
	/// </summary>
	public void SetBehaviorFightOrigin(IHeroBehavior heroBehavior)
	{
		int currentRound = _fightProcess != null ? _fightProcess.CurrentRound : 0;

		HeroBehavior _Behavior = heroBehavior as HeroBehavior;
		if(null != _Behavior) _Behavior.FightOriginPosition = FightConfigHelper.Instance.GetFightStartPos(currentRound);
	}
	
	/// <summary>
	/// Setting transform.parent keeps the object's world position; FightView must already exist.
	/// </summary>
	public void AddToFightScene(GameObject go)
	{
		go.transform.parent = FightView.transform;
	}
	
	/// <summary>
	/// Skipped in the two multiplayer modes, when there is no FightProcess, or when MyList is
	/// empty. Otherwise the camera follows the last entry in MyList, aimed along the vector from it
	/// to the first entry. With a single entry both are the same object, so that vector is zero.
	/// </summary>
	public void SetCurrentCameraTarget()
	{
		if (FightHandle.fightType == (int)FightType.MultiAthletics ||
			FightHandle.fightType == (int)FightType.RealtimeMultiplayer)
			return;
		
		if (_fightProcess == null)
			return;
		
		FightController fightController = _fightProcess.Controller;
		
		if (fightController.MyList.Count <= 0) return;
		
		IHeroBehavior iBehavior = fightController.MyList[fightController.MyList.Count - 1].Behavior;
		if (iBehavior == null) return;
		
		HeroBehavior hero = iBehavior as HeroBehavior;
		
		HeroBehavior monster = fightController.MyList[0].Behavior as HeroBehavior;
		
		_fightCameraMovement.SetCameraTarget(hero.gameObject, 
		                                     monster.transform.position - hero.transform.position);
	}
}
