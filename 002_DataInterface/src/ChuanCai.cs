/*
 * Manages the item shortcut on three recruit slots that cuts a slot's remaining wait. Init wires
 * each slot's button, effect and background controls by index. SetSlotStatus shows a slot's button
 * and effects only when its countdown is running and the player owns the item that matches the
 * hero's quality. Clicking a shown button opens a dialog where the player picks how many items to
 * spend; it recomputes the remaining whole hours from the slot's stored seconds and a per-quality
 * hours-per-item figure. Confirming sends the count, the item type ID and a 1-based slot order.
 * The reply registered in Start closes the dialog and passes the message on to
 * GetChuanCai.GetNewChuanCai. Init must run before SetSlotStatus, because every list is indexed by
 * slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ChuanCai : MonoBehaviour
{
    /// <summary>
    /// Init fills these lists in the same order, so index i in each one belongs to hierarchy slot
    /// i+1.
    /// </summary>
    private List<dfButton> _caiControlList = new List<dfButton>();//可招募的英雄传才列表
    private List<dfControl> _caiEffectList = new List<dfControl>();//可招募的英雄传才背景框
    private List<dfControl> _caiEffectList2 = new List<dfControl>();//可招募的英雄传才特效
    private List<dfControl> _caiEffectList3 = new List<dfControl>();//可招募的英雄传才特效
    private List<dfTweenGroup> _caiEffectGroupList = new List<dfTweenGroup>();//可招募的英雄传才特效动画

    /// <summary>
    /// Keys are 0-based slot indexes. SetSlotStatus writes an entry whenever a countdown is
    /// running, even when the slot is not recruitable, and the click handler reads it.
    /// </summary>
    private Dictionary<int,int> _yingxiongDict = new Dictionary<int, int>();//服务端发来的slot位置上的英雄ID
    /// <summary>
    /// Maps a hero quality to the item type ID spent on it. A quality with no entry means no item
    /// applies, so GetCaiCount returns 0 and a click does nothing.
    /// </summary>
    private Dictionary<int, int> _caiConfig = new Dictionary<int, int>() { { (int)eItemQualityEntity.eIQ_Green, 1090017 },
                                                                         { (int)eItemQualityEntity.eIQ_Blue, 1090018 },
                                                                         { (int)eItemQualityEntity.eIQ_Purple, 1090019 }, }; //传才配置
    /// <summary>
    /// Hours removed per item, keyed by the same qualities. The click handler reads this table with
    /// the indexer after checking only _caiConfig, so both tables must keep the same keys.
    /// </summary>
    private Dictionary<int, int> _caiTimeConfig = new Dictionary<int, int>() { { (int)eItemQualityEntity.eIQ_Green, 18 },
                                                                               { (int)eItemQualityEntity.eIQ_Blue, 12 },
                                                                               { (int)eItemQualityEntity.eIQ_Purple, 8 } }; //传才可减时间配置
    private Dictionary<int, string> _caiEffectPath = new Dictionary<int, string>() { {(int)eItemQualityEntity.eIQ_Green, "Effect/_UIEffects/UI-chuancai1" },
                                                                                     { (int)eItemQualityEntity.eIQ_Blue, "Effect/_UIEffects/UI-chuancai2" },
                                                                                     { (int)eItemQualityEntity.eIQ_Purple, "Effect/_UIEffects/UI-chuancai3" }, };

    private GameObject _parent;
    /// <summary>
    /// The 0-based slot of the last clicked button; the confirm handler sends it plus one.
    /// </summary>
    private int _currentClickOrder = 0;//0，1，2
    /// <summary>
    /// Seconds left for the clicked slot, copied from _freeLeftSecsDict on click; CreateCaiPanel
    /// turns it into whole hours.
    /// </summary>
    private long _freeLeftSecs = 0;
    private Dictionary<int, long> _freeLeftSecsDict = new Dictionary<int, long>();//每个slot的剩余秒数
    private int _leftHours = 0;//九馆招募减半剩余时间，单位：小时
    /// <summary>
    /// Whole hours left when the dialog opened. _leftHours is always recomputed from this value
    /// instead of being adjusted step by step, so one plus followed by one minus returns it to the
    /// same value.
    /// </summary>
    private int _initLeftHours = 0;
    private int _perReduceHour = 0;//使用一个传才所减少的时间
    private int _currentChooseCai = 0;//当前选择的传才类型ID
    private int _currentCaiQuality = 0;//当前选择的传才英雄的品质

    private int _useCaiCount = 1;//当前使用传才的数量
    /// <summary>
    /// Owned count of the chosen item, read once when the dialog opens; it caps the plus button.
    /// </summary>
    private int _totalCaiCount = 0;//拥有传才的数量

    //传才界面
    private dfControl _caiPanel;//传才界面
    private dfControl _closeControl;//关闭界面
    private dfSprite _caiIcon;//传才ICON
    private dfButton _ensureControl;//确认按钮
    private dfControl _plusCaiControl;//增加使用数量
    private dfControl _minusCaiControl;//减少使用数量

    private dfRichTextLabel _tipLabel;//界面顶部提示语
    private dfRichTextLabel _caiCountLabel;//拥有传才数量提示语
    private dfRichTextLabel _leftTimeLabel;//剩余时间提示语
    private dfLabel _useCaiCountLabel;//使用传才数量
    private dfLabel _canGetTip;//可以招募提示语

    public void Init(GameObject parent)
    {
        // Each button's Tag holds its 0-based slot index, so the one shared click handler knows
        // which slot was pressed.
        for (int i = 1; i <= 3;i++ )
        {
            string path = "RecruitSlots/Slot" + i + "/Board/Sprite/Cai";
            Transform pTran = parent.transform.Find(path);
            dfButton control = pTran.GetComponent<dfButton>();
            control.Click += ClickCaiEventHandler;
            control.Tag = i-1;
            _caiControlList.Add(control);

            path = "RecruitSlots/Slot" + i + "/Board/Sprite/GetCai1";
            Transform pTran3 = parent.transform.Find(path);
            dfControl control3 = pTran3.GetComponent<dfControl>();
            _caiEffectList2.Add(control3);

            //特效动画
            dfTweenGroup tweenGroup = (dfTweenGroup)pTran3.Find("Bkg").GetComponent<dfTweenGroup>();
            _caiEffectGroupList.Add(tweenGroup);

            path = "RecruitSlots/Slot" + i + "/Board/Sprite/CaiBkg";
            Transform pTran4 = parent.transform.Find(path);
            dfControl control4 = pTran4.GetComponent<dfControl>();
            _caiEffectList3.Add(control4);
        }
    }

    private void Start()
    {
        // Handles the reply to the request that EnsureEventHandler sends; OnDestroy removes this
        // same registration.
        MsgHandler.RegistRequestFun(eMsgRequestType.MC_REP_DECREASE_TIME, RecvGetDecreaseTime);//传才处理返回
    }

    /// <summary>
    /// 英雄传才更新
    /// </summary>
    /// <param name="index"></param>
    /// <param name="status"></param>
    /// <param name="typeID"></param>
    /// <param name="freeLeftSecs">等于0说明不是九馆募兵</param>
    public void SetSlotStatus(int index, bool status, int typeID, long freeLeftSecs)
    {
        // A slot with no countdown (freeLeftSecs of 0) falls through and is hidden, and so is a
        // recruitable slot whose matching item count is zero.
        if (index < _caiControlList.Count && freeLeftSecs > 0)
        {
            _yingxiongDict[index] = typeID;
            if (status)//可招募
            {
                dfButton cai = _caiControlList[index];
                // The count goes through the hero's quality, so an unknown hero or a quality
                // outside _caiConfig gives 0 and the slot is hidden.
                int typeCount = GetCaiCount(typeID);
                if (typeCount > 0)
                {
                    cai.IsVisible = true;
                    int heroQuality = GetHeroQuality(typeID);
                    // Sprite names are built from the quality number; for example, quality 3 gives
                    // cai3_1 and cai3_2.
                    cai.BackgroundSprite = "cai" + heroQuality + "_1";
                    cai.PressedSprite = "cai" + heroQuality + "_2";
                    // Kept per slot; the clicked slot's value is copied into _freeLeftSecs
                    // before the dialog opens.
                    _freeLeftSecsDict[index] = freeLeftSecs;

                    _caiEffectList2[index].IsVisible = true;//传才的特效
                    _caiEffectList3[index].IsVisible = true;//传才的背景
                    _caiEffectGroupList[index].Play();//传才的背景动画
                    // Returning here skips the hiding below; every other path ends with all three
                    // slot controls hidden.
                    return;
                }
            }
        }

        _caiEffectList3[index].IsVisible = false;
        _caiEffectList2[index].IsVisible = false;
        _caiControlList[index].IsVisible = false;
    }

    void OnDestroy()
    {
        // Detaches every slot button, then the network reply, then the dialog's four handlers if
        // the dialog is still open.
        for (int i = 0; i < _caiControlList.Count;i++ )
        {
            _caiControlList[i].Click -= ClickCaiEventHandler;
        }

        MsgHandler.UnRegistRequestFun(eMsgRequestType.MC_REP_DECREASE_TIME, RecvGetDecreaseTime);

        UnResisterControlEventHandler();
    }

    //点击传才回调
    private void ClickCaiEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The handler does nothing for a slot that SetSlotStatus never recorded, or whose hero
        // quality has no item. Otherwise it stores the quality, item ID, hours per item, slot and
        // seconds that the dialog reads, and then builds the dialog.
        int orderIndex = (int)control.Tag;
        if (_yingxiongDict.ContainsKey(orderIndex))
        {
            int typeID = _yingxiongDict[orderIndex];
            int quality = GetHeroQuality(typeID);
            if (_caiConfig.ContainsKey(quality))
            {
                _currentChooseCai = _caiConfig[quality];
                _currentCaiQuality = quality;
                _perReduceHour = _caiTimeConfig[_currentCaiQuality];
                _currentClickOrder = orderIndex;
                // TryGetValue sets _freeLeftSecs to 0 when the slot was never stored, and the
                // dialog then opens with zero hours left.
                _freeLeftSecsDict.TryGetValue(orderIndex, out _freeLeftSecs);
                CreateCaiPanel();
            }
        }
    }

    //创建使用传才的界面
    private void CreateCaiPanel()
    {
        // Each opening starts at one item. With 30000 seconds left, _initLeftHours is 30000/3600 =
        // 8 (integer division drops the other 1200 seconds). At 12 hours per item, _leftHours
        // becomes max(0, 8 - 12) = 0.
        _useCaiCount = 1;
        _initLeftHours = (int)_freeLeftSecs / 3600;
        _leftHours = Mathf.Max(0, _initLeftHours - _perReduceHour * _useCaiCount);

        //传才界面
        _caiPanel = CommonUtil.GetDfControl("UIPanel/ChuanCai/JiuGuanChuanCai");
        Transform pTran = _caiPanel.transform;
        
        //关闭界面
        _closeControl = pTran.Find("Bkg/Close").GetComponent<dfControl>();
        _closeControl.Click += closeCaiPanelHandler;

        _tipLabel = (dfRichTextLabel)pTran.Find("Bkg/Tip").GetComponent<dfRichTextLabel>();
        _caiCountLabel = (dfRichTextLabel)pTran.Find("Bkg/Bkg2/Tip2").GetComponent<dfRichTextLabel>();

        // The owned count is read only here and is not refreshed while the dialog stays open.
        _totalCaiCount = GameData.GetItemCountByType(_currentChooseCai);//显示拥有传才数
        StringBuilder sb1 = new StringBuilder();
        _caiCountLabel.Text = sb1.AppendFormat(StrDict.GetStr("chuancai3"), _totalCaiCount).ToString();

        //Icon框
        _caiIcon = (dfSprite)pTran.Find("Bkg/Bkg2/IconBkg/Sprite").GetComponent<dfSprite>();//Icon框
        CommonUtil.SetIcon(_caiIcon, 5, _currentChooseCai, false);

        _useCaiCountLabel = (dfLabel)pTran.Find("Bkg/Bkg2/InputBkg/Input/Count").GetComponent<dfLabel>();//使用传才数量
        
        _leftTimeLabel = (dfRichTextLabel)pTran.Find("Bkg/Bkg2/Tip4").GetComponent<dfRichTextLabel>();//剩余时间
        _canGetTip = (dfLabel)pTran.Find("Bkg/Bkg2/Tip5").GetComponent<dfLabel>();//可以招募提示
        
        //确认按钮
        _ensureControl = (dfButton)pTran.Find("Bkg/Ensure").GetComponent<dfButton>();
        _ensureControl.Click += EnsureEventHandler;

        //减少使用传才数
        _minusCaiControl = pTran.Find("Bkg/Bkg2/InputBkg/Minus").GetComponent<dfControl>();
        // Each Tag holds the step, -1 or +1, that ChangeCaiCountEventHandler adds to the count.
        _minusCaiControl.Tag = -1;
        _minusCaiControl.Click += ChangeCaiCountEventHandler;

        //增加使用传才数
        _plusCaiControl = pTran.Find("Bkg/Bkg2/InputBkg/Plus").GetComponent<dfControl>();
        _plusCaiControl.Tag = 1;
        _plusCaiControl.Click += ChangeCaiCountEventHandler;

        // Both calls work from the same current count and hours: the first fills the labels, the
        // second enables or greys the buttons.
        SetTipByCount();
        CheckCaiCountStatus();//设置按钮的状态
    }

    //数量改变了相关控件的值
    private void SetTipByCount()
    {
        // Refreshes the count field and the top tip, which shows the total hours removed (hours
        // per item times count). It then shows either the remaining-hours label or, once no whole
        // hour is left, the can-recruit tip. Nothing changes when the current quality has no time
        // entry.
        string caiName = CommonUtil.GetObjectName((int)eItemTypeEntity.eIT_XUNYUBAO, _currentChooseCai);
        if (_caiTimeConfig.ContainsKey(_currentCaiQuality))
        {
            _useCaiCountLabel.Text = _useCaiCount.ToString(); ;//使用传才数量

            StringBuilder sb = new StringBuilder();
            _tipLabel.Text = sb.AppendFormat(StrDict.GetStr("chuancai2"), caiName, _perReduceHour * _useCaiCount).ToString();//界面顶部提示语

            StringBuilder sb2 = new StringBuilder();
            // At zero hours the remaining-time label is hidden, and the confirm button shows the
            // recruit text instead of the plain confirm text.
            if (_leftHours <= 0)
            {
                _leftTimeLabel.IsVisible = false;
                _canGetTip.IsVisible = true;
                _ensureControl.Text = StrDict.GetStr("jiuguan_zhaomu");
            }
            else
            {
                _leftTimeLabel.IsVisible = true;
                _canGetTip.IsVisible = false;
                _leftTimeLabel.Text = sb2.AppendFormat(StrDict.GetStr("chuancai5"), _leftHours).ToString();//剩余时间
                _ensureControl.Text = StrDict.GetStr("sure");
            }
        }
    }

    //注销控件回调
    private void UnResisterControlEventHandler()
    {
        // The four controls are assigned together when the dialog opens, so a non-null panel means
        // all of them are set.
        if (null != _caiPanel)
        {
            _closeControl.Click -= closeCaiPanelHandler;
            _ensureControl.Click -= EnsureEventHandler;
            _plusCaiControl.Click -= ChangeCaiCountEventHandler;
            _minusCaiControl.Click -= ChangeCaiCountEventHandler;
        }
    }

    //关闭界面
    private void closeCaiPanelHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Handlers are removed first and then the dialog object is destroyed. Clearing the field
        // keeps later cleanup in OnDestroy or the reply handler from touching the destroyed
        // controls.
        UnResisterControlEventHandler();
        Destroy(_caiPanel.gameObject);
        _caiPanel = null;
    }

    //点击确认按钮
    private void EnsureEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Sends the chosen item type, the 1-based slot and the count, and shows a waiting overlay.
        // The dialog stays open until RecvGetDecreaseTime closes it.
        Dictionary<string, object> paramMap = new Dictionary<string, object>();
        paramMap.Add("type_id", _currentChooseCai);
        paramMap.Add("order", _currentClickOrder+1);//1,2,3
        paramMap.Add("count", _useCaiCount);
        Network.SendCommonMsg(eMsgEventID.TEAM_BUILD_DECREASE_TIME, paramMap);

        WaitUIHandle.Start(20, "wait_server_tip_default"); //需要等待服务端消息再关闭界面
    }

    //接收处理消息
    void RecvGetDecreaseTime(Dictionary<string, object> msg)
    {
        // Runs on every MC_REP_DECREASE_TIME reply; the dialog may already be closed.
        UnResisterControlEventHandler();
        if (null != _caiPanel)
        {
            Destroy(_caiPanel.gameObject);
            _caiPanel = null;
        }
        // Stops the waiting overlay started by EnsureEventHandler before handing the reply on.
        WaitUIHandle.Stop(false);
        GetChuanCai.GetNewChuanCai(msg);
    }

    //改变使用传才数量回调
    private void ChangeCaiCountEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Adds the button's Tag to the count and recomputes the hours from the starting hours. For
        // example, with 20 starting hours at 8 per item, count 2 gives max(0, 20 - 16) = 4 and
        // count 3 gives 0, which disables plus.
        if (_leftHours >= 0)
        {
            int count = (int)control.Tag;
            _useCaiCount += count;
            _leftHours = Mathf.Max(0, _initLeftHours - _perReduceHour * _useCaiCount);
            SetTipByCount();
            CheckCaiCountStatus();
        }
    }

    //检查是否按钮是否可以点击
    private void CheckCaiCountStatus()
    {
        // Minus is disabled at one item, so the count never falls below 1. Plus is disabled once
        // no whole hour is left or the count reaches the owned total, so it starts disabled when
        // only one item is owned.
        if (_useCaiCount <= 1)
        {
            _minusCaiControl.Disable();
            _minusCaiControl.IsGray = true;
        }
        else
        {
            _minusCaiControl.Enable();
            _minusCaiControl.IsGray = false;
        }

        // 剩余时间不满1小时，不能再加 或者拥有传才数够了
        if (_leftHours <= 0 || _useCaiCount >=_totalCaiCount)
        {
            _plusCaiControl.Disable();
            _plusCaiControl.IsGray = true;
        }
        else
        {
            _plusCaiControl.Enable();
            _plusCaiControl.IsGray = false;
        }
    }

    //获取英雄的品质
    private int GetHeroQuality(int typeID)
    {
        // Returns 0 when no config exists for the type ID.
        CortegeConfig cortege = CortegeProperty.GetCortegeConfig(typeID);
        if (null != cortege)
        {
            return cortege.quality;
        }
        return 0;
    }

    //获取传才的数量
    private int GetCaiCount(int typeID)
    {
        int caiCount = 0;
        int quality = GetHeroQuality(typeID);//获取英雄的品质
        if (_caiConfig.ContainsKey(quality))
        {
            // The item ID comes from the hero's quality through _caiConfig; a quality with no
            // entry leaves the count at 0.
            int caiid = _caiConfig[quality];//品质对应的传才类型ID
            caiCount = GameData.GetItemCountByType(caiid);//传才拥有量
        }
        return caiCount;
    }
}
