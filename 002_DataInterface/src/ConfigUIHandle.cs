/*
 * Runs the settings panel. Awake finds close, return-to-login, sound and music controls plus four
 * secret buttons by path and tags them with eCtlTags. It hooks the checkboxes to
 * PropertyChangedHandler and everything else to CtlClickHandler. The checkboxes start from
 * AudioController's current effect and music state and switch that state when toggled. Awake also
 * fills a hidden info panel with AdvertTool.ActivateArgs values, ThirdPartyAPI.platformFlag and
 * two PlayerPrefs counters. ShowSecret reveals that panel and sets ChargeUIHandle.IsOpen only
 * after the secret buttons are pressed in order.
 */
using UnityEngine;


using System.Collections.Generic;



public class ConfigUIHandle : MonoBehaviour
{
    public dfControl btnClose;
    public dfCheckbox cbxSound;
    public dfCheckbox cbxMusic;

    /// <summary>
    /// 点击后打开秘密窗体  开启充值按钮
    /// </summary>
    dfControl _pnlSecretInfo = null;
    dfLabel _lblCenter = null;
    dfLabel _lblIdfa = null;
    dfLabel _lblMac = null;
    dfLabel _lblAdChannel = null;
    dfLabel _lblAdId = null;
    dfLabel _lblNet = null;
    dfLabel _lblModel = null;
    static readonly string _copyRight = "Copyright© 2015 Garsatec Game, All rights reserved.";
    /// <summary>
    /// Bit n is set once secret button n+1 has been pressed in sequence; a value of 15 means all
    /// four have been pressed.
    /// </summary>
    int _secretFlag = 0;

    Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    void Awake()
    {
        Dictionary<eCtlTags, string> clickCtlPaths = new Dictionary<eCtlTags, string>
        {
            {eCtlTags.Close,        "ConfigPanel/CloseButton"},
            {eCtlTags.ReturnLogin,  "ConfigPanel/ReturnLoginButton"},
            {eCtlTags.Sound,        "ConfigPanel/SoundPanel/CheckBox"},
            {eCtlTags.Music,        "ConfigPanel/MusicPanel/CheckBox"},
            {eCtlTags.Secret1,      "SecretPanel/Secret1"},
            {eCtlTags.Secret2,      "SecretPanel/Secret2"},
            {eCtlTags.Secret3,      "SecretPanel/Secret3"},
            {eCtlTags.Secret4,      "SecretPanel/Secret4"},
        };

        var go = this.gameObject;
        foreach (var kv in clickCtlPaths)
        {
            var tag = kv.Key;
            var ctl = go.FindCtl(kv.Value);
            ctl.Tag = tag;
            // Checkboxes are picked out by exact runtime type and get CheckChanged instead of
            // Click.
            if (ctl.GetType() == typeof(dfCheckbox))
            {
                var cbx = ctl as dfCheckbox;
                // AudioEnable is off while IsChecked is synced from AudioController and turned
                // back on afterwards. The handler is attached only after syncing, so setting the
                // initial value does not call PropertyChangedHandler.
                cbx.AudioEnable = false;
                if (tag == eCtlTags.Sound)
                {
                    cbx.IsChecked = AudioController.EffectOn;
                }
                else if (tag == eCtlTags.Music)
                {
                    cbx.IsChecked = AudioController.MusicOn;
                }
                cbx.CheckChanged += PropertyChangedHandler;
                cbx.AudioEnable = true;
            }
            else
            {
                ctl.Click += CtlClickHandler;
                // This relies on Secret1 through Secret4 being consecutive in eCtlTags. Those
                // controls must be dfButton for AudioEnable to be turned off.
                if ((int)eCtlTags.Secret1 <= (int)tag && (int)eCtlTags.Secret4 >= (int)tag)
                {
                    var btn = ctl as dfButton;
                    btn.AudioEnable = false;
                }
            }
            _clickCtls.Add(tag, ctl);
        }

        cbxSound = _clickCtls[eCtlTags.Sound] as dfCheckbox;
        cbxMusic = _clickCtls[eCtlTags.Music] as dfCheckbox;

        _pnlSecretInfo = go.FindCtl("SecretPanel/InfoPanel");
        go = _pnlSecretInfo.gameObject;
        _lblCenter = go.FindCtl("Center") as dfLabel; ;

        go = go.FindGo("RightPanel");
        _lblIdfa = go.FindCtl("Idfa") as dfLabel;
        _lblMac = go.FindCtl("Mac") as dfLabel;
        _lblAdChannel = go.FindCtl("AdChannel") as dfLabel;
        _lblAdId = go.FindCtl("AdId") as dfLabel;
        _lblNet = go.FindCtl("Net") as dfLabel;
        _lblModel = go.FindCtl("Model") as dfLabel;

        _lblCenter.SetText(_copyRight);
        _lblMac.SetText(AdvertTool.ActivateArgs.Mac);
        // Hyphens in the Idfa are shown as spaces.
        _lblIdfa.SetText(AdvertTool.ActivateArgs.Idfa.Replace("-", " "));
        var adch = AdvertTool.ActivateArgs.AdChannel;
        _lblAdChannel.SetText(string.Format("adch={0}, adid={1}", adch, AdvertTool.ActivateArgs.AdId));
        _lblAdId.SetText(string.Format("{0}, pfid={1}", AdvertTool.ActivateArgs.Ip, ThirdPartyAPI.platformFlag));

        // Each counter shows 0 when its PlayerPrefs key is missing.
        var res = 0;
        var req = 0;
        if (PlayerPrefs.HasKey("activate_key_res__201504161501"))
        {
            res = PlayerPrefs.GetInt("activate_key_res__201504161501");
        }
        if (PlayerPrefs.HasKey("activate_key_req__201504161501"))
        {
            req = PlayerPrefs.GetInt("activate_key_req__201504161501");
        }
        _lblNet.SetText(string.Format("{0}, res={1}, req={2}", AdvertTool.ActivateArgs.Net, res, req));
        _lblModel.SetText(AdvertTool.ActivateArgs.Model);
    }

    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Close:
                this.Clear();
                break;
            case eCtlTags.ReturnLogin:
                MainUIHandle.ReturnToLoginUI();
                break;
            case eCtlTags.Secret1:
            case eCtlTags.Secret2:
            case eCtlTags.Secret3:
            case eCtlTags.Secret4:
                ShowSecret(tag);
                break;
        }
    }

    void PropertyChangedHandler(dfControl ctl, bool value)
    {
        var tag = (eCtlTags)ctl.Tag;
        Print.P("PropertyChangedHandler", tag);
        switch (tag)
        {
            case eCtlTags.Sound:
                AudioController.TurnOnOffEffect(value);
                break;
            case eCtlTags.Music:
                AudioController.TurnOnOffMusic(value);
                break;
        }
    }

    void OnDestroy()
    {
        // Click is removed from every control, including checkboxes that never received it;
        // removing a handler that was not added has no effect.
        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
            if (ctl.GetType() == typeof(dfCheckbox))
            {
                (ctl as dfCheckbox).CheckChanged -= PropertyChangedHandler;
            }
        }
    }

    void Clear()
    {
        this.gameObject.Destroy(false);
    }

    /// <summary>
    /// A button's bit is accepted only when exactly the lower bits are already set; any other press
    /// clears the flag and hides the panel. Example: Secret1 needs 0 and makes 1, Secret2 needs 1
    /// and makes 3, Secret3 needs 3 and makes 7, and Secret4 needs 7 and makes 15. goal is 1
    /// &lt;&lt; 4 = 16, so a flag of 15 shows the panel. Any secret press after that fails the
    /// check and hides the panel again.
    /// </summary>
    private void ShowSecret(eCtlTags tag)
    {
        var bit = (int)tag - (int)eCtlTags.Secret1;
        if (this._secretFlag != (1 << bit) - 1)
        {
            this._secretFlag = 0;
            _pnlSecretInfo.SetVisible(false);
            return;
        }

        this._secretFlag |= 1 << bit;
        var goal = 1 << ((int)eCtlTags.Secret4 - (int)eCtlTags.Secret1 + 1);

        if (this._secretFlag == goal - 1)
        {
            _pnlSecretInfo.SetVisible(true);
            ChargeUIHandle.IsOpen = true;
        }

    }

    #region old...
    /// <summary>
    /// Logs, then destroys the panel the same way Clear does.
    /// </summary>
    public void BtnCloseClickHandler()
    {
        Print.P("########### Config panel is closed");
        this.gameObject.Destroy(false);
    }

    public void CbxSoundClickHandler()
    {

    }

    public void CbxMusicClickHandler()
    {

    }

    void Init()
    {
        cbxSound.IsChecked = AudioController.EffectOn;
        cbxMusic.IsChecked = AudioController.MusicOn;
    }

    public void OnReturnLogin(dfControl control, dfMouseEventArgs mouseEvent)
    {
    }

    #endregion

    /// <summary>
    /// Instantiates the settings prefab at the origin under rootGo's control and attaches this
    /// handler.
    /// </summary>
    public static void Create(GameObject rootGo)
    {
        var rootCtl = rootGo.GetdfControl();
        var ctl = rootCtl.AddPrefabWithPosition("UIPanel/MainUI/MAIN_ConfigRootPanel", new Vector3(0, 0, 0));
        var handler = ctl.AddComponent<ConfigUIHandle>();
    }

    /// <summary>
    /// Order matters here: Secret1 to Secret4 must stay consecutive and ascending for the range
    /// check in Awake and the bit math in ShowSecret.
    /// </summary>
    enum eCtlTags
    {
        Close,
        ReturnLogin,
        Sound,
        Music,
        Secret1,
        Secret2,
        Secret3,
        Secret4,
    }
}
