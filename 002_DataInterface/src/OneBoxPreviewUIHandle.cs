/*
 * Preview cell for one prize entry. Create adds the cell prefab to scp, and Init reads object_type
 * and attach_type from the JObject, then sets the icon, the name and, for some types, the
 * DebrisIcon sprite. Clicking the icon shows details for the same type pair.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

internal class OneBoxPreviewUIHandle : MonoBehaviour
{
    public dfSprite IconSprite;
    public dfLabel NameLabel;
    public dfSprite DebrisIcon;
    public JObject prize;
    public int objectType;
    public int attachType;
    public dfControl MainPanel;

    public static OneBoxPreviewUIHandle Create(dfControl rootPanel, dfControl scp, JObject prize)
    {
        var mainPanel = scp.AddPrefab("UIPanel/Family/Common/oneFamilystagePanel");
        var go = mainPanel.AddComponent<OneBoxPreviewUIHandle>();
        go.MainPanel = mainPanel;
        go.prize = prize;
        go.Init();
        return go;
    }

    public void Init()
    {
        FindControls();
        IconSprite.Click += OnQuery;
        // The explicit int casts throw if either key is missing or not numeric, so prize must
        // carry both.
        objectType = (int) prize["object_type"];
        attachType = (int) prize["attach_type"];

        CommonUtil.SetIcon(IconSprite, objectType, attachType);
        NameLabel.Text = CommonUtil.GetObjectName(objectType, attachType);
        // Only object types 17 and 10 show DebrisIcon; it is never hidden here, so for other types
        // the prefab's own setting applies.
        if (objectType == 17 ||
            objectType == 10)
        {
            DebrisIcon.IsVisible = true;
        }
    }

    private void OnDestroy()
    {
        IconSprite.Click -= OnQuery;
    }

    private void OnQuery(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.ShowInfo(objectType, attachType);
    }

    public void FindControls()
    {
        IconSprite = MainPanel.Find("IconSprite") as dfSprite;
        NameLabel = MainPanel.Find("IconName") as dfLabel;
        DebrisIcon = MainPanel.Find("DebrisIcon") as dfSprite;
    }
}
