/*
 * Shows a confirm dialog before a resolve or talisman upgrade that would use up items meeting the
 * listed quality or type conditions. The public static creators filter the given items into a
 * bracketed name list and return false, showing nothing, when no item qualifies. Otherwise the
 * private Create builds the panel prefab, attaches this component, keeps it in a weak static
 * reference and calls Init to fill the text. Awake wires both buttons to one handler that tells
 * them apart by Tag. Either button closes the panel, and confirm then passes the send call on
 * according to the entry type stored by Init.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

/// <summary>
/// 熔炼/炼星二次验证界面
/// </summary>
public class ResolveConfirmUIHandle : MonoBehaviour
{
    /// <summary>
    /// Each value is stored in its button's Tag so the shared click handler can cast it back and
    /// branch.
    /// </summary>
    private enum eCtlTags
    {
        Cancel,
        Confirm,
    }

    /// <summary>
    /// Picks both the text key in tipFormats and which handler gets the send call on confirm.
    /// </summary>
    private enum eEnterType
    {
        Resolve,
        Talisman,
    }

    //入口类型
    private eEnterType _enterType;
    //操作控件
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();
    //文本格式
    private Dictionary<eEnterType, string> tipFormats = new Dictionary<eEnterType, string>()
    {
        { eEnterType.Resolve, "lianhun_resolve_confirm"},
        { eEnterType.Talisman, "talisman_upgrade_confirm" },
    };


    #region Behavior Handle
    void Awake()
    {
        // Paths are relative to this panel; the found control is used with no null check, so a
        // missing child fails inside this loop.
        Dictionary<eCtlTags, string> ctlPathList = new Dictionary<eCtlTags, string>()
        {
            { eCtlTags.Cancel, "Sliced Sprite/cancel_Button" },
            { eCtlTags.Confirm, "Sliced Sprite/confirm_Button" },
        };

        GameObject srcGo = gameObject;
        foreach (var kv in ctlPathList)
        {
            eCtlTags tagKey = kv.Key;
            string ctlPath = kv.Value;

            dfControl ctlObj = srcGo.FindCtl(ctlPath);
            // The Tag must be set, because CtlClickHandler casts it straight to eCtlTags.
            ctlObj.Tag = tagKey;
            ctlObj.Click += CtlClickHandler;
            // Dictionary.Add throws on a repeated key, so each tag appears once; OnDestroy walks
            // these values to unhook the handler.
            _clickCtls.Add(tagKey, ctlObj);
        }
    }
    #endregion

    /// <summary>
    /// Called by Create right after AddComponent, by which time Unity has run Awake. The Resolve
    /// type keeps the prefab's title; other types overwrite it with the given text as is.
    /// </summary>
    private void Init(string itemNames, string typeName, eEnterType enterType = eEnterType.Resolve, string title = null)
    {
        this._enterType = enterType;
        if (enterType != eEnterType.Resolve)
        {
            dfLabel titleLabel = gameObject.FindCtl("Sliced Sprite/title") as dfLabel;
            titleLabel.SetText(title);
        }

        dfRichTextLabel tipLabel = gameObject.FindCtl("Sliced Sprite/Rich Text Label") as dfRichTextLabel;
        // Looked up by entry type, so every eEnterType value needs an entry in tipFormats; the
        // format gets itemNames as {0} and typeName as {1}.
        string tipFormat = StrDict.GetStr(tipFormats[enterType]);
        string tipContent = string.Format(tipFormat, itemNames, typeName);
        tipLabel.SetText(tipContent);
    }

    #region 控件事件响应
    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        eCtlTags tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Cancel:
                this.Clear();
                break;

            case eCtlTags.Confirm:
                // The dialog is closed first on both paths; an entry type with no case only closes
                // it.
                this.Clear();
                switch (_enterType)
                {
                    case eEnterType.Resolve:
                        ResolveAltarUIHandle.Instance.SendMsg();
                        break;

                    case eEnterType.Talisman:
                        HorseAndBookInfoUIHandle.Instance.SendMsg(false);
                        break;

                    default:
                        break;
                }
                break;

            default:
                break;
        }
    }
    #endregion

    //移除控件事件响应
    private void OnDestroy()
    {
        // Drops the static reference so it no longer points at this destroyed component.
        _wrInstance = null;
        foreach (dfControl ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    #region Public Operate

    public void Clear()
    {
        GameObjectExtensions.Destroy(gameObject, false);
    }
    #endregion

    #region Static Operate
    /// <summary>
    /// Weak, so the static field alone does not keep the component alive; Instance reads it through
    /// ToOrigin.
    /// </summary>
    private static WeakReference _wrInstance;

    /// <summary>
    /// 界面实例
    /// </summary>
    public static ResolveConfirmUIHandle Instance
    {
        get
        {
            return _wrInstance.ToOrigin<ResolveConfirmUIHandle>(null);
        }
    }

    //创建
    private static void Create(GameObject rootGo, string itemNames, string typeName,
                                eEnterType enterType = eEnterType.Resolve, string title = null,
                                float posX = 0, float posY = 0)
    {
        dfControl parentCtl = null;
        dfGUIManager root = rootGo.GetComponent<dfGUIManager>();
        // A Unity object converts to true only when the component exists, so a root with a
        // dfGUIManager gets the prefab added through the manager, and any other root gets it added
        // concentrically under its own dfControl.
        if (root)
        {
            GameObject srcGo = "UIPanel/LianhunUI/confirm_panel".Create();
            parentCtl = root.AddPrefab(srcGo);
        }
        else
        {
            parentCtl = GameObjectExtensions.GetdfControl(rootGo).AddPrefabConcentric("UIPanel/LianhunUI/confirm_panel");
        }
        // Instance is read on the next line right after this assignment, while the new component
        // is still referenced by the scene.
        _wrInstance = new WeakReference(parentCtl.AddComponent<ResolveConfirmUIHandle>());
        ResolveConfirmUIHandle.Instance.Init(itemNames, typeName, enterType, title);
    }

    //熔炼
    public static bool Create(GameObject rootGo, IList itemList, eAltarType altarType)
    {
        // The none and revert altar types never ask for confirmation.
        if (itemList == null || altarType == eAltarType.none || altarType == eAltarType.revert)
            return false;

        StringBuilder itemNames = new StringBuilder();
        string typeName = null;
        // Hero altar: elements must be CortegeProperty, and only quality 1 heroes are listed. For
        // example, qualities 1, 2, 1 give "[A] [C] " with a trailing space.
        if (altarType == eAltarType.hero)
        {
            typeName = StrDict.GetStr("cortege");
            foreach (object item in itemList)
            {
                CortegeProperty info = item as CortegeProperty;
                if (info.Config.quality == 1)
                {
                    itemNames.AppendFormat("[{0}] ", CommonUtil.GetObjectName((int)eItemType.Cortege, info.typeID));
                }
            }
        }
        else
        {
            // Other altar types: elements must be ItemProperty, listed when quality is 1 or typeID
            // falls in the inclusive range below.
            typeName = string.Format("{0}/{1}/{2}", StrDict.GetStr("equipment"),
                    StrDict.GetStr("talisman"), StrDict.GetStr("drawing_yi"));
            foreach (object item in itemList)
            {
                ItemProperty info = item as ItemProperty;
                if (info.Config.quality == 1 || (info.typeID >= 1091101 && info.typeID <= 1092504))
                {
                    itemNames.AppendFormat("[{0}] ", CommonUtil.GetObjectName((int)eItemType.Item, info.typeID));
                }
            }
        }

        // No qualifying item means false is returned and no dialog is created.
        if (itemNames.Length == 0)
            return false;

        ResolveConfirmUIHandle.Create(rootGo, itemNames.ToString(), typeName, eEnterType.Resolve);
        return true;
    }

    //符咒(第二个引导次)
    public static bool CreateFromTalisman(GameObject rootGo, List<ItemProperty> itemList)
    {
        // Listed only when both topLevel is above 1 and quality is 1; the title is passed as a raw
        // string and set on the label unchanged.
        if (itemList == null)
            return false;

        StringBuilder itemNames = new StringBuilder();
        string typeName = StrDict.GetStr("talisman");
        foreach (ItemProperty info in itemList)
        {
            if (info.Config.topLevel > 1 && info.Config.quality == 1)
            {
                itemNames.AppendFormat("[{0}] ", CommonUtil.GetObjectName((int)eItemType.Item, info.typeID));
            }
        }

        if (itemNames.Length == 0)
            return false;

        ResolveConfirmUIHandle.Create(rootGo, itemNames.ToString(), typeName, eEnterType.Talisman, "talisman_upgrade_tip");
        return true;
    }

    #endregion
}
