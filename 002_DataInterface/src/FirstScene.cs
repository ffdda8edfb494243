/*
 * Drives the game's opening sequence. After role selection, SelectRoleEnd shows the battlefield,
 * adjusts the camera for the screen shape and plays the real-time animation stored under key -1,
 * pausing it for story panels whose BSA or ASA triggers match the show index. When the animation
 * ends, a shatter effect plays. ShowFirstFight then builds two teams from a CSV and starts a
 * scripted fight whose stories fire by elapsed seconds, when a hero starts a special skill, or
 * when the main hero finishes one. The fight's end, or the skip button, loads MainCity through the
 * Loading scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using NordeRen.Scripts.FightHandler;
using Object = UnityEngine.Object;


public class FirstScene : MonoBehaviour {
    private GameObject _fightEnv;
    private GameObject _roleEnv;
    private dfPanel _rootPanel;
    private dfButton _skipButton;
    private int _showCount;
    FightProcess _fightProcess;
    private GameObject _firstSceneUI;
    private Camera _fightCamera;
    /// <summary>
    /// Stories shown before and after each animation node, keyed by show index from BSA-n and ASA-n
    /// triggers.
    /// </summary>
    Dictionary<int, List<ShowStoryConfig>> _beforeShowAnimation = new Dictionary<int, List<ShowStoryConfig>>();
    Dictionary<int, List<ShowStoryConfig>> _afterShowAnimation = new Dictionary<int, List<ShowStoryConfig>>();
    /// <summary>
    /// Three fight story tables: stories keyed by seconds since the fight started (T-n); stories
    /// for the main hero finishing a special skill (MPCE); and stories keyed by hero resource ID
    /// for a hero starting a special skill (CSP-n).
    /// </summary>
    Dictionary<int, List<ShowStoryConfig>> _timerTriggerStory = new Dictionary<int, List<ShowStoryConfig>>();
    List<ShowStoryConfig> _castEndTriggerStory = new List<ShowStoryConfig>();
    Dictionary<int, List<ShowStoryConfig>> _startCastTriggerStory = new Dictionary<int, List<ShowStoryConfig>>();

    /// <summary>
    /// The battlefield stays hidden until SelectRoleEnd, so only the role selection scene is
    /// visible at first.
    /// </summary>
    void Awake() {
        _fightEnv = GameObject.FindWithTag("Battlefield");
        _roleEnv = GameObject.FindWithTag("SelectRole");
        _fightEnv.SetActive(false);
    }
	// Use this for initialization
	void Start () {
	    Tutorial.GetInstance().ProcessTutorial(1);
	}

    public void SelectRoleEnd() {
        if (_roleEnv != null) {
            _roleEnv.SetActive(false);
        }
        // Story configs are sorted into the BSA and ASA tables before the animation starts,
        // because its callbacks read those tables.
        RenderSettings.ambientLight = new Color(1, 1, 1);
        AudioController.PlayFirstSceneMusic();
        GetStoryConfig();
        _fightEnv.SetActive(true);
        _fightCamera = Camera.main;
        // Scales the field of view for screens that are not 16:9, taking the long side as x. The
        // two ratios multiply to 1, so scale is at least 1 and the view never narrows. E.g. at
        // 2048x1536, xScale = 16*1536/9/2048 ≈ 1.333 and yScale = 0.75, so the FOV grows by 1.333.
        // Because that differs from 1 by more than 0.1, the background is also scaled by 1.733. At
        // 1920x1080 both ratios are 1 and nothing changes.
        if (_fightCamera.isOrthoGraphic == false) {
            int x = 0, y = 0;
            if (Screen.width > Screen.height) {
                x = Screen.width;
                y = Screen.height;
            }
            else {
                x = Screen.height;
                y = Screen.width;
            }
            float xScale = 16 * y / 9.0f / x;
            float yScale = 9 * x / 16.0f / y;
            float scale = xScale > yScale ? xScale : yScale;
            _fightCamera.fieldOfView *= scale;
            if (Mathf.Abs(scale - 1.0f) > 0.1f) {
                Transform xBG = _fightCamera.gameObject.transform.Find("BGtongyong");
                if (xBG != null) {
                    xBG.localScale *= scale + 0.4f;
                }
            }
        }
        _firstSceneUI = GameObjectExtensions.Create("UIPanel/FirstScene/FirstSceneUI");
        Transform skipTransform = _firstSceneUI.transform.Find("RootPanel/Skip");
        _skipButton = skipTransform.GetComponent<dfButton>();
        _skipButton.Click += SkipAnimation;
        _rootPanel = _firstSceneUI.transform.Find("RootPanel").GetComponent<dfPanel>();
        Dictionary<int, List<RTNode>> dict = RealTimeAnimation.RTNodeDict;
        // Only the node list under key -1 is played, and _showCount records its length.
        const int key = -1;
        if (dict.ContainsKey(key)) {
            List<RTNode> nodeList = dict[key];
            _showCount = nodeList.Count;
            RealTimeAnimation.Instance.ShowRealTimeAnimation(nodeList, BeforeRealTimeAnimation, AfterRealTimeAnimation,
               RealTimeAnimationEnd);
        }
    }

    /// <summary>
    /// Skipping leaves the whole sequence, including the fight, and goes to MainCity through the
    /// Loading scene.
    /// </summary>
    void SkipAnimation(dfControl control, dfMouseEventArgs mouseEvent) {
        Globe.loadName = "MainCity";
        Application.LoadLevel("Loading");
    }

    void OnDestroy() {
        _skipButton.Click -= SkipAnimation;
    }

    /// <summary>
    /// Starts the coroutine by name, so this string must match the coroutine method's name.
    /// </summary>
    void RealTimeAnimationEnd(int showIndex, GameObject node) {
        StartCoroutine("ShatterScreen");
    }

    IEnumerator ShatterScreen() {
        AudioController.PlayFightingMusic();
        GameObjectExtensions.Create("AnimationShow/FirstShow/Shatter");
        yield return new WaitForSeconds(1.8f);
        ShowFirstFight();
    }

    /// <summary>
    /// For a show index with BSA stories, the node is hidden and the animation paused until the
    /// story's callback shows the node again and resumes it.
    /// </summary>
    void BeforeRealTimeAnimation(int showIndex, GameObject node) {
        if (_beforeShowAnimation.ContainsKey(showIndex)) {
            _fightEnv.SetActive(true);
            node.SetActive(false);
            RealTimeAnimation.Instance.PauseRTAnimation = true;
            ShowStoryHandle.ShowStory(_beforeShowAnimation[showIndex], _rootPanel, () => {
                node.SetActive(true);
                RealTimeAnimation.Instance.PauseRTAnimation = false;
            }, false);
        }
    }

    /// <summary>
    /// Works like the before case, but the node stays visible and only the pause is lifted when the
    /// story closes.
    /// </summary>
    void AfterRealTimeAnimation(int showIndex, GameObject node) {
        if (_afterShowAnimation.ContainsKey(showIndex)) {
            _fightEnv.SetActive(true);
            RealTimeAnimation.Instance.PauseRTAnimation = true;
            ShowStoryHandle.ShowStory(_afterShowAnimation[showIndex], _rootPanel, () => {
                RealTimeAnimation.Instance.PauseRTAnimation = false;
            }, false);
        }
    }

    /// <summary>
    /// The first CSV line is a header. Column 0 is the team (1 or 2; rows with other values are
    /// dropped), columns 2 and 3 are two IDs, and columns 4 to 12 are the stats. Column 2 is stored
    /// as TypeID and column 3 as ResourceID.
    /// </summary>
    public void ShowFirstFight() {
        Object.Destroy(_firstSceneUI);
        List<HeroData> teamAList = new List<HeroData>();
        List<HeroData> teamBList = new List<HeroData>();
        Stream csv = ResourceManager.LoadCsv("first_scene_fight");
        StreamReader reader = new StreamReader(csv);
        string headLine = reader.ReadLine();
        string valueLine = reader.ReadLine();
        while (valueLine != null) {
            var values = valueLine.Split(',');
            int index = Convert.ToInt32(values[0]);
            int resourceId = Convert.ToInt32(values[2]);
            int typeId = Convert.ToInt32(values[3]);
            int attackValue = Convert.ToInt32(values[4]);
            int defenceValue = Convert.ToInt32(values[5]);
            int magicValue = Convert.ToInt32(values[6]);
            int hpValue = Convert.ToInt32(values[7]);
            int normalSkillId = Convert.ToInt32(values[8]);
            int awakeSkillId = Convert.ToInt32(values[9]);
            int spSkillLevel = Convert.ToInt32(values[10]);
            int powerPerSecond = Convert.ToInt32(values[11]);
            int level = Convert.ToInt32(values[12]);
            HeroData data = new HeroData();
            // A column 2 value of 0 marks the player's own hero, whose IDs depend on the chosen
            // gender. If the gender is neither value, TypeID stays 0 and the row is dropped below.
            if (resourceId == 0) {
                RoleGenders gender = GameData.roleProperty.Gender;
                if (gender == RoleGenders.RoleGender_Male) {
                    data.TypeID = 110012000;
                    data.ResourceID = 1001;
                }
                else if (gender == RoleGenders.RoleGender_Female) {
                    data.TypeID = 110012001;
                    data.ResourceID = 1002;
                }
                data.EquipOrder = 1;
                data.MainHeroSpID = new int[3];
                //特殊处理
                data.MainHeroSpID[0] = 41101;
                data.MainHeroSpID[1] = 41102;
                data.MainHeroSpID[2] = 41303;
                //特殊处理
                data.MainHeroSpLevel = new[] { 1, 1, 1 };
            }
            else 
            {
                data.TypeID = resourceId;
                data.ResourceID = typeId;
            }
            if (data.TypeID != 0) {
                data.BaseMaxHP = (long) hpValue;
                data.BasePhysicalDamage = attackValue;
                data.BasePhysicalDefence = defenceValue;
                data.BaseMagicDefence = magicValue;
                data.NormalSkillID = normalSkillId;
                data.AwakeSkillID = awakeSkillId;
                data.AwakeSkillLevel = spSkillLevel;
                data.PowerPerSecond = powerPerSecond;
                data.Level = level;
                CortegeConfig config = CortegeProperty.GetCortegeConfig(data.TypeID);
                data.BaseMoveSpeed = config.baseMoveSpeed;
                int baseAttackSpeed = config.baseAttackSpeed;
                // The config's attack speed becomes an interval of 0.03 per unit before
                // FightController.GetGameTime converts it; e.g. 50 gives 1.5.
                float attackInterval = baseAttackSpeed * 0.03f;
                data.BaseAttackSpeed = FightController.GetGameTime(attackInterval);
                data.SkillSeq = new int[2]; // 占位符

                if (index == 1) {
                    teamAList.Add(data);
                }
                else if (index == 2) {
                    teamBList.Add(data);
                }
            }
            valueLine = reader.ReadLine();
        }
        // Both teams need at least one hero; otherwise no fight starts and the sequence stops
        // here.
        if (teamAList.Count <= 0 || teamBList.Count <= 0) {
            return;
        }

        Tutorial.GetInstance().SendDotComplete(TutorialOpenType.TUTORIAL_FIRST_FIGHT_START);  //第一次战斗开始
        // FightHandle's static lists are filled before the FightProcess component is added, so
        // they are in place when it sets up the fight.
        FightHandle.attackList = teamAList;
        FightHandle.defenceList = new List<List<HeroData>>();
        FightHandle.defenceList.Add(teamBList);
        GameObject gameObj = new GameObject("FightProcess");
        gameObj.tag = "FightController";
        _fightProcess = gameObj.AddComponent<FightProcess>();
        _fightProcess.IsFightShow = true;
        _fightProcess.IsFirstSceneShow = true;
        // GenerateEnemyEndHandler leads to InitData, which reads the fight stories only at that
        // point, because ResourceToHeroDict and MainHero are needed to hook the events.
        _fightProcess.FightDoneHandler = FightDone;
        _fightProcess.GenerateEnemyEndHandler = InitData;
    }

    void InitData() {
        FightController controller = _fightProcess.Controller;
        GetFirstFightConfig();
    }

    /// <summary>
    /// Runs when the fight finishes. It marks tutorial progress, then FightEnd removes the fight
    /// UI, shows a mask for 0.8 seconds and loads MainCity.
    /// </summary>
    void FightDone() {
        Tutorial.GetInstance().ProcessTutorial(EventId.UseFirstUlt);
        Tutorial.GetInstance().SendDotComplete(TutorialOpenType.TUTORIAL_FIRST_FIGHT_END);  //第一次战斗结束
        StartCoroutine("FightEnd");
    }

    IEnumerator FightEnd() {
        Object.Destroy(_fightProcess.FightUI);
        GameObjectExtensions.Create("AnimationShow/FirstShow/Mask");
        yield return new WaitForSeconds(0.8f);
        Globe.loadName = "MainCity";
        Application.LoadLevel("Loading");
    }

    void FixedUpdate() {
    }

    /// <summary>
    /// Triggers take the form prefix-number. E.g. "T-5" adds the story to second 5, "CSP-1001" to
    /// the hero with resource ID 1001, and "MPCE" to the main hero's skill-finish list. Other
    /// prefixes are ignored.
    /// </summary>
    void GetFirstFightConfig() {
        List<ShowStoryConfig> storyConfigList = ShowStoryHandle.FirstFightStoryConfigList;
        Dictionary<int, HeroController> resourceToHeroDict = _fightProcess.ResourceToHeroDict;
        for (int i = 0; i < storyConfigList.Count; i++) {
            string triggerConfig = storyConfigList[i].triggerConfig;
            var triggerArray = triggerConfig.Split('-');
            if (triggerArray != null) {
                if (triggerArray[0] == "T" && triggerArray.Length > 1) {
                    int key = Convert.ToInt32(triggerArray[1]);
                    List<ShowStoryConfig> storyList;
                    if (_timerTriggerStory.ContainsKey(key)) {
                        storyList = _timerTriggerStory[key];
                    }
                    else {
                        storyList = new List<ShowStoryConfig>();
                        _timerTriggerStory.Add(key, storyList);
                    }
                    storyList.Add(storyConfigList[i]);
                }
                else if (triggerArray[0] == "CSP" && triggerArray.Length > 1) { 
                    int key = Convert.ToInt32(triggerArray[1]);
                    List<ShowStoryConfig> storyList;
                    if (_startCastTriggerStory.ContainsKey(key)) {
                        storyList = _startCastTriggerStory[key];
                    }
                    else {
                        storyList = new List<ShowStoryConfig>();
                        _startCastTriggerStory.Add(key, storyList);
                    }
                    storyList.Add(storyConfigList[i]);
                }
                else if (triggerArray[0] == "MPCE") {
                    _castEndTriggerStory.Add(storyConfigList[i]);
                }
            }
            
        }
        // Each event hook is added only when its table has stories.
        if (_timerTriggerStory.Count > 0) {
            StartCoroutine("TimerChecker");
        }
        if (_castEndTriggerStory.Count > 0) {
            _fightProcess.Controller.MainHero.CastSPFinishEvent += MainUseSp;
        }
        if (_startCastTriggerStory.Count > 0) {
            foreach (var pair in _startCastTriggerStory) {
                // CSP entries whose resource ID matches no hero in the fight get no hook, so their
                // stories never show.
                if (resourceToHeroDict.ContainsKey(pair.Key)) {
                    HeroController controller = resourceToHeroDict[pair.Key];
                    controller.StartCastSPEvent += SomeoneStartCastSP;
                }
            }
        }
    }

    /// <summary>
    /// Counts seconds from 0. At each count, the stories for that second are shown once and
    /// removed, and the loop ends when none remain. The count waits while a tutorial is running, so
    /// e.g. T-3 fires after three seconds spent outside tutorials.
    /// </summary>
    IEnumerator TimerChecker() {
        int seconds = 0;
        while (_timerTriggerStory.Count > 0) {
            Debug.Log("timer checker: " + seconds);
            if (_timerTriggerStory.ContainsKey(seconds)) {
                List<ShowStoryConfig> storyList = _timerTriggerStory[seconds];
                ShowStoryHandle.ShowStory(storyList, _fightProcess.UIHandle.StoryPanel, null);
                _timerTriggerStory.Remove(seconds);
            }
            while (Tutorial.GetInstance().IsInTutorial()) {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(1.0f);
            seconds++;
        }
    }

    /// <summary>
    /// One-shot handler: the hero unsubscribes after its first special skill start, so its stories
    /// show only once.
    /// </summary>
    void SomeoneStartCastSP(HeroController controller) {
        int resourceId = controller.Data.ResourceID;
        if (_startCastTriggerStory.ContainsKey(resourceId)) {
            List<ShowStoryConfig> storyList = _startCastTriggerStory[resourceId];
            ShowStoryHandle.ShowStory(storyList, _fightProcess.UIHandle.StoryPanel, null);
        }
        controller.StartCastSPEvent -= SomeoneStartCastSP;
    }

    /// <summary>
    /// Also one-shot: the MPCE stories show only after the main hero's first finished special
    /// skill.
    /// </summary>
    void MainUseSp(HeroController controller) {
        ShowStoryHandle.ShowStory(_castEndTriggerStory, _fightProcess.UIHandle.StoryPanel, null);
        _fightProcess.Controller.MainHero.CastSPFinishEvent -= MainUseSp;
    }

    /// <summary>
    /// Sorts the animation's story configs by whether the trigger text contains BSA or ASA,
    /// checking BSA first, and by the number after the first '-'. E.g. "BSA-2" is shown before show
    /// index 2. Triggers without a '-' are logged and skipped.
    /// </summary>
    void GetStoryConfig() {
        List<ShowStoryConfig> storyConfigList = ShowStoryHandle.ShowNodeStoryConfigList;
        for (int i = 0; i < storyConfigList.Count; i++) {
            string triggerConfig = storyConfigList[i].triggerConfig;
            if (triggerConfig.Contains("BSA")) {
                var triggerArray = triggerConfig.Split('-');
                if (triggerArray.Length >= 2) {
                    int key = Convert.ToInt32(triggerArray[1]);
                    List<ShowStoryConfig> storyList;
                    if (_beforeShowAnimation.ContainsKey(key)) {
                        storyList = _beforeShowAnimation[key];
                    }
                    else {
                        storyList = new List<ShowStoryConfig>();
                        _beforeShowAnimation.Add(key, storyList);
                    }
                    storyList.Add(storyConfigList[i]);
                }
                else {
                    Debug.LogError("can't split by '-' in BSA trigger");
                }
            }
            else if (triggerConfig.Contains("ASA")) {
                var triggerArray = triggerConfig.Split('-');
                if (triggerArray.Length >= 2) {
                    int key = Convert.ToInt32(triggerArray[1]);
                    List<ShowStoryConfig> storyList;
                    if (_afterShowAnimation.ContainsKey(key)) {
                        storyList = _afterShowAnimation[key];
                    }
                    else {
                        storyList = new List<ShowStoryConfig>();
                        _afterShowAnimation.Add(key, storyList);
                    }
                    storyList.Add(storyConfigList[i]);
                }
                else {
                    Debug.LogError("can't split by '-' in ASA trigger");
                }
            }
        }
    }
}
