/*
 * Loads story dialogue rows from a gender-specific CSV into static tables on first access, and
 * plays one dialogue sequence as an on-screen panel. Every static property calls
 * GetShowStoryConfig, which parses once and sorts rows by their first column into per-scene,
 * per-map, tutorial, node and first-fight collections. ShowStory adds the panel prefab, attaches
 * this component and hands it the rows and an end callback. Start then preloads talker models,
 * hooks clicks, pauses time or the fight, and shows the first row. Each click shows the next row
 * and fires the previous row's actions. When rows run out, the callback runs, time or fight
 * resumes and the panel is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using NordeRen.Scripts.FightHandler;

/// <summary>
/// Show story on screen.
/// </summary>
public class ShowStoryHandle : MonoBehaviour
{
    /// <summary>
    /// The current story config.配置数据列表
    /// </summary>
    private List<ShowStoryConfig> _currentStoryConfig;

    /// <summary>
    /// The end action.结束后执行
    /// </summary>
    private Action _endAction;

    /// <summary>
    /// The current step.步骤数
    /// </summary>
    private int _currentStep;

    /// <summary>
    /// All story configs using in game.
    /// </summary>
    private static Dictionary<int, List<ShowStoryConfig>> _storyConfigDict = null;

    /// <summary>
    /// The map story config dict.战斗之间
    /// </summary>
    private static Dictionary<int, List<ShowStoryConfig>> _mapStoryConfigDict = null;

    /// <summary>
    /// The tutorial story config dict.
    /// </summary>
    private static Dictionary<int, List<ShowStoryConfig>> _tutorialStoryConfigDict = null;

    /// <summary>
    /// The show node story config list.
    /// </summary>
    private static List<ShowStoryConfig> _showNodeStoryConfigList = null;

    /// <summary>
    /// The first fight story config list.
    /// </summary>
    private static List<ShowStoryConfig> _firstFightStoryConfigList = null;

	private dfPanel _parentPanel;

    public GameObject Parent { get; set; }

    private dfTweenVector3 _tween;

    private dfLabel _leftNameLabel;

    private dfLabel _rightNameLabel;

    private dfLabel _contentLabel;

    private dfControl _currentControl;

    private dfControl _leftName;

    private dfControl _rightName;

    private dfControl _leftTalkerPanel;

    private dfControl _rightTalkerPanel;

    private dfControl _contentPanel;

    private dfControl _lastTalkerPanel;

    /// <summary>
    /// Model shown by the previous row; MoveOutLastTalker hides it so GetTalker can hand it out
    /// again.
    /// </summary>
    private HeroModel _lastHeroModel;

    /// <summary>
    /// Looked up by tag in Start and null outside a fight, so every fight call in this class is
    /// guarded by a null check.
    /// </summary>
    private FightProcess _fightProcess;

    /// <summary>
    /// Time.timeScale captured in Start before it may be zeroed, and restored at the end only when
    /// NeedPauseTime is set.
    /// </summary>
    private float _currentTimeScale;

    /// <summary>
    /// Gets the story list.
    /// </summary>
    /// <value>
    /// The story list.
    /// </value>
    public static Dictionary<int, List<ShowStoryConfig>> StoryConfigDict
    {
        get
        {
            // Parses the CSV on first read only; later reads return the cached dictionary.
            GetShowStoryConfig();
            return _storyConfigDict;
        }
    }

    /// <summary>
    /// Gets the map story config dict.
    /// 关数大剧情配置
    /// </summary>
    /// <value>
    /// The map story config dict.
    /// </value>
    public static Dictionary<int, List<ShowStoryConfig>> MapStoryConfigDict
    {
        get
        {
            // Holds stories keyed by map id for rows whose order column is zero or below.
            GetShowStoryConfig();
            return _mapStoryConfigDict;
        }
    }

    /// <summary>
    /// Gets the tutorial story config dict.
    /// 新手引导剧情配置
    /// </summary>
    /// <value>
    /// The tutorial story config dict.
    /// </value>
    public static Dictionary<int, List<ShowStoryConfig>> TutorialStoryConfigDict
    {
        get
        {
            // Non-null after parsing even if no row has map id 0.
            GetShowStoryConfig();
            return _tutorialStoryConfigDict;
        }
    }

    /// <summary>
    /// Gets the show node story config list.
    /// </summary>
    /// <value>
    /// The show node story config list.
    /// </value>
    public static List<ShowStoryConfig> ShowNodeStoryConfigList
    {
        get
        {
            // Still null after parsing if no row has map id -1.
            GetShowStoryConfig();
            return _showNodeStoryConfigList;
        }
    }

    /// <summary>
    /// Gets the first fight story config list.
    /// </summary>
    /// <value>
    /// The first fight story config list.
    /// </value>
    public static List<ShowStoryConfig> FirstFightStoryConfigList
    {
        get
        {
            // Still null after parsing if no row has map id -2.
            GetShowStoryConfig();
            return _firstFightStoryConfigList;
        }
    }

    /// <summary>
    /// The loaded talkers.
    /// </summary>
    private Dictionary<int, List<HeroModel>> _loadedTalkers = new Dictionary<int, List<HeroModel>>();

    /// <summary>
    /// Need pause fight time.
    /// </summary>
    public bool NeedPauseTime { get; set; }

    /// <summary>
    /// Parsers the story config.
    /// </summary>
    private static void GetShowStoryConfig()
    {
        // One-time guard: once both dictionaries exist, the file is never read again, so a failed
        // parse is not retried.
        if (_storyConfigDict == null && _mapStoryConfigDict == null)
        {
            // The player's gender picks which story file is read, so all tables hold only that
            // gender's rows until the process restarts.
            var currentGender = GameData.roleProperty.Gender;
            Debug.Log(currentGender);
            _storyConfigDict = new Dictionary<int, List<ShowStoryConfig>>();
            _mapStoryConfigDict = new Dictionary<int, List<ShowStoryConfig>>();
            _tutorialStoryConfigDict = new Dictionary<int, List<ShowStoryConfig>>();
            string path = string.Empty;
            switch (currentGender)
            {
                case RoleGenders.Male:
                    path = "story_config_m";
                    break;
                case RoleGenders.Female:
                    path = "story_config_w";
                    break;
            }

            // The stream is closed after the loop; the reader wrapping it is not used after that.
            Stream csv = ResourceManager.LoadCsv(path);
            StreamReader reader = new StreamReader(csv);
            // The header only has to exist; columns are read by position, not by header name.
            string headerLine = reader.ReadLine();
            if (headerLine != null)
            {
                string[] headers = headerLine.Split(',');
                if (headers.Length <= 0)
                {
                    Debug.LogError("the length of header of cortege_base is empty");
                }
                string line = reader.ReadLine();
                while (line != null)
                {
                    // The line is split on every comma, so no field, including the dialogue text,
                    // may contain a comma. Columns: 0 map id, 1 one-based order, 2 fight round, 3
                    // trigger, 4 resource id with flags, 5 name, 6 side, 7 face, 8 in action, 9
                    // out action, 10 text, 11 optional actions.
                    string[] contents = line.Split(',');
                    //the key of the list
                    int sceneID = 0;

                    // A non-numeric value here or in the other numeric columns throws and stops
                    // the parse with the tables partly filled.
                    int mapID = System.Convert.ToInt32(contents[0]);
                    // Converts to zero-based: an order of 3 in the file becomes 2, and 0 becomes
                    // -1, which sends the row to the between-fights branch.
                    int mapOrder = System.Convert.ToInt32(contents[1]) - 1;
                    ShowStoryConfig storyConfig = new ShowStoryConfig();
                    storyConfig.fightRound = System.Convert.ToInt32(contents[2]);
                    storyConfig.triggerConfig = contents[3];
                    // For example "1001-d" gives resourceID 1001 and modelConfig {"d"}, which
                    // InitTalkers applies as a black renderer colour.
                    string[] resourceString = contents[4].Split(new char[] { '-' });
                    storyConfig.resourceID = System.Convert.ToInt32(resourceString[0]);
                    //模型配置
                    if (resourceString.Length > 1)
                    {
                        int extraModelCount = resourceString.Length - 1;
                        storyConfig.modelConfig = new string[extraModelCount];
                        for (int i = 0; i < extraModelCount; i++)
                        {
                            storyConfig.modelConfig[i] = resourceString[i + 1];
                        }
                    }
					storyConfig.name = contents [5];
                    storyConfig.position = contents[6];
                    // The integer is cast straight to FaceConfig with no range check.
                    storyConfig.face = (FaceConfig)System.Convert.ToInt32(contents[7]);
                    storyConfig.inAction = System.Convert.ToInt32(contents[8]);
                    storyConfig.outAction = System.Convert.ToInt32(contents[9]);
                    storyConfig.content = contents[10];
                    // Column 11 is optional; without it config stays null and CheckTrigger
                    // fires nothing for that row.
                    if (contents.Length >= 12)
                    {
                        // For example "st%ap-1001" becomes {"st", "ap-1001"}; CheckTrigger runs
                        // each entry in order.
                        string[] storyConfigs = contents[11].Split(new char[] { '%' });
                        storyConfig.config = storyConfigs;
                    }

                    // Routing by map id: -1 goes to the node list, -2 to the first-fight list, 0
                    // to the tutorial table, a non-negative order to the per-scene table, and
                    // anything else to the per-map table. Rows are appended in file order, which
                    // is also the order they play in.
                    if (mapID == -1)
                    {
                        //进度节点剧情
                        if (_showNodeStoryConfigList  == null)
                        {
                            _showNodeStoryConfigList  = new List<ShowStoryConfig>();
                        }
                        _showNodeStoryConfigList.Add(storyConfig);
                    }
                    else if (mapID == -2)
                    {
                        //首场战斗剧情
                        if (_firstFightStoryConfigList == null)
                        {
                            _firstFightStoryConfigList = new List<ShowStoryConfig>();
                        }
                        _firstFightStoryConfigList.Add(storyConfig);
                    }
                    else if (mapID == 0)
                    {
                        //the fight sceneID is mapOrder+1
                        int sceneIDTemp = mapOrder + 1;
                        // The tutorial key is the order column as written, so order 2 is stored
                        // under key 2.
                        if (_tutorialStoryConfigDict.ContainsKey(sceneIDTemp))
                        {
                            // The list is the same instance held by the dictionary, so adding to
                            // it extends the stored story in place.
                            List<ShowStoryConfig> stories = _tutorialStoryConfigDict[sceneIDTemp];
                            if (stories == null)
                            {
                                stories = new List<ShowStoryConfig>();
                            }
                            stories.Add(storyConfig);
                        }
                        else
                        {
                            List<ShowStoryConfig> stories = new List<ShowStoryConfig>();
                            stories.Add(storyConfig);
                            _tutorialStoryConfigDict.Add(sceneIDTemp, stories);
                        }
                    }
                    else if (mapOrder >= 0)
                    {
                        //计算战斗场景ID，添加剧情
                        MapConfig mapConfig = MapProperty.GetMapConfig(mapID);
                        // The scene key is the first id of the tollgate at that order; for example
                        // order 2 on map 5 reads tollgateList[1].list[0] of map 5. An order beyond
                        // the map's tollgates throws.
                        sceneID = mapConfig.tollgateList[mapOrder].list[0];

                        if (_storyConfigDict.ContainsKey(sceneID))
                        {
                            List<ShowStoryConfig> stories = _storyConfigDict[sceneID];
                            if (stories == null)
                            {
                                stories = new List<ShowStoryConfig>();
                            }
                            stories.Add(storyConfig);
                        }
                        else
                        {
                            List<ShowStoryConfig> stories = new List<ShowStoryConfig>();
                            stories.Add(storyConfig);
                            _storyConfigDict.Add(sceneID, stories);
                        }
                    }
                    else
                    {
                        //战斗之间
                        if (_mapStoryConfigDict.ContainsKey(mapID))
                        {
                            // Reached by map ids other than -1, -2 and 0 whose order column is 0
                            // or less.
                            var stories = _mapStoryConfigDict[mapID];
                            if (stories == null)
                            {
                                stories = new List<ShowStoryConfig>();
                            }
                            stories.Add(storyConfig);
                        }
                        else
                        {
                            var values = new List<ShowStoryConfig>();
                            values.Add(storyConfig);
                            _mapStoryConfigDict.Add(mapID, values);
                        }
                    }

                    line = reader.ReadLine();
                }
            }
            
            //释放资源
            csv.Close();
        }
    }

    /// <summary>
    /// Shows the story.显示剧情对话
    /// </summary>
    /// <param name='showStoryConfig'>
    /// Show story config list.一段剧情对话配置列表
    /// </param>
    /// <param name='parent'>
    /// Parent GameObject.父节点
    /// </param>
    public static void ShowStory(List<ShowStoryConfig> showStoryConfig, dfPanel parent, System.Action endAction, bool pauseTime = false)
    {
        // The prefab is added under the given parent panel, so the story is drawn inside that UI.
        dfControl storyPanel = parent.AddPrefab("UIPanel/FightUI/StoryPanel");
        GameObject storyPanelObj = storyPanel.gameObject;
        // Awake runs inside AddComponent, but Start waits until before the next update, so the
        // rows, callback and pause flag set below are in place when Start reads them.
        ShowStoryHandle showStoryHandle = storyPanelObj.AddComponent<ShowStoryHandle>();
        showStoryHandle._currentStoryConfig = showStoryConfig;
        showStoryHandle._endAction = endAction;
        // Raises the story panel above its siblings in the parent panel.
        storyPanel.BringToFront();
        showStoryHandle.NeedPauseTime = pauseTime;
        storyPanelObj.transform.localPosition = Vector3.zero;
    }

    private void Awake()
    {
        var contentPanel = transform.Find("ContentPanel");
        
        // Lowers ContentPanel's z by 3 from its prefab value, which places it in front of the
        // talker models that sit at z -1 inside their panels.
        contentPanel.localPosition = new Vector3(contentPanel.localPosition.x, contentPanel.localPosition.y, contentPanel.localPosition.z - 3f);

        var panel = contentPanel.GetComponent<dfControl>();
        if (panel != null)
        {
            // Raises the content panel's draw order among its siblings.
            panel.BringToFront();
        }
    }


    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        _currentTimeScale = Time.timeScale;
        // Needs _currentStoryConfig, so this component only works after ShowStory has set it.
        InitTalkers();
        _currentControl = GetComponent<dfControl>();
        // Each mouse-up on the panel advances exactly one row, including the click that ends the
        // story.
        _currentControl.MouseUp += ClickPanelHandle;
        _tween = GetComponent<dfTweenVector3>();
        _leftNameLabel = transform.Find("ContentPanel/LName/Label").GetComponent<dfLabel>();
        _rightNameLabel = transform.Find("ContentPanel/RName/Label").GetComponent<dfLabel>();
        _contentLabel = transform.Find("ContentPanel/Content").GetComponent<dfLabel>();
        _leftName = transform.Find("ContentPanel/LName").GetComponent<dfControl>();
        _rightName = transform.Find("ContentPanel/RName").GetComponent<dfControl>();
        _leftTalkerPanel = transform.Find("LTalkerPanel").GetComponent<dfControl>();
        _rightTalkerPanel = transform.Find("RTalkerPanel").GetComponent<dfControl>();
        _contentPanel = transform.Find("ContentPanel").GetComponent<dfControl>();
        _contentLabel.Color = new Color32(200, 200, 100, 255);

        var fightGameObject = GameObject.FindWithTag("FightController");
        if (fightGameObject != null)
        {
            _fightProcess = fightGameObject.GetComponent<FightProcess>();
        }

        // Two modes: pausing sets Time.timeScale to 0 for the whole game, while the other mode
        // only pauses fight behaviour and camera touch when a fight exists. Talker animators use
        // unscaled time, so they still play while time is stopped.
        if (NeedPauseTime)
        {
            Time.timeScale = 0f;
        }
        else if (_fightProcess != null)
        {
            _fightProcess.CurrentFightScene.DisableCameraTouch();
            _fightProcess.UIHandle.HideAllSkillEffect();
            _fightProcess.PauseFightBehavior();
        }

        // The first row appears at once, without a click.
        ShowStoryStep();
    }

    private IEnumerator DelayShowStoryStep()
    {
        // Waits until the frame has rendered before making the content panel visible and advancing
        // one row.
        yield return new WaitForEndOfFrame();
        _contentPanel.IsVisible = true;
        ShowStoryStep();
    }

    /// <summary>
    /// Inits the characters.
    /// </summary>
    private void InitTalkers()
    {
        // Preloads one hidden model per distinct resource id. Flags are applied only from the
        // first row using that id, so flags on later rows with the same id are ignored.
        for (var i = 0; i < _currentStoryConfig.Count; i++)
        {
            if (!_loadedTalkers.ContainsKey(_currentStoryConfig[i].resourceID))
            {
                HeroModel heroModel = HeroModel.CreateByResourceID(_currentStoryConfig[i].resourceID);
                heroModel.gameObject.SetActive(false);
                heroModel.SetLayer("GUI");
                // Lets the talker animate while Time.timeScale is 0 in pause mode.
                heroModel.CurrentAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
                var talkerList = new List<HeroModel>();
                talkerList.Add(heroModel);
                _loadedTalkers.Add(_currentStoryConfig[i].resourceID, talkerList);
                //其他模型配置
                if (_currentStoryConfig[i].modelConfig != null)
                {
                    foreach (string s in _currentStoryConfig[i].modelConfig)
                    {
                        switch (s)
                        {
                            // Only the "d" flag is handled, and it turns the model black; any
                            // other flag has no effect.
                            case "d":
                                heroModel.SetRendererColor(new Color(0, 0, 0, 1));
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clicks the panel handle.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    /// <param name='args'>
    /// Mouse arguments.
    /// </param>
    private void ClickPanelHandle(dfControl sender, dfMouseEventArgs args)
    {
        ShowStoryStep();
    }

    /// <summary>
    /// Checks all action.
    /// </summary>
    private void CheckTrigger(int index)
    {
        // The index must be inside the list; ShowStoryStep's end branch passes Count - 1, so the
        // row list must not be empty.
        var storyConfig = _currentStoryConfig[index];
        if (storyConfig.config == null)
        {
            return;
        }
        for (var i = 0; i < storyConfig.config.Length; i++)
        {
            // Each action is "type" or "type-argument"; for example "ap-1001" fills the power of
            // the fight hero mapped from resource 1001.
            string[] parentArray = storyConfig.config[i].Split(new char[] { '-' });
            string actionType = parentArray[0];
            switch (actionType)
            {
                // The "tu1" and "et" actions run the same tutorial step, and neither needs a fight
                // to exist.
                case "tu1":
                    //战斗场景触发教学1
                    Tutorial.GetInstance().ProcessTutorial(36, null);
                    break;
                case "st":
                    //战斗开始提醒
                    if (_fightProcess != null)
                    {
                        // "st" and "et" show the fight start and end tips only when a fight is
                        // present.
                        _fightProcess.CurrentEventHandler.StartTip();
                    }

                    break;
                case "et":
                    //战斗结束提醒
                    if (_fightProcess != null)
                    {
                        _fightProcess.CurrentEventHandler.EndTip();
                    }
                    //战斗场景触发教学2
                    Tutorial.GetInstance().ProcessTutorial(36, null);
                    break;
                case "ap":
                    //英雄蓄力到满
                    if (_fightProcess != null)
                    {
                        // An "ap" action needs the argument after the dash, or this index throws.
                        int resourceID = Convert.ToInt32(parentArray[1]);
                        if (_fightProcess.ResourceToHeroDict.ContainsKey(resourceID))
                        {
                            var hero = _fightProcess.ResourceToHeroDict[resourceID];
                            hero.CurrentPower = hero.MaxPower;
                        }
                    }
                    break;
                case "map":
                    //主角增加蓄力
                    if (_fightProcess != null)
                    {
                        var hero = _fightProcess.Controller.MainHero;
                        // Gives the main hero 1500 power, logged with the Story reason.
                        hero.AddPower(1500, ChangeLog.GetChangeLog(ModifyReason.Story, hero));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Shows the story step.
    /// </summary>
    private void ShowStoryStep()
    {
        // End branch, reached on the click after the last row. It runs the callback first, then
        // the last row's actions, then resumes time or the fight.
        if (_currentStep >= _currentStoryConfig.Count)
        {
            //call end action
            if (_endAction != null)
            {
                _endAction();
            }
            // The last row's actions fire here because MoveOutLastTalker only fires a row's
            // actions when the next row replaces it.
            CheckTrigger(_currentStoryConfig.Count - 1);
            if (NeedPauseTime)
            {
                Time.timeScale = _currentTimeScale;
            }
            else if (_fightProcess != null)
            {
                _fightProcess.ResumeFightBehavior();
            }
            // Unity destroys the object at the end of the frame, so the fight calls below still
            // run.
            Destroy(gameObject);
            if (_fightProcess != null)
            {
                _fightProcess.CurrentFightScene.EnableCameraTouch();
                _fightProcess.UIHandle.UpdateUseSkillTip();
            }
        }
        else
        {
            //get current config
            var storyConfig = _currentStoryConfig[_currentStep];

            // Shows the current row's text and speaker before the step counter moves on.
            _contentLabel.Text = storyConfig.content;
            ShowTalker(storyConfig);
            
            // Incremented after ShowTalker, so during ShowTalker _currentStep - 1 is the previous
            // row. On the first call that is -1 and nothing fires; on the second call row 0's
            // actions fire.
            _currentStep++;
        }
    }

    /// <summary>
    /// On tween completed event handle.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    public void TweenCompletedDestroyEventHandle(dfTweenPlayableBase sender)
    {
        // Hides the previous talker and parents it back under the panel root.
        _lastHeroModel.gameObject.SetActive(false);
        _lastHeroModel.transform.parent = _currentControl.transform;
    }

    /// <summary>
    /// Moves the last talker out.
    /// </summary>
    private void MoveOutLastTalker()
    {
        // Uses the step counter before it is incremented, so this is the row shown before the
        // current one.
        int lastStep = _currentStep - 1;
        if (lastStep >= 0)
        {
            ShowStoryConfig lastStoryConfig = _currentStoryConfig[lastStep];
            // The previous row's actions run as it leaves the screen, not when it appears.
            CheckTrigger(lastStep);
            // Hiding the model frees it for reuse: if two rows in a row use resource 1001,
            // GetTalker reactivates this same model.
            _lastHeroModel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the new talker in.
    /// </summary>
    /// <param name='talkerPanel'>
    /// Talker panel.
    /// </param>
    private IEnumerator MoveInNewTalker(dfControl talkerPanel)
    {
        // Reads the panel's RelativePosition only after the frame ends, and uses the row at
        // _currentStep at that moment.
        yield return new WaitForEndOfFrame();
        var tween = talkerPanel.GetComponent<dfTweenVector3>();
        var storyConfig = _currentStoryConfig[_currentStep];
        Vector3 startPosition = talkerPanel.RelativePosition;
        // Slides the talker panel in and ends at its current position. In action 1 starts 380 to
        // the left, 2 starts 380 to the right, 3 starts at y 800, and 4 starts at y -300. Any
        // other value plays no tween.
        switch (storyConfig.inAction)
        {
            case 1:
                tween.StartValue = new Vector3(startPosition.x - 380, startPosition.y);
                tween.EndValue = new Vector3(startPosition.x, startPosition.y);
                tween.Play();
                break;
            case 2:
                tween.StartValue = new Vector3(startPosition.x + 380, startPosition.y);
                tween.EndValue = new Vector3(startPosition.x, startPosition.y);
                tween.Play();
                break;
            case 3:
                tween.StartValue = new Vector3(startPosition.x, 800);
                tween.EndValue = new Vector3(startPosition.x, startPosition.y);
                tween.Play();
                break;
            case 4:
                tween.StartValue = new Vector3(startPosition.x, -300);
                tween.EndValue = new Vector3(startPosition.x, startPosition.y);
                tween.Play();
                break;
        }
    }

    /// <summary>
    /// Shows the talker.
    /// </summary>
    /// <param name='storyConfig'>
    /// Story config.
    /// </param>
    private void ShowTalker(ShowStoryConfig storyConfig)
    {
        // Must run before GetTalker so that the model just hidden can be reused when the same
        // talker speaks again.
        MoveOutLastTalker();
        HeroModel heroModel = GetTalker(storyConfig.resourceID);

        heroModel.StopAnimation();
        heroModel.SetFace(storyConfig.face);

        // Only "L" and "R" are handled; any other side leaves the model parented where it was and
        // the name labels unchanged.
        if (storyConfig.position == "L")
        {
            heroModel.transform.parent = _leftTalkerPanel.transform;
            heroModel.transform.localPosition = new Vector3(0, 0, -1f);
            _leftName.IsVisible = true;
            _rightName.IsVisible = false;
            // For resource ids 1001 and 1002, the player's own name replaces the name column.
            if (storyConfig.resourceID == 1001 || storyConfig.resourceID == 1002)
            {
                _leftNameLabel.Text = GameData.roleProperty.Name;
            }
            else
            {
                _leftNameLabel.Text = storyConfig.name;
            }
            // Both sides apply the same 180 degree turn.
            heroModel.SetLocalRotation(new Vector3(0f, 180f, 0f));
        }
        else if (storyConfig.position == "R")
        {
            heroModel.transform.parent = _rightTalkerPanel.transform;
            heroModel.transform.localPosition = new Vector3(0, 0, -1f);
            _leftName.IsVisible = false;
            _rightName.IsVisible = true;
            if (storyConfig.resourceID == 1001 || storyConfig.resourceID == 1002)
            {
                _rightNameLabel.Text = GameData.roleProperty.Name;
            }
            else
            {
                _rightNameLabel.Text = storyConfig.name;
            }
            heroModel.SetLocalRotation(new Vector3(0f, 180f, 0f));
        }

        // Remembered so the next step hides this model.
        _lastHeroModel = heroModel;
    }

    /// <summary>
    /// Gets the talker.
    /// </summary>
    /// <returns>
    /// The talker.
    /// </returns>
    /// <param name='talkerID'>
    /// Talker I.
    /// </param>
    private HeroModel GetTalker(int talkerID)
    {
        // Keeps a pool of models per resource id and returns the first inactive one, activating
        // it. Only when all are in use does it create another model, which is added to the pool.
        List<HeroModel> heroModels = null;
        if (_loadedTalkers.ContainsKey(talkerID))
        {
            heroModels = _loadedTalkers[talkerID];
        }
        else
        {
            heroModels = new List<HeroModel>();
            _loadedTalkers.Add(talkerID, heroModels);
        }
        for (int i = 0; i < heroModels.Count; i++)
        {
            // activeInHierarchy is also false when an ancestor is inactive, so such a model counts
            // as free.
            if (!heroModels[i].gameObject.activeInHierarchy)
            {
                heroModels[i].gameObject.SetActive(true);
                return heroModels[i];
            }
        }
        HeroModel newHeroModel = HeroModel.CreateByResourceID(talkerID);
        heroModels.Add(newHeroModel);
        return newHeroModel;
    }
}
