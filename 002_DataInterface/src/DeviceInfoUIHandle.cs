/*
 * Implements a hidden device-info panel. Awake finds the close mask and four hidden buttons by
 * path, tags each with its eCtlTags value, routes their clicks to CtlClickHandler and hides the
 * info panel. Tapping Secret1 to Secret4 in order makes ShowSecret call Init, which fills the
 * labels with advert IDs, platform, stored activate counters, OS and model, and then shows the
 * panel. Tapping the mask hides it again. Create loads the prefab and attaches this handler, and
 * OnDestroy removes the click handlers that Awake added.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeviceInfoUIHandle : MonoBehaviour 
{
    /// <summary>
    /// The values double as bit positions: Secret1 to Secret4 sit at 1 to 4, ShowSecret subtracts
    /// one to get bits 0 to 3, and Close must stay 0 for that to hold.
    /// </summary>
    enum eCtlTags 
    {
        Close,
        Secret1,
        Secret2,
        Secret3,
        Secret4,
    }

    public dfControl btnClose;
    public dfCheckbox cbxSound;
    public dfCheckbox cbxMusic;

    private dfControl _pnlSecretInfo;
    private dfLabel _lblCenter;
    private dfLabel _lblIdfa;
    private dfLabel _lblMac;
    private dfLabel _lblAdChannel;
    private dfLabel _lblAdId;
    private dfLabel _lblNet;
    private dfLabel _lblModel;
    private dfLabel _lblOsv;
    /// <summary>
    /// Bit mask of the secret buttons tapped in order so far; bit n stands for Secret(n+1), and 15
    /// means all four.
    /// </summary>
    private int _secretFlag = 0;

    /// <summary>
    /// Every control that got a Click subscription, kept so OnDestroy can remove exactly those.
    /// </summary>
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();
    private static readonly string _copyRight = "Copyright© 2015 Garsatec Game, All rights reserved."; 
    void Awake()
    {
        AdvertTool.InitAdertIds();

        var ctlDict = new Dictionary<eCtlTags, string>();
        ctlDict.Add(eCtlTags.Close, "SecretPanel/InfoPanel/Mask");
        ctlDict.Add(eCtlTags.Secret1, "SecretPanel/Secret1");
        ctlDict.Add(eCtlTags.Secret2, "SecretPanel/Secret2");
        ctlDict.Add(eCtlTags.Secret3, "SecretPanel/Secret3");
        ctlDict.Add(eCtlTags.Secret4, "SecretPanel/Secret4");

        var rootGo = gameObject;
        foreach (var kvp in ctlDict)
        {
            var tag = kvp.Key;
            var ctl = rootGo.FindCtl(kvp.Value) as dfControl;
            // The enum is stored in Tag so CtlClickHandler can cast it back and tell the controls
            // apart.
            ctl.Tag = tag;
            ctl.Click += CtlClickHandler;
            // Only the secret buttons have their click sound turned off, and the cast assumes they
            // are dfButtons; any other control type here would throw.
            if (eCtlTags.Secret1 <= tag && tag <= eCtlTags.Secret4)
            {
                var btn = ctl as dfButton;
                btn.AudioEnable = false;
            }

            _clickCtls.Add(tag, ctl);
        }

        // The panel starts hidden and appears only after the full secret sequence.
        _pnlSecretInfo = rootGo.FindCtl("SecretPanel/InfoPanel") as dfControl;
        _pnlSecretInfo.SetVisible(false);
        var pnlInfo = _pnlSecretInfo.gameObject;
        _lblCenter = pnlInfo.FindCtl("Center") as dfLabel;

        var pnlRight = pnlInfo.FindGo("RightPanel");
        _lblIdfa = pnlRight.FindCtl("Idfa") as dfLabel;
        _lblMac = pnlRight.FindCtl("Mac") as dfLabel;
        _lblAdChannel = pnlRight.FindCtl("AdChannel") as dfLabel;
        _lblAdId = pnlRight.FindCtl("AdId") as dfLabel;
        _lblNet = pnlRight.FindCtl("Net") as dfLabel;
        _lblModel = pnlRight.FindCtl("Model") as dfLabel;
        _lblOsv = pnlRight.FindCtl("Osv") as dfLabel;

        _lblCenter.SetText(_copyRight);
    }

    // Use this for initialization
    void Init()
    {
        _lblMac.SetText(AdvertTool.ActivateArgs.Mac);
        _lblIdfa.SetText(AdvertTool.ActivateArgs.Idfa);
        var adCh = AdvertTool.ActivateArgs.AdChannel;
        _lblAdChannel.SetText(string.Format("adch={0}, adid={1}", adCh, AdvertTool.ActivateArgs.AdId));
        var ptf = (PlatformType)ThirdPartyAPI.platformFlag;
        // Shows the platform flag both as its number and as its enum name.
        _lblAdId.SetText(string.Format("pfty={0}, pfid={1}", (int)ptf, ptf));
        // Both counters read as 0 when their PlayerPrefs key has never been written.
        int res = 0;
        int req = 0;
        if (PlayerPrefs.HasKey("activate_key_res__201504161501"))
        {
            res = PlayerPrefs.GetInt("activate_key_res__201504161501");
        }
        if (PlayerPrefs.HasKey("activate_key_req__201504161501"))
        {
            req = PlayerPrefs.GetInt("activate_key_req__201504161501");
        }
        _lblNet.SetText(string.Format("{0}, {1}, res={2}, req={3}", AdvertTool.ActivateArgs.Ip, AdvertTool.ActivateArgs.Net, res, req));
        _lblOsv.SetText(SystemInfo.operatingSystem);
        _lblModel.SetText(AdvertTool.ActivateArgs.Model);
    }

    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Close:
                {
                    _pnlSecretInfo.SetVisible(false);
                    break;
                }
            case eCtlTags.Secret1:
            case eCtlTags.Secret2:
            case eCtlTags.Secret3:
            case eCtlTags.Secret4:
                {
                    ShowSecret(tag);
                    break;
                }
            default:
                break;
        }
    }

    void OnDestroy()
    {
        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    /// <summary>
    /// 析构
    /// </summary>
    void Clear()
    {
        gameObject.Destroy();
    }

    private void ShowSecret(eCtlTags tag)
    {
        // Secret1 maps to bit 0 and Secret4 to bit 3. A tap counts only if exactly the earlier
        // bits are set: Secret3 (idx 2) needs the flag to be exactly 3.
        var idx = (int)tag - 1;
        if (_secretFlag != ((1 << idx) - 1)) 
        {
            _secretFlag = 0;
            _pnlSecretInfo.SetVisible(false);
            if (0 == idx)
            {
                _secretFlag |= (1 << idx);
            }
            return;
        }
        _secretFlag |= (1 << idx);
        // max4 is 4, so the target mask is 15. After Secret1, 2, 3 and 4 the flag goes 1, 3, 7,
        // 15, and then the panel is filled and shown.
        var max4 = eCtlTags.Secret4 - eCtlTags.Close;
        if (_secretFlag == ((1 << (int)max4) - 1)) 
        {
            Init();
            _pnlSecretInfo.SetVisible(true);
        }
    }

    /// <summary>
    /// Uses the dfGUIManager on rootGo as the parent when there is one, otherwise rootGo's own
    /// dfControl. Adding the component runs Awake on an active object, and that wires up the new
    /// instance.
    /// </summary>
    public static void Create(GameObject rootGo)
    {
        dfControl prefab;
        var guiMgr = rootGo.GetComponent<dfGUIManager>();
        if (null != guiMgr)
        {
            prefab = guiMgr.AddPrefabConcentric("UIPanel/LoginUI/DeviceInfo");
        }
        else
        {
            var rootCtl = rootGo.GetdfControl();
            prefab = rootCtl.AddPrefabConcentric("UIPanel/LoginUI/DeviceInfo");
        }

        prefab.AddComponent<DeviceInfoUIHandle>();
    }

}
