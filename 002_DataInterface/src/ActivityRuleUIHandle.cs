/*
 * Opens one description panel that shows a localized title and body text, and runs an optional
 * callback when the panel closes. Create attaches the panel prefab under a given parent, and
 * CreateNotParent gets it through CommonUtil.GetDfControl. Both ask ResourceManager to attach this
 * component with InitData arguments, then record the panel in static RootPanel and set IsCreated.
 * While IsCreated is true, further calls do nothing. Start fills the labels and wires the close
 * and back buttons; either button destroys the panel. OnDestroy clears the shared statics, which
 * allows the next Create call to open a panel again.
 */
using UnityEngine;

public class ActivityRuleUIHandle : MonoBehaviour
{
    public static string ShowTitle;
    public static string ShowContent;
    public static dfControl RootPanel;
    public static bool IsCreated = false;
    public static void Create(GameObject parent, string showTitle, string showContent, Callback cb = null)
    {
        if (IsCreated)
        {
            return;
        }
        
        dfControl play = parent.GetComponent<dfControl>();
        var rulepanel = play.AddPrefabConcentric( "UIPanel/CommonPanel/DesPanel");
        ResourceManager.Instance.LoadScript(rulepanel.gameObject, "ActivityRuleUIHandle", "InitData", new object[] { showTitle, showContent, cb });
        RootPanel = rulepanel.GetComponent<dfControl>();
        IsCreated = true;
    }
    public static void CreateNotParent(string showTitle, string showContent, Callback cb = null)
    {
        if (IsCreated)
        {
            return;
        }
        dfControl play  = CommonUtil.GetDfControl("UIPanel/CommonPanel/DesPanel");
        ResourceManager.Instance.LoadScript(play.gameObject, "ActivityRuleUIHandle", "InitData", new object[] { showTitle, showContent, cb });
        RootPanel = play.GetComponent<dfControl>();
        IsCreated = true;
    }
    public void InitData(string showTitle, string showContent, Callback cb)
    {
        // The text keys go into static fields, not instance fields. Start reads them from there,
        // so the values from the most recent InitData call are the ones shown.
        ShowTitle = showTitle;
        ShowContent = showContent;
        this.cb = cb;
    }
    void Start()
    {
        var title = RootPanel.gameObject.FindCtl("DesPanelBack/TitleLabel") as dfLabel;
        title.Text = StrDict.GetStr(ShowTitle);
        var content = RootPanel.gameObject.FindCtl("DesPanelBack/ScrollPanel/TipInfo") as dfRichTextLabel;
        // Auto height is turned off first so the label starts at the scroll area's height. It is
        // turned back on after the text is set, so the label then sizes itself to the content.
        content.AutoHeight = false;
        content.Height = content.Parent.Height;
        content.Text = StrDict.GetStr(ShowContent);
        content.AutoHeight = true;
        CloseButton = RootPanel.gameObject.FindCtl("DesPanelBack/CloseButton");
        BackButton = RootPanel.Find("BackButton");
        CloseButton.Click += OnClose;
        BackButton.Click += OnClose;
    }

    void OnDestroy()
    {
        CloseButton.Click -= OnClose;
        BackButton.Click -= OnClose;
        // These statics are reset so that a later Create or CreateNotParent call is no longer
        // blocked by the IsCreated guard.
        RootPanel = null;
        CloseButton = null;
        BackButton = null;
        IsCreated = false;
        // The callback runs after the reset, so code it calls can open a new panel.
        if (cb != null)
        {
            cb();
        }
    }

    void OnClose(dfControl control, dfMouseEventArgs args)
    {
        Destroy(this.gameObject);
    }
    private dfControl CloseButton;
    private dfControl BackButton;
    public Callback cb;
}
