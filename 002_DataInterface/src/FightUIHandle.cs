/*
 * Runs the battle screen's UI. Awake registers this component with the FightProcess on the object
 * tagged FightController, and Start looks up panels, buttons and labels by path and decides which
 * ones show for the fight type, player level, PvP state and tutorial step. The public methods are
 * the hooks that update skills, power bars, the countdown, prize drops and the end of a fight,
 * while button clicks are routed back to FightProcess. Time.timeScale is shared state: Awake
 * records it, the speed, pause and give-up controls change it, and OnDestroy restores it. The
 * static speed level and auto-fight flag outlive one instance, so they carry over into the next
 * fight.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using NordeRen.Scripts.FightHandler;

public partial class FightUIHandle : MonoBehaviour , IFightUI
{
	/// <summary>
	/// Groups the sprites of one skill button slot with its tip effect, its skill ID and a flag
	/// that stops the tip from showing. InitSkill builds one wrap per button, and the list index is
	/// the skill slot index.
	/// </summary>
	public class SkillControlWrap
	{
		public dfControl skillButton;	
		public dfSprite  skillSprite;
		public dfSprite  skillLock;
		public dfSprite  skillCD;
		public dfSprite  skillCDMask;
		public dfSprite  skillLock2;
		
		public GameObject useSkillTip;
		
		public int skillID;
		/// <summary>
		/// Set by SetSkillVisible and HideForFirstFight; when true, UpdateUseSkillTip leaves the
		/// tip effect alone but still shows the power star.
		/// </summary>
		public bool needHide;
	}
	
	/// <summary>
	/// Static, so the player's auto-fight choice persists into later fights; SetAutoFightStatus
	/// pushes it to the controller.
	/// </summary>
	private static bool isAutoFight = false;
	public enum FightControl
	{
		RootPanel,
		PauseButton,
		GiveupButton,
		ContinueButton,
		SoundButton,
		SoundLabel,
	}
	/// <summary>
	/// Number of prizes that have finished their fly-in tween; it is shown in _prizeCountLabel.
	/// </summary>
	private int _currentPrizeCount;
	
	private FightProcess _fightProcess;
	private dfGUIManager _currentGuiManager;
	private dfPanel      _rootPanel;
	
	private dfPanel      _storyPanel;
	
	//战利品掉落飞行目标位置
	private Vector3      _prizeFlyTargetPos;
	/// <summary>
	/// Invisible control whose position is copied into _prizeFlyTargetPos one frame after Start.
	/// </summary>
	private dfControl    _flyTargetDummy;
	
	//暂停菜单
	private dfPanel   _pausePanel;
	private dfButton  _pause;
	
	private dfButton  _continue;
	private dfButton  _giveup;
	private dfButton  _stopMusic;
	private dfLabel   _soundLabel;
	//快速战斗按钮
	private dfButton _quickFight;
	
	//战利品
	private dfLabel  _prizeCountLabel;
	
	//时间
	private dfLabel  _timeLabel;
	private dfLabel  _fightRound;
	private dfSprite _fightRoundBkg;
	
	//战力
	private dfSprite  _fightPowerProgress;
	
	//倒计时
	private int _countDown;
	
	//剩余敌人
	private dfLabel   _leftEnemyCountLable;
	private dfSprite  _leftEnemyTipSprite;
	public dfLabel LeftEnemyCountLable 
	{
		set{_leftEnemyCountLable = value;}
		get{return _leftEnemyCountLable;}
	}
	
	private int       _totalEnemyCount;//关卡内的敌人数量
	public  dfSprite  FightPowerProgress 
	{
		set{_fightPowerProgress = value;}
		get{return _fightPowerProgress;}
	}
	
	public  dfSprite  LeftEnemyTipSprite
	{
		set{_leftEnemyTipSprite = value;}
		get{return _leftEnemyTipSprite;}
	}
	
	public  int 	  TotalEnemyCount
	{
		set{_totalEnemyCount = value;}
		get{return _totalEnemyCount;}
	}
	
	//技能
	private List<SkillControlWrap> _skillControlWrapList = new List<SkillControlWrap>();

	//可用技能
	private bool[] showSkillList = new bool[]{true,true,true};
	
	//介绍
	public dfPanel StoryPanel
	{
		get
		{
			return _storyPanel;
		}
	}
	
	//体力条
	private SmoothProgressBar 	_heroPowerBar;
	/// <summary>
	/// The time scale in effect when Awake ran. Speed level 1, give-up and OnDestroy return to it.
	/// </summary>
	private float				_currentTimeScale;
	/// <summary>
	/// Guard flag so that MaskSkillWhileCast and UnmaskSkillAfterCast only toggle the CD masks when
	/// the state actually changes.
	/// </summary>
	private bool				_isSkillBtnMasked;
	
	//我方英雄头像
	private Dictionary<int,dfSprite> _myHeroHeadPicDict;
	
	/// <summary>
	/// Maps a hero UID to the PowerProgress attached to its head icon; it is created lazily by
	/// InitMyHeroProgressLine, together with _myHeroHeadPicDict.
	/// </summary>
	private Dictionary<int,PowerProgress> _currentHeroHeadPic;
	
	//可用技能提示
	private List<dfSprite> _powerStarTips= new List<dfSprite>();
	
	//自动战斗按钮
	private dfButton _autoFightButton;
	private dfSprite _autoFightLock;

	private dfSprite  _speedNum;
	private dfSprite  _speedSprite;
	
    void Awake()
    {
        // This must run before Start, which uses _fightProcess throughout; FightProcess also
        // receives the UI object and this handle.
        GameObject controller = GameObject.FindWithTag("FightController");
        if (controller != null)
        {
             _fightProcess = controller.GetComponent<FightProcess>();
            _fightProcess.AddToFightView(gameObject);
            _fightProcess.FightUI = gameObject;
            _fightProcess.UIHandle = this;
        }
        
        // Recorded before any speed change so that it can be restored later.
        _currentTimeScale = Time.timeScale;
    }

    // Use this for initialization
    void Start()
    {
        _rootPanel = transform.Find("RootPanel").GetComponent<dfPanel>();
        _rootPanel.Tag = FightControl.RootPanel;
        _currentGuiManager = _rootPanel.GetManager();	
        
        _pausePanel = transform.Find("PausePanel").GetComponent<dfPanel>();

        _pause = transform.Find("RootPanel/Pause").GetComponent<dfButton>();
        _pause.Tag = FightControl.PauseButton;
        _pause.Click += OnClickFightUI;
            
        _continue = transform.Find("PausePanel/Continue").GetComponent<dfButton>();
        _continue.Tag = FightControl.ContinueButton;
        _continue.Click += OnClickFightUI;
        
        _giveup = transform.Find("PausePanel/Giveup").GetComponent<dfButton>();
        _giveup.Tag = FightControl.GiveupButton;
        _giveup.Click += OnClickFightUI;
            
        _stopMusic = transform.Find("PausePanel/Sound").GetComponent<dfButton>();
        _stopMusic.Tag = FightControl.SoundButton;
        _stopMusic.Click += OnClickFightUI;
            
        _soundLabel = transform.Find("PausePanel/SoundLabel").GetComponent<dfLabel>();	
        if(AudioController.MusicOn)
        {
            _soundLabel.Text = StrDict.GetStr("sound_on");
        }else{
             _soundLabel.Text = StrDict.GetStr("sound_off");
        }
        
        //快速战斗按钮
        _quickFight = transform.Find("RootPanel/Skip").GetComponent<dfButton>();
		_quickFight.IsVisible = false;
		
        _prizeCountLabel = transform.Find("RootPanel/Trophy/Label").GetComponent<dfLabel>();
        // Because && binds tighter than ||, this reads as (general combat on an already passed
        // stage) or family PvP; those fights use the handler that passes false to QuickFight.
        if(FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_GENERAL_COMBAT  && _fightProcess.IsCurrentTollgatePass()
			|| FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_FAMILY_PVP)
        {
            _quickFight.Click += QuickFightClickHandleWithOutCal;
        }else{
            _quickFight.Click += QuickFightClickHandleWithCal;
        }
           
       
        
       _fightRound = transform.Find("RootPanel/FightRound/Label").GetComponent<dfLabel>();
       _fightRound.IsVisible = false;
       
       _timeLabel = transform.Find("RootPanel/TimeBkg/TimeLabel").GetComponent<dfLabel>();
       //试炼之地隐藏战斗时间
        if(FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_TRAIL_FIELD)
        {
            dfControl tiemBkg = transform.Find("RootPanel/TimeBkg").GetComponent<dfControl>();
            tiemBkg.IsVisible = false;
            dfControl prizeBkg = transform.Find("RootPanel/Trophy").GetComponent<dfControl>();
            prizeBkg.IsVisible = false;
        }
      
		// Collects the three power-star sprites StarBkg1..3, indexed like the skill slots (0..2).
		for( int i = 1 ;i <= 3; ++i)
		{ 	
			_powerStarTips.Add(transform.Find("RootPanel/PowerBkg/StarBkg"+i+"/Sprite").GetComponent<dfSprite>());
		}
		
		_heroPowerBar = transform.Find("RootPanel/PowerBkg/PowerBar").GetComponent<SmoothProgressBar>();
		
		
		
		_fightRoundBkg = transform.Find("RootPanel/FightRound").GetComponent<dfSprite>();
		_fightPowerProgress = transform.Find("RootPanel/Progress").GetComponent<dfSprite>();
		
		_leftEnemyCountLable = transform.Find("RootPanel/LeftEnemyLabel").GetComponent<dfLabel>();
		_leftEnemyTipSprite = transform.Find("RootPanel/LeftEnemyLabel/Sprite").GetComponent<dfSprite>();
		_leftEnemyCountLable.IsVisible = false;
		
		// Check Auto Fight Button Status
				_autoFightButton = transform.Find ("RootPanel/AutoFight").GetComponent<dfButton>();
				_autoFightLock = transform.Find("RootPanel/AutoFight/Lock").GetComponent<dfSprite>();
				
		_speedSprite = transform.Find("RootPanel/SpeedSprite").GetComponent<dfSprite>();
		_speedNum = transform.Find("RootPanel/SpeedSprite/Num").GetComponent<dfSprite>();
		
		// The speed controls are hidden below player level 5, but the click handlers are still
		// attached and SetFightSpeed still applies the stored level.
		if(GameData.PlayerLevel < 5)
		{
			_speedSprite.IsVisible = false;
			_speedNum.IsVisible = false;
		}
		
		_speedSprite.Click += ChangeGameSpeed;
		_speedNum.Click += ChangeGameSpeed;
		
		SetFightSpeed();
		
				// The branches are tried in order: PvP shows a disabled auto-fight button and
				// quick fight; a multi-wave fight at level 4 or higher enables auto fight; the
				// listed special fight types show only quick fight, shifted 100 units left;
				// anything else hides auto fight.
				if (_fightProcess.IsPvP)
					{
						// PvP
						_quickFight.IsVisible = true;
						_autoFightLock.IsVisible = true;
						_autoFightButton.IsVisible = true;
						_autoFightButton.Disable();
					}
					else if(FightHandle.defenceList.Count > 1 && GameData.PlayerLevel >= 4)
					{
						// auto fight && lock status
						_autoFightButton.IsVisible = true;
						_autoFightLock.IsVisible = false;
						_autoFightButton.BackgroundSprite = "auto_fight1";
						
						_autoFightButton.Click += ClickAutoFightButton;
						// 连续战斗
						SetAutoFightStatus();
						
						if(FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_GENERAL_COMBAT)
						{
							if(_fightProcess.IsCurrentTollgatePass())
							{
								_quickFight.IsVisible = true;
							}else{
								int roleType = GameData.GetRoleProperty(RoleProperty.RoleType);
					            // Reads an entry for the player's role type from ServiceData[1];
					            // any nonzero value makes quick fight available on a stage that
					            // has not been passed yet.
					            Dictionary<string,object> rolesDict = GameData.ServiceData[1] as Dictionary<string,object>;
					            Dictionary<string,object> dict = rolesDict[roleType.ToString()] as Dictionary<string,object>;
					            int unlockTollagteId = dict[30.ToString()].ToInt();
								if(unlockTollagteId != 0)
								{
									_quickFight.IsVisible = true;
								}else{
									_quickFight.IsVisible = false;
								}
							}
						}else if(FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_CITY_ACTIVITY || FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_KINGPVP)
						{
							_quickFight.IsVisible = true;
						}
					}else if((FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_WIELD_HERO && !ZhuLuAttackHandler.IsFirst) || 
						FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_WAVE_CHALLENGE
						|| (FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_FAMILY_PVP && FamilyPVP.skipHonour != 0)
						|| FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_GOLD_HERO
						|| FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_EXP_HERO)
					{
						_quickFight.IsVisible = true;
						Vector3 position = _quickFight.RelativePosition;
						_quickFight.RelativePosition = new Vector3(position.x - 100, position.y, position.z);
					}else{
						_autoFightButton.IsVisible = false;
					}
		
		// Story Panel
		_storyPanel = transform.Find("StoryPanel").GetComponent<dfPanel>();
		
        //试炼--引导2
        if( Tutorial.GetInstance().GetStateIndex() == 2)
        {
            // SetSkillVisible indexes _skillControlWrapList, which InitSkill fills, so these
            // tutorial branches and HideForFirstFight depend on InitSkill having already run.
            SetSkillVisible(0,false);
            SetSkillVisible(1,false);
        }

        //试炼--引导4
        if( Tutorial.GetInstance().GetStateIndex() == 4)
        {
            SetSkillVisible(1,false);
        }
        
        //引导中隐藏
        if(_fightProcess.IsFirstSceneShow)
        {
            HideForFirstFight();
        }

        //战利品飞行目标位置
        _flyTargetDummy = transform.Find("RootPanel/FlyTargetPosition").GetComponent<dfControl>();
        // Started by name as a coroutine so that the dummy's position is read at the end of the
        // frame rather than immediately.
        StartCoroutine("GetPrizeFlyTargetPosition");
    }

    /// <summary>
    /// Static speed multiplier, ranging from 1 up to the VIP quick-fight count; level 1 means the
    /// original time scale.
    /// </summary>
    private static int speedUpLevel = 1;
    /// <summary>
    /// Cycles the speed level and wraps back to 1 after the VIP limit. With a count of 3 the
    /// sequence is 1, 2, 3, 1; with a count of 0 or 1 it always stays at 1.
    /// </summary>
    private void ChangeGameSpeed(dfControl control,dfMouseEventArgs mouseEvent)
    {
    	int count = GameData.GetVipCount(GameData.roleProperty.VipLevel,VipProperty.QuickFightLevel);

    	speedUpLevel ++;
		if (speedUpLevel > count)
		{
			speedUpLevel = 1;
		}

		SetFightSpeed();
    }

    /// <summary>
    /// Level 1 restores the recorded scale, and any higher level becomes the time scale directly,
    /// so level 3 runs at 3x. The number sprite is chosen as "power" plus the level, e.g. "power3".
    /// </summary>
    private void SetFightSpeed()
    {
    	if (speedUpLevel == 1)
    	{
			Time.timeScale = _currentTimeScale; 
    	}
    	else
    	{
    		Time.timeScale = speedUpLevel;
    	}
    	_speedNum.SpriteName = "power" + speedUpLevel;
    }

    void OnDestroy()
    {
    	// Returns the global time scale to its recorded value, so a pause or speed-up does not
    	// leak out of the fight.
    	Time.timeScale = _currentTimeScale; 
    	_speedSprite.Click -= ChangeGameSpeed;
		_speedNum.Click -= ChangeGameSpeed;
    }
    
    private IEnumerator GetPrizeFlyTargetPosition()
    {
        yield return new WaitForEndOfFrame();

        _prizeFlyTargetPos = _flyTargetDummy.RelativePosition;
    }
    
    /// <summary>
    /// Hides the head icon of a non-main hero. _myHeroHeadPicDict only exists once
    /// InitMyHeroProgressLine has run.
    /// </summary>
    public void HeroDead(HeroController hero)
    {
        //不是主英雄
        if(!hero.IsMainHero)
        {
            int uid = hero.UID;
            if(_myHeroHeadPicDict.ContainsKey(uid))
            {
                dfSprite heroPic = _myHeroHeadPicDict[uid]; 
                heroPic.IsVisible = false;
            }
        }
    }
    
    /// <summary>
    /// Maps power to a bar in two stages: 0 to 1000 fills 88 percent, and 1000 to 1500 fills the
    /// last 12. For example, 500 gives 0.44, 1000 gives 0.88, 1250 gives 0.94 and 1500 gives 1.
    /// </summary>
    public void UpdateMainHeroPowerBar(HeroController mainHero)
    {
        float progress = 0;
        if(mainHero.CurrentPower <= 1000)
        {
           
            float percent = mainHero.CurrentPower/1000f;
            progress = percent * 0.88f;
        }else{
            float percent = (mainHero.CurrentPower - 1000)/500f;
            progress = 0.88f + percent*0.12f;
        }
        _heroPowerBar.SetSmoothProgress(progress);
        
    }
    
    public void PauseCountDown()
    {
        if(_fightProcess != null)
            _fightProcess.PauseCountDown = true;
    }
    
    
    public  void ResumeCountDown()
    {
        if(_fightProcess != null)
            _fightProcess.PauseCountDown = false;
    }
    
    /// <summary>
    /// In PvE only, shows a skill's tip effect and power star when the main hero can use that slot,
    /// the slot is allowed in showSkillList and the hero actually has that many skills. Otherwise
    /// it hides them.
    /// </summary>
    public void UpdateUseSkillTip()
    {
        if(!_fightProcess.IsPvP)
        {
            HeroController mainHero = _fightProcess.Controller.MainHero;
            for(int i=0; i< _skillControlWrapList.Count;++i)
            {
                if(mainHero.CanUseSkill[i] && showSkillList[i] && i < mainHero.SpList.Count)
                {
					if(!_skillControlWrapList[i].needHide)
					{
						// The tip effect is created once per slot, parented to the skill button at
						// its local origin, and simply reactivated on later calls.
						if(_skillControlWrapList[i].useSkillTip == null)
						{
							_skillControlWrapList[i].useSkillTip = GameObjectExtensions.Create("Effect/_SceneEffect/Fight/UI_Point_1X");
							_skillControlWrapList[i].useSkillTip.transform.parent = _skillControlWrapList[i].skillButton.transform;
							_skillControlWrapList[i].useSkillTip.transform.localPosition = Vector3.zero;
						}else{
							_skillControlWrapList[i].useSkillTip.SetActive(true);
						}
					}
					
                    _powerStarTips[i].IsVisible = true;
                }else{
                    if(_skillControlWrapList[i].useSkillTip != null)
                    {
                        _skillControlWrapList[i].useSkillTip.SetActive(false);
                    }
                    _powerStarTips[i].IsVisible = false;
                }
            }
        }
    }
    
    /// <summary>
    /// Sets a companion hero's bar to CurrentPower/MaxPower, e.g. 300/600 gives 0.5, either
    /// animated or set at once. Heroes that have no registered head icon are ignored.
    /// </summary>
    public void UpdateHeroPowerLine(HeroController hero,bool needAnimation = true)
    {
        int uid = hero.UID;
        if(_currentHeroHeadPic != null && _currentHeroHeadPic.ContainsKey(uid))
        {
            float progress = (float)hero.CurrentPower/(float)hero.MaxPower;
            if(needAnimation)
                _currentHeroHeadPic[uid].SetTargetProgress(progress);
            else
                _currentHeroHeadPic[uid].InstantSetProgress(progress);
        }
    }

    //主角开始使用技能时，显示CD遮罩
    public void MaskSkillWhileCast()
    {
        if(_isSkillBtnMasked)
        {
            return;
        }
        _isSkillBtnMasked = true;
        for(int i=0; i< _skillControlWrapList.Count;++i)
        {
            _skillControlWrapList[i].skillCDMask.IsVisible = true;
        }
    }
    
    public void UnmaskSkillAfterCast()
    {
        if(!_isSkillBtnMasked)
        {
            return;
        }
        _isSkillBtnMasked = false;
        for(int i=0; i< _skillControlWrapList.Count;++i)
        {
            _skillControlWrapList[i].skillCDMask.IsVisible = false;
        }
    }

    /// <summary>
    /// Looks up the cooldown length from the skill config of the main hero's skill in this slot and
    /// starts the ShowCD component on that slot's CD sprite.
    /// </summary>
    public void UpdateSkillCD(int index)
    {
        int skillID = _fightProcess.Controller.MainHero.SpList[index].Def.ID;
        SkillConfig skillConfig = FightConfigHelper.Instance.GetSkillConfig(skillID);
        float cdTime = skillConfig.cdTime;
		
        ShowCD showCD = _skillControlWrapList[index].skillCD.GetComponent<ShowCD>();
        showCD.StartUpdate(cdTime);
    }
    
    /// <summary>
    /// Decrements the shared enemy count and shows it against a fixed total of 20.
    /// </summary>
    public void EnemyDead()
    {
        TotalEnemyCount--;
        _leftEnemyCountLable.Text = TotalEnemyCount + "/20";
    }
    
    /// <summary>
    /// Fills the six head slots MinePic1..6 from the hero list by index. Slots with no hero, a dead
    /// hero, the main hero or a hero with zero max power are hidden. A hero is set up only once,
    /// because its UID is checked first, so repeated calls do not add a second PowerProgress.
    /// </summary>
    public void InitMyHeroProgressLine()
    {
        if(_currentHeroHeadPic == null)
        {
            _currentHeroHeadPic = new Dictionary<int, PowerProgress>();
            _myHeroHeadPicDict = new Dictionary<int, dfSprite>();
        }
        
        List<HeroController> allmyList = _fightProcess.Controller.AllMyList;
        for(int i=0,length = allmyList.Count; i< 6; ++i)
        {
            dfSprite mineHeroHead 		= transform.Find("RootPanel/Progress/MinePic" + (i+1)).GetComponent<dfSprite>();
            
            //有缺位置，隐藏
            if(i >= length)
            {
                mineHeroHead.IsVisible =false;
            }else if(allmyList[i].Dead == false && !allmyList[i].IsMainHero && allmyList[i].MaxPower > 0)
            {
                if(!_currentHeroHeadPic.ContainsKey(allmyList[i].UID))
                {
                    mineHeroHead.IsVisible = true;
                    CommonUtil.SetIcon(mineHeroHead,IconType.IconHeroBasic,allmyList[i].Data.TypeID);
                    _myHeroHeadPicDict.Add(allmyList[i].UID,mineHeroHead);
                    PowerProgress progress = mineHeroHead.AddComponent<PowerProgress>();
                    // Length of the progress track that PowerProgress uses for this head icon.
                    progress.totalLength = 420;
                    _currentHeroHeadPic.Add(allmyList[i].UID,progress);
                }
            }else{
                mineHeroHead.IsVisible = false;
            }
        }
    }
    
    /// <summary>
    /// Besides toggling the button and its tip, this sets needHide so that later UpdateUseSkillTip
    /// calls keep the tip off, and then refreshes all tips.
    /// </summary>
    public void SetSkillVisible(int index,bool isVisible)
    {
        _skillControlWrapList[index].skillButton.IsVisible = isVisible;
        if(_skillControlWrapList[index].useSkillTip != null)
        {
            _skillControlWrapList[index].useSkillTip.SetActive(isVisible);
        }
		_skillControlWrapList[index].needHide = !isVisible;
		
        this.UpdateUseSkillTip();
    }
    
    public void HideAllSkillEffect()
    {
        for(int i=0; i < _skillControlWrapList.Count; ++i)
        {
            if(_skillControlWrapList[i].useSkillTip != null)
                _skillControlWrapList[i].useSkillTip.SetActive(false);
        }
    }
    
    /// <summary>
    /// Each call appends three wraps for SkillBtn1..3, and the later loop reads indices 0..2. A
    /// null main hero locks every button and skips the per-skill setup.
    /// </summary>
    public void InitSkill(HeroController mainHero)
    {
        //初始化技能状态
        for(int i=1; i <= 3; ++i)
        {	
			dfControl skillButton = transform.Find("RootPanel/SkillPanel/SkillBtn" + (i)).GetComponent<dfControl>();
			
			SkillControlWrap skillControlWrap = new SkillControlWrap();
			skillControlWrap.skillCD = transform.Find("RootPanel/SkillPanel/SkillBtn" + (i) + "/cd").GetComponent<dfSprite>();
			skillControlWrap.skillCDMask = transform.Find("RootPanel/SkillPanel/SkillBtn" + (i) + "/Mask").GetComponent<dfSprite>();
			skillControlWrap.skillSprite = transform.Find("RootPanel/SkillPanel/SkillBtn" + (i) + "/Sprite").GetComponent<dfSprite>();
			skillControlWrap.skillLock = transform.Find("RootPanel/SkillPanel/SkillBtn" + (i) + "/SkillLock").GetComponent<dfSprite>();
			skillControlWrap.skillLock2 = transform.Find("RootPanel/SkillPanel/SkillBtn" + (i) + "/Lock2").GetComponent<dfSprite>();
			skillControlWrap.skillButton = skillButton;
			
			_skillControlWrapList.Add(skillControlWrap);
        }
        
        if(mainHero == null)
        {
            CloseForHerosDead();
            return;
        }
        
        // PvP Skill, 自动使用技能，锁定技能
        int pvpSkillID = FightHandle.GetPvPSkillID();
		
        for(int i=0; i < 3; ++i)
        {
            SkillControlWrap wrap = _skillControlWrapList[i];
            dfControl button = wrap.skillButton;
            if(i < mainHero.SpList.Count)
            {
                int skillID = mainHero.SpList[i].Def.ID;
                // A skill ID of 0 in a slot is treated as no skill, and its button is hidden.
                if(skillID == 0)
                {
                    button.IsVisible = false;
                    continue;
                }
                
                dfSprite skillCD = wrap.skillCD;
                skillCD.FillAmount = 0;
                skillCD.IsVisible = false;
                
                dfSprite skillCDMask = wrap.skillCDMask;
                skillCDMask.IsVisible = false;
                
                dfSprite skillSprite = wrap.skillSprite;
                // The slot index stored in Tag is what OnClickSkill passes to ClickMainHeroSkill.
                skillSprite.Tag = i;
                	
                skillSprite.MouseUp+= OnClickSkill;
                CommonUtil.SetSkillIcon(skillSprite,skillID);
                
                dfSprite skillLock = wrap.skillLock;
                skillLock.IsVisible = false;
                
                dfSprite skillLock2 = wrap.skillLock2;
                skillLock2.IsVisible = false;
            	
                wrap.skillID = skillID;
                // In PvP only the auto-use skill slot stays unmasked and shows Lock2; every other
                // slot is locked and masked.
                if(_fightProcess.IsPvP)
                {
                    if(mainHero.MainHeroAutoUseSpIndex == i)
                    {
                        skillLock.IsVisible = false;
                        skillCDMask.IsVisible = false;
                        skillLock2.IsVisible = true;
                    }else{
                        skillLock.IsVisible = true;
                        skillCDMask.IsVisible = true;
                    }
                }
            }else{
                //隐藏无主角技能
                button.IsVisible = false;
            }
        }   
    }
    //快速战斗
	private void QuickFightClickHandleWithCal(dfControl control,dfMouseEventArgs mouseEvent)
	{
	    // Unsubscribes after the first click, so QuickFight is requested only once.
	    _fightProcess.QuickFight(true);
	    _quickFight.Click -= QuickFightClickHandleWithCal;
	}
	
	//快速战斗
	private void QuickFightClickHandleWithOutCal(dfControl control,dfMouseEventArgs mouseEvent)
	{
	    _fightProcess.QuickFight(false);
	    _quickFight.Click -= QuickFightClickHandleWithOutCal;
	}
	
	private void ClickAutoFightButton(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if (isAutoFight == true)
		{
			isAutoFight = false;
		}
		else
		{
			isAutoFight = true;
		}
		SetAutoFightStatus();
	}
	
	/// <summary>
	/// Applies the static flag to the controller and swaps the button sprites. Turning auto fight
	/// on also calls TapAutoFight at once.
	/// </summary>
	private void SetAutoFightStatus()
	{
		_fightProcess.Controller.IsAutoFight = isAutoFight;
		
		if (_fightProcess.Controller.IsAutoFight == true)
		{
			_autoFightButton.BackgroundSprite = "auto_fight3";
			_autoFightButton.PressedSprite = "auto_fight2";
			_fightProcess.TapAutoFight();
		} else {
			_autoFightButton.BackgroundSprite = "auto_fight1";
			_autoFightButton.PressedSprite = "auto_fight2";
		}

	}
	
    public void SetCountDownTime(int leftTime)
    {
        if(_timeLabel != null)
        {
			// Splits a seconds count into leftTime/60 and the remainder, each padded to two
			// digits; for example, 125 becomes "02:05".
			int sec = leftTime/60;
			int milsec = leftTime - sec * 60;  
			 
		    StringBuilder strBuilder = new StringBuilder();
			strBuilder.AppendFormat("{0:D2}:{1:D2}",sec,milsec);
		
			_timeLabel.Text = strBuilder.ToString();
        }
    }
    
    //战斗开始
    public void InitFightUI()
    {
        //兵方信息
        InitMyHeroProgressLine();
	}
    
    //更新回合数
    public void UpdateFightRound()
    {
        if(_fightProcess.IsPvP)
        {
            _fightRound.IsVisible = false;
        }else{
            _fightRound.IsVisible = true;
            // CurrentRound counts from zero, so the first of three rounds shows "1/3".
            _fightRound.Text =  (_fightProcess.CurrentRound + 1) + "/" + _fightProcess.MaxRound;
        }
    }
    
    //战斗开始，隐藏一些信息
    public void FightStart()
    { 
        if(FightHandle.fightType == (int)FightHandle.FightType.FIGHT_TYPE_TRAIL_FIELD)
        {
            _fightRoundBkg.IsVisible = false;
        }
    }
    
    //最后一波敌人死光，当前关卡结束
    public void CurrentFightEnd()
    {
        // Stops the countdown coroutine by name and shows 00:00. Unless auto fight is on, a tap on
        // the root panel then advances through OnClickFightUI, and CancelGotoNext removes that
        // again.
        StopCoroutine("CountDownRoutine");
        this.SetCountDownTime(0);
		if (!_fightProcess.Controller.IsAutoFight)
		{
			_rootPanel.Click += OnClickFightUI;
		}
        
        for(int i=0; i < _skillControlWrapList.Count; ++i)
        {
            if(_skillControlWrapList[i].skillCDMask != null )
            {
                _skillControlWrapList[i].skillCDMask.IsVisible = false;
            }
            
            if( _skillControlWrapList[i].skillCD != null)
                _skillControlWrapList[i].skillCD.IsVisible = false;
        }
        
        // After the first round, tutorial step 40 is processed with a callback that advances to
        // the next round.
        if(_fightProcess.CurrentRound == 0)
        {
            Tutorial.GetInstance().ProcessTutorial(40 ,new Tutorial.CallbackFunc[]{ new Tutorial.CallbackFunc((_attr)=> { 
                _fightProcess.GotoNext();
        	}) }, null, null);
        }
    }
    
    
    public void CancelGotoNext()
    {
        _rootPanel.Click -= OnClickFightUI;
    }

    
    //剧情介绍处理
    public void ShowStory(List<ShowStoryConfig> list,System.Action endAction = null,bool pauseTime = false)
    {
        ShowStoryHandle.ShowStory(list,_storyPanel,endAction ,pauseTime);
    }
    
    public void OnClickSkill(dfControl sender,dfMouseEventArgs args)
    {
        int index = (int)sender.Tag;
        _fightProcess.ClickMainHeroSkill(index);
    }
    
    public void OnClickFightUI(dfControl sender,dfMouseEventArgs args)
    {
        Debug.Log(sender.Tag);
        if(sender.Tag != null)
        {
            // Tag holds a FightControl value assigned in Start; controls without a Tag are
            // ignored.
            FightControl control = (FightControl)(int)sender.Tag;
            switch(control)
            {
            case FightControl.RootPanel:
                _fightProcess.GotoNext();
                break;
            case FightControl.PauseButton:
                _fightProcess.CurrentFightScene.DisableCameraTouch();
                // Pausing sets the time scale to 0 and blocks camera touch. Continue reapplies the
                // current speed level rather than the recorded scale.
                Time.timeScale = 0;
                _pausePanel.IsVisible = true;
                break;
            case FightControl.ContinueButton:
                SetFightSpeed();
                _fightProcess.CurrentFightScene.EnableCameraTouch();
                _pausePanel.IsVisible = false;
                break;
            case FightControl.GiveupButton: 
                #region GIVE UP
                // Restores the recorded time scale before leaving the fight, because the pause
                // menu left it at 0.
                Time.timeScale = _currentTimeScale;
                FightEndUIHandle.FightGoBack();
                break;
                #endregion
            case FightControl.SoundButton:
                AudioController.TurnOnOffMusic(!AudioController.MusicOn);
                if(AudioController.MusicOn)
                {
                    _soundLabel.Text = StrDict.GetStr("sound_on");
                }else{
                    _soundLabel.Text = StrDict.GetStr("sound_off");
                }
                break;
            }
        }
    }
    
    private GameObject CreateEffect(string path)
    {
        UnityEngine.Object source = ResourceManager.Instance.LoadResource(path);
        var effect = Instantiate(source) as GameObject;
        
        return effect;
    }
    
    /// <summary>
    /// Returns early if Start has not run yet. Otherwise it spawns a trophy sprite at the screen
    /// point of the drop, tweens it from 50 units up and to the left of that point to the fly
    /// target, and on completion adds one to the count, plays an effect on the counter and destroys
    /// the sprite.
    /// </summary>
    public void ShowPrizeRoutine(FightLoot prize,Vector3 worldPos)
    {
        if(_rootPanel == null)
        {
            return;
        }
        
        dfControl sprite = _rootPanel.AddPrefab("Fight/dfSpriteTrophy");
        
        Vector2  dropPosition = _currentGuiManager.WorldPointToGUI(worldPos);
        sprite.RelativePosition = new Vector3(dropPosition.x, dropPosition.y,0); 
        
        dfSprite prizeSprite = sprite as dfSprite;
        CommonUtil.SetIcon(prizeSprite,prize.objectType,prize.attachType);
        
        dfTweenVector3 tween = prizeSprite.GetComponent<dfTweenVector3>();

        tween.StartValue = new Vector3( dropPosition.x - 50, dropPosition.y - 50,0);

        tween.EndValue = new Vector3(_prizeFlyTargetPos.x,_prizeFlyTargetPos.y,0);

        tween.Play();

        tween.TweenCompleted += ( (dfTweenPlayableBase sender) => {
            _currentPrizeCount ++;
            _prizeCountLabel.Text = _currentPrizeCount.ToString();

            //奖品增加
            GameObject itemEffect = CreateEffect("Effect/_UIEffects/UI_GetSkill_2");
            itemEffect.transform.parent = _prizeCountLabel.gameObject.transform;
            itemEffect.transform.localPosition = new Vector3(0.027f  ,-0.035f ,0);

            Destroy(prizeSprite.gameObject);
        });
    }
    
    //---------------------------------
    //引导专用
    public void HideForFirstFight()
    {
        _pause.IsVisible = false;
        //战力条
        _fightPowerProgress.IsVisible = false;
         //当前战利品
        transform.Find("RootPanel/Trophy").GetComponent<dfControl>().IsVisible = false;
        transform.Find("RootPanel/TimeBkg").GetComponent<dfControl>().IsVisible = false;
        _fightRoundBkg.IsVisible = false;
        _skillControlWrapList[0].skillLock.IsVisible = true;
        _skillControlWrapList[0].skillLock2.IsVisible = true;
		
		_skillControlWrapList[0].needHide = true; 
        //技能2关闭
        _skillControlWrapList[1].skillLock.IsVisible = true;
        _skillControlWrapList[1].skillLock2.IsVisible = true;
        _skillControlWrapList[1].needHide = true; 
        
		_speedNum.IsVisible = false;
		_speedSprite.IsVisible = false;
        //自动挑战关闭
		this._autoFightButton.IsVisible = false;
    }
    
    /// <summary>
    /// Locks and disables every skill button built so far.
    /// </summary>
    public void CloseForHerosDead()
    {
        foreach(SkillControlWrap wrap in _skillControlWrapList)
        {
            wrap.skillLock.IsVisible = true;
            wrap.skillButton.IsEnabled = false;
        }
    }
    
    /// <summary>
    /// Instantiates the fight UI prefab and attaches this component; its Awake then registers the
    /// new UI with the fight controller.
    /// </summary>
    public static void Create()
    {
        UnityEngine.Object source = ResourceManager.Instance.LoadResource("UIPanel/FightUI/FightUI");
        var fightUI = Instantiate(source) as GameObject;
        
        fightUI.AddComponent<FightUIHandle>();
    }
}
