/********************************************************************
	file:		MovieUIHandle
	
	purpose:	剧情对话框
*********************************************************************/
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Xml.Serialization;

public class MovieUIHandle : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance. Create fills it and returns early while it is set, and OnDestroy
    /// clears it, so only one movie panel exists at a time. Start looks up its child controls from
    /// it.
    /// </summary>
    private static dfControl MovieUIPanel = null;       //UI主面板
    dfControl SkipButton = null;                   //跳转按钮
    dfControl DialogScrollPanel = null;            //对话框
    dfControl GameLogoLabel = null;                //游戏Logo
    dfControl ProcessDialogSlot = null;            //当前对白槽
    dfLabel DialogueText = null;                  //对白文本
    dfLabel DialogueMask = null;                  //对白遮罩

    /// <summary>
    /// 保存对话列表
    /// 一级索引对话类型(type_1:开场白、type_2:剧情背白)
    /// 二级索引对话页码数(type_1:page_1、page_2;type_2:page_1、page_2、page_3、page_4、page_5、page_6和第二份的page_1等)
    /// </summary>
    Dictionary<int, Dictionary<int, List<DialogData>>> MovieList = new Dictionary<int, Dictionary<int, List<DialogData>>>();

    /// <summary>
    /// UpdateDialog runs on this 0.01 s repeat for as long as the component lives. Ending the
    /// dialogue does not cancel it; setting ProcessMovieType to MovieEndFlag makes each call return
    /// early instead.
    /// </summary>
    private static float InvokeInterval = 0.01f;                //第一次调用UpdateDialog()时延
    private static float RepeatRate = 0.01f;                    //UpdateDialog()循环调用间隔
    /// <summary>
    /// The mask keeps moving until it is this far past the right edge of the text. Example: text at
    /// x 50 and 300 wide means the mask stops at 450, which from a start of 50 takes 200 moves of 2
    /// px.
    /// </summary>
    private static float AdjustPixs = 100.0f;                   //对话框偏移距离
    private static float MovePixs = 2.0f;                       //每次刷新对话框移动距离
    /// <summary>
    /// When ProcessMovieType holds this value, UpdateDialog does nothing. UpdateGameLogo sets the
    /// type back to 2, which resumes scrolling on the new slot.
    /// </summary>
    private static int MovieEndFlag = 3;                      //对话结束标识
    int ProcessMovieType = 0;                                  //当前对话类型
    int ProcessPageIndex = 0;                                  //当前对话页码数
    int ProcessDialogIndex = 0;                                //当前对话编号
    DialogData ProcessDialogData = null;                      //当前对话数据
    /// <summary>
    /// Each slot is placed at ProcessDialogIndex times this height. Example: the third line on a
    /// page, index 2, sits at y 200.
    /// </summary>
    private static float DialogSlotHeight = 100f;              //对话框高度

    /// <summary>
    /// 点击跳过对话事件
    /// </summary>
    /// <param name="control"></param>
    /// <param name="args"></param>
    public void OnSkipMovie(dfControl control, dfMouseEventArgs args)
    {
        this.OnClose();
    }

    /// <summary>
    /// 点击对话框事件
    /// </summary>
    /// <param name="control"></param>
    /// <param name="args"></param>
    public void OnNextDialogue(dfControl control, dfMouseEventArgs args)
    {
        this.SwitchNextDialogue();
    }

    /// <summary>
    /// 点击游戏Logo事件
    /// </summary>
    /// <param name="control"></param>
    /// <param name="args"></param>
    public void OnSkipGameLogo(dfControl control, dfMouseEventArgs args)
    {
        this.UpdateGameLogo();
    }

    /// <summary>
    /// 切换到下一条对白
    /// </summary>
    public void SwitchNextDialogue()
    {
        //滚动显示下一句对白
        this.DialogueMask.Position = new Vector3(this.DialogueMask.Position.x + this.DialogueText.Width, this.DialogueMask.Position.y);
        // NextPage is 0 to end and enter the main city, -1 to show the logo, and any other value
        // is the page that holds the next line.
        int nextPageIndex = ProcessDialogData.NextPage;
        switch (nextPageIndex)
        {
            case 0:
                {
                    //进入游戏主城
                    SwitchToGame();
                    break;
                }
            case -1:
                {
                    SwitchToGameLogo();
                    break;
                }
            default:
                {
                    SwitchToNextDialog(nextPageIndex);
                    break;
                }
        }
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    void OnClose()
    {
        //销毁界面对象
        UnityEngine.Object.DestroyImmediate(MovieUIPanel.gameObject);   
    }

    /// <summary>
    /// 直接切换到主城
    /// </summary>
    void SwitchToGame()
    {
        Print.Pf("播放结束，进入主城:{0}",0);
        //结束对白，进入主城
        this.ProcessMovieType = MovieEndFlag;
        // Goes through the skip button's click, whose handler OnSkipMovie destroys the panel.
        // OnDestroy then writes the cache.
        SkipButton.DoClick(); 
    }

    /// <summary>
    /// 直接切换到游戏LOGO
    /// </summary>
    void SwitchToGameLogo()
    {
        Print.Pf("播放结束，进入展示图片:{0}",0);
        //结束对白，进入游戏LOGO
        this.ProcessMovieType = MovieEndFlag;
        this.GameLogoLabel.IsVisible = true;
        this.ClearDialogueList();
        // If the player clicks the logo first, UpdateGameLogo runs early and cancels this pending
        // call, so type 2 starts only once.
        Invoke("UpdateGameLogo", 3.0f);
    }

    /// <summary>
    /// 切换到下一条对白页
    /// </summary>
    /// <param name="nextPage"></param>
    void SwitchToNextDialog(int nextPage)
    {
        //如果当前对白与下一条对白的页码数不一样则表示进入新的一页对白，清除对话列表中的对话记录，进入新的一页对白数据
        if (this.ProcessDialogData.NextPage == this.ProcessPageIndex)
        {
            this.ProcessDialogIndex++;
        }
        else
        {
            this.ClearDialogueList();
            this.ProcessPageIndex = nextPage;
            this.ProcessDialogIndex = 0;
        }

        //没有该对话类型
        if (!MovieList.ContainsKey(ProcessMovieType))
        {
            Print.Ef("不存在该对话类型:[movie_type={0}]",ProcessMovieType);
            return;
        }

        //该对话类型下没有该对话页码数
        if (!MovieList[ProcessMovieType].ContainsKey(ProcessPageIndex))
        {
            Print.Ef("不存在该对话类型:[movie_type={0},page_index={1}]",ProcessMovieType,ProcessPageIndex);
            return;
        }

        //该对话序号大于该对话类型页码对话中的最大序号
        if (this.ProcessDialogIndex >= this.MovieList[ProcessMovieType][ProcessPageIndex].Count)
        {
            Print.Ef("不存在该对话类型:[movie_type={0},page_index={1},dialog_index={2}]",ProcessMovieType,ProcessPageIndex,ProcessDialogIndex);
            return;
        }

        CreateDialogSlot();
    }

    /// <summary>
    /// 清除对话框
    /// </summary>
    void ClearDialogueList()
    {
        // Removes every slot, including the one that DialogueText and DialogueMask point at.
        // Callers either build a new slot straight after or set the end flag first, so
        // UpdateDialog does not move the removed controls.
        DialogScrollPanel.RemoveAllControl();
    }

    /// <summary>
    /// 加载剧情对话资源
    /// </summary>
    void LoadDialog()
    {
        // Loads only once per component, because MovieList is an instance field filled here.
        if (this.MovieList.Count > 0)
            return;
        // The config is an array of movie types. Each type is an array of pages, and each page is
        // an array of dialogue objects.
        JArray moviesArray = JSONConfigManager.GetArrayConfigData("movie_dialog");
        //加载对话
        for (int i = 0; i < moviesArray.Count; i++) {
            Dictionary<int, List<DialogData>> pageDic = new Dictionary<int, List<DialogData>>();
            JArray pageArray = moviesArray[i] as JArray;
            //加载一种类型的页码
            for (int j = 0; j < pageArray.Count; j++)
            {
                List<DialogData> dialogList = new List<DialogData>();
                JArray dialogArray = pageArray[j] as JArray;
                //加载一个页码单元的对话
                for (int k = 0; k < dialogArray.Count; k++) { 
                    JObject dialogJson = dialogArray[k] as JObject;
                    int nextPage = Convert.ToInt32(dialogJson["next_page"]);
                    int fontSize = Convert.ToInt32(dialogJson["text_font"]);
                    string content = Convert.ToString(dialogJson["text_content"]);
                    JArray fontColor = dialogJson["text_color"] as JArray;
                    // Only the first three colour entries are read, and alpha is fixed at 255.
                    // Convert.ToByte throws on values outside 0 to 255.
                    Color32 color = new Color32(Convert.ToByte(fontColor[0]), Convert.ToByte(fontColor[1]), Convert.ToByte(fontColor[2]), 255);
                    // DialogIndex is k and PageIndex is the 0-based j. The page's dictionary key
                    // is j + 1.
                    DialogData diagData = new DialogData(k, j, nextPage, fontSize, color, content);
                    dialogList.Add(diagData);
                }
                // The list is sorted by DialogIndex, which equals k, so each line's list position
                // matches its DialogIndex.
                dialogList.Sort();
                pageDic.Add(j + 1, dialogList);
            }
            this.MovieList.Add(i + 1, pageDic);
        }
    }

    /// <summary>
    /// 创建对话槽
    /// </summary>
    void CreateDialogSlot()
    {
        //没有该对话类型
        if (!MovieList.ContainsKey(ProcessMovieType))
        {
            Print.Ef("不存在该对话类型:[movie_type={0}]",ProcessMovieType);
            return;
        }

        //该对话类型下没有该对话页码数
        if (!MovieList[ProcessMovieType].ContainsKey(ProcessPageIndex))
        {
            Print.Ef("不存在该对话类型:[movie_type={0},page_index={1}]",ProcessMovieType,ProcessPageIndex);
            return;
        }

        //该对话序号大于该对话类型页码对话中的最大序号
        if (ProcessDialogIndex >= MovieList[ProcessMovieType][ProcessPageIndex].Count)
        {
            Print.Ef("不存在该对话类型:[movie_type={0},page_index={1},dialog_index={2}]",ProcessMovieType,ProcessPageIndex,ProcessDialogIndex);
            return;
        }

        // The current line is replaced only after all three lookups succeed.
        ProcessDialogData = MovieList[ProcessMovieType][ProcessPageIndex][ProcessDialogIndex];

        Print.Pf("下一句对白:{0}",ProcessDialogData.DialogText);
        // Every line gets a new prefab slot in the scroll panel. DialogueText and DialogueMask are
        // then pointed at this newest slot, so UpdateDialog and SwitchNextDialogue act only on it.
        ProcessDialogSlot = DialogScrollPanel.AddPrefab("UIPanel/LoginUI/MovieDialogSlot");
        DialogueText = ProcessDialogSlot.Find("DialogueText") as dfLabel;
        DialogueMask = ProcessDialogSlot.Find("DialogueMask") as dfLabel;
        DialogueText.Text = ProcessDialogData.DialogText;
        this.DialogueText.Color = ProcessDialogData.FontColor;
        // Font size is scaled against a base of 14. Example: a size of 21 gives a scale of 1.5.
        this.DialogueText.TextScale = (float)ProcessDialogData.FontSize / 14.0f;
        ProcessDialogSlot.RelativePosition = new Vector3(0, ProcessDialogIndex * DialogSlotHeight);

        // The mask starts at the text's left x. UpdateDialog then slides it right 2 px per call.
        this.DialogueMask.Position = new Vector3(this.DialogueText.Position.x, this.DialogueMask.Position.y);
    }
    /// <summary>
    /// 更新对话框滚动动作
    /// </summary>
    void UpdateDialog()
    {
        // The repeating invoke keeps firing after the dialogue ends, so this guard is what stops
        // the scrolling.
        if (ProcessMovieType == MovieEndFlag)
            return;
        
        Vector3 maskPos = this.DialogueMask.Position;
        Vector3 dialogueTextPos = this.DialogueText.Position;
        float dialogueTextWidth = this.DialogueText.Width;
        // While the mask has not yet passed the text's right edge plus AdjustPixs, it advances.
        // Once it has, the next line or page is chosen from the current line's NextPage.
        if (maskPos.x < dialogueTextPos.x + dialogueTextWidth + AdjustPixs)
        {
            maskPos.x += MovePixs;
            this.DialogueMask.Position = maskPos;
        }
        else
        {
            this.SwitchNextDialogue();
        }
    }

    /// <summary>
    /// 更新显示游戏LOGO
    /// </summary>
    void UpdateGameLogo()
    {
        // Cancels any pending 3 s call from SwitchToGameLogo, so clicking the logo and the timer
        // do not both restart the dialogue.
        if (this.IsInvoking("UpdateGameLogo"))
        {
            this.CancelInvoke("UpdateGameLogo");
        }
        this.GameLogoLabel.IsVisible = false;
        // Starts movie type 2 at page 1. Because this replaces the end flag, the still-running
        // UpdateDialog resumes on the new slot.
        this.ProcessMovieType = 2;
        this.ProcessPageIndex = 1;
        this.ProcessDialogIndex = 0;
        CreateDialogSlot();
    }

    /// <summary>
    /// 写入剧情播放到缓存文件中
    /// </summary>
    public static void WriteToCache()
    {
        string path = Path.Combine(PathHelper.DataDir, "movie_view.xml");
        // FileMode.Create truncates an existing file, so the file always ends up holding one
        // MovieConfig with HasPlayed set to true.
        FileStream fWriteStream = new FileStream(path, FileMode.Create);
        XmlSerializer serializer = new XmlSerializer(typeof(MovieConfig));
        serializer.Serialize(fWriteStream,new MovieConfig(true));
        fWriteStream.Close();
    }
    
    /// <summary>
    /// 检查是否有播放剧情
    /// </summary>
    /// <returns></returns>
    public static bool CheckMoviePlay()
    {
        string path = Path.Combine(PathHelper.DataDir, "movie_view.xml");
        // Only the file length is tested; the XML is never parsed. OpenOrCreate makes an empty
        // file when none exists, so the first call returns false and the file stays empty until
        // WriteToCache runs.
        FileStream stream = new FileStream(path, FileMode.OpenOrCreate);
        if (stream.Length > 0)
        {
            stream.Close();
            return true;
        }
        stream.Close();
        return false;
    }

    /// <summary>
    /// Runs on every exit path, skip or finish. It clears the static panel so Create can build a
    /// new one, and writes the cache so the movie counts as played.
    /// </summary>
    private void OnDestroy()
    {
        this.DialogScrollPanel.Click -= this.OnNextDialogue;
        MovieUIPanel.Click -= this.OnNextDialogue;
        this.SkipButton.Click -= this.OnSkipMovie;
        this.GameLogoLabel.Click -= this.OnSkipGameLogo;

        if (this.IsInvoking("UpdateDialog"))
        {
            this.CancelInvoke("UpdateDialog");
        }
        if (this.IsInvoking("UpdateGameLogo"))
        {
            this.CancelInvoke("UpdateGameLogo");
        }
        MovieUIPanel = null;
        MovieUIHandle.WriteToCache();
    }

    void Start()
    {
        // MovieUIPanel must already be set by Create, because the child controls are found through
        // it.
        DialogScrollPanel = MovieUIPanel.Find("DialogScrollPanel");
        SkipButton = MovieUIPanel.Find("SkipButton");
        GameLogoLabel = MovieUIPanel.Find("GameLogoLabel");
        GameLogoLabel.IsVisible = false;
        this.DialogScrollPanel.Click += this.OnNextDialogue;
        MovieUIPanel.Click += this.OnNextDialogue;
        this.SkipButton.Click += this.OnSkipMovie;
        this.GameLogoLabel.Click += this.OnSkipGameLogo;
        
        this.LoadDialog();
        this.ProcessMovieType = 1;        
        this.ProcessPageIndex = 1;
        this.ProcessDialogIndex = 0;
        
        // The first slot is created before the repeat starts, because UpdateDialog reads
        // DialogueMask and DialogueText on its first call.
        this.CreateDialogSlot();
        InvokeRepeating("UpdateDialog", InvokeInterval, RepeatRate);
    }

    //unity demo问题，awake与start调用不能在初始化函数之前,只能通过资源加载后调用初始化
    public void InitData()
    {
    }

    /// <summary>
    /// 创建剧情界面
    /// </summary>
    public static void Create()
    {
        // A second Create while a panel exists does nothing.
        if (MovieUIPanel != null)
            return;
        MovieUIPanel = CommonUtil.GetDfControl("UIPanel/LoginUI/MovieUIPanel");
        ResourceManager.Instance.LoadScript(MovieUIPanel.gameObject, "MovieUIHandle", "InitData");
    }
}
