/*
 * Static helpers shared by the game's screens: showing hint text and prize panels, setting icon
 * sprites and their quality overlays, reading tip strings and object names from config, formatting
 * and hashing strings, and computing the boolean checks behind red-dot hints. Icon setting enters
 * through SetIcon. SetIcon handles currency, grain and role-property icons itself and passes every
 * other object type to _SetIcon, which picks an atlas through GetCortegeAtlas, GetItemAtlas or
 * GetAgateAtlas and finally GetAtlas. GetAtlas loads the atlas prefab anew on each call. The
 * red-dot checks read GameData together with JSON tables from JSONConfigManager and only return a
 * result.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net;

public partial class CommonUtil : MonoBehaviour
{
    // Resource folders the screens prefix to their prefab and effect paths.
    public const string UIPANEL_PATH = "UIPanel/";
    public const string EFFECT_PATH = "Effect/";

    /// <summary>
    /// Instantiates a new TipText copy on every call and writes the text into its child label named
    /// "Text". r, g and b are 0–255 channel values scaled to 0–1 for Color, then converted to
    /// Color32 with full alpha; for example (255, 128, 0) becomes Color(1, 0.502, 0, 1).
    /// </summary>
    public static void DisplayHint(string content, int r, int g, int b)
    {
        UnityEngine.Object tipResource = ResourceManager.Instance.LoadResource("UIPanel/CommonPanel/TipText");
        GameObject hintText = Instantiate(tipResource) as GameObject;
        tipResource = null;

        dfLabel label = hintText.transform.Find("Text").GetComponent<dfLabel>();
        label.Text = content;

        Color32 color = new Color(r / 255f, g / 255f, b / 255f, 1f);
        label.Color = color;
    }

    /// <summary>
    /// The default overload shows the hint in white.
    /// </summary>
    public static void DisplayHint(string content)
    {
        DisplayHint(content, 255, 255, 255);
    }

    /// <summary>
    /// Adds or updates a red-dot marker on root and returns it. Each root holds at most one marker
    /// of each kind: an existing child named with Unity's "(Clone)" suffix is reused instead of
    /// adding a second prefab, so repeated calls only move it and refresh its text. isNumber picks
    /// the numbered variant; the plain variant has its text cleared.
    /// </summary>
    public static dfButton HotDotTip(dfControl root, Vector2 v2, int number = 1, bool isNumber = false)
    {
        dfButton uiButton;
        if (isNumber)
        {
            if (root.transform.FindChild("HotDotNumber(Clone)") == null)
            {
                uiButton = root.AddPrefab("UIPanel/CommonPanel/HotDotNumber") as dfButton;
                uiButton.SetVisible(true);
            }
            else
            {
                uiButton = root.transform.FindChild("HotDotNumber(Clone)").gameObject.GetComponent<dfButton>();
            }
            uiButton.RelativePosition = v2;

            dfLabel uiLabel = uiButton.Find<dfLabel>("Number");
            // Counts above 99 are capped in display: 42 shows "42", 150 shows "99+". Zero and
            // negative values are shown as written.
            if (number <= 99)
            {
                uiLabel.Text = number.ToString();
            }
            else
            {
                uiLabel.Text = "99+";
            }
        }
        else
        {
            if (root.transform.FindChild("HotDotTip(Clone)") == null)
            {
                uiButton = root.AddPrefab("UIPanel/CommonPanel/HotDotTip") as dfButton;
                uiButton.SetVisible(true);
            }
            else
            {
                uiButton = root.transform.FindChild("HotDotTip(Clone)").gameObject.GetComponent<dfButton>();
            }
            uiButton.RelativePosition = v2;
            uiButton.Text = string.Empty;
        }

        return uiButton;
    }

    /// <summary>
    /// Looks up the message shown after a server reply. The "tip_string" config is keyed by request
    /// type as a string, and its entry is either an array indexed by responseType from 1 or an
    /// object keyed by responseType as a string. Every miss logs its numbered case and returns an
    /// empty string, which DisplayTipString treats as nothing to show.
    /// </summary>
    public static string GetTipString(int requestType, int responseType)
    {
        // A response type of 0 never has a tip, and the method returns before the config is read.
        if (responseType == 0)
        {
            return string.Empty;
        }
        JObject jsonTipString = JSONConfigManager.GetConfigData("tip_string");
        if (jsonTipString[requestType.ToString()] == null)
        {
            Print.Pf("字段串为空1:[RequestType={0},ResponseType={1}]", requestType, responseType);
            return string.Empty;
        }

        JContainer jsonTipStringInner = jsonTipString[requestType.ToString()] as JContainer;
        if (jsonTipStringInner.Type == JTokenType.Array)
        {
            JArray jsonTipStringArray = jsonTipStringInner as JArray;
            // The array is 1-based: responseType 3 needs at least 3 entries and returns the
            // element at index 2.
            if (jsonTipStringArray.Count >= responseType)
            {
                return jsonTipStringArray[responseType - 1].ToString();
            }
            else
            {
                Print.Pf("字段串为空2:[RequestType={0},ResponseType={1}]", requestType, responseType);
                return string.Empty;
            }
        }
        else if (jsonTipStringInner.Type == JTokenType.Object)
        {
            JObject jsonTipStringObj = jsonTipStringInner as JObject;
            if (jsonTipStringObj[responseType.ToString()] != null)
            {
                return jsonTipStringObj[responseType.ToString()].ToString();
            }
            else
            {
                Print.Pf("字段串为空3:[RequestType={0},ResponseType={1}]", requestType, responseType);
                return string.Empty;
            }
        }
        else
        {
            Print.Pf("字段串为空4:[RequestType={0},ResponseType={1}]", requestType, responseType);
            return string.Empty;
        }
    }

    /// <summary>
    /// Shows the tip for a server reply as a white hint, unless the reply is one of the two cases
    /// below or no tip text exists.
    /// </summary>
    public static void DisplayTipString(int requestType, int responseType)
    {
        if (requestType == (int)eMsgEventID.eReqListBuildingCommonMessage && responseType == (int)eMsgRetID.BUILDING_LIST_SELF_RETURN)
        {//building/list 在building页面自己处理
            return;
        }
        string tip = CommonUtil.GetTipString(requestType, responseType);
        if (tip.Length > 0)
        {
            // ROLE_LIST replies still look up their tip but never display it.
            if (responseType != (int)eMsgRetID.ROLE_LIST)
            {
                DisplayHint(tip);
            }
        }
    }

    //展开某个类型的ItemInfo的入口
    public static void ShowInfo(int objectType, int typeID)
    {
        // Channeling-team entries open the cortege view and equipped items open the item view, so
        // both are remapped before dispatch.
        if (objectType == (int)ObjectType.ENTITY_CHANNELING_TEAM)
        {
            objectType = (int)ObjectType.ENTITY_CORTEGE;
        }
        else if (objectType == (int)ObjectType.ENTITY_EQUIPED)
        {
            objectType = (int)ObjectType.ENTITY_ITEM;
        }

        if (objectType == (int)ObjectType.ENTITY_ITEM)
        {
            ItemBaseUIHandle.Create(objectType, typeID);
        }
        else if (objectType == (int)ObjectType.ENTITY_CORTEGE)
        {
            HeroStaticInfo.ShowCortegeInfo(typeID);
        }
        else if (objectType == (int)ObjectType.ENTITY_AGATE)
        {
            //暂无处理    
        }
        else
        {
            // Any other type only logs; no view opens.
            Print.Pf("objectType[{0}] is not supported", objectType);
        }
    }

    //字符串转成md5的形式
    public static string StringToMD5(string inputString)
    {
        // Hashes the UTF-8 bytes of the input and returns 32 lowercase hex characters, two per
        // hash byte. The "x2" format already yields lowercase, so ToLower leaves the text as it
        // is.
        byte[] inputBytes = Encoding.GetEncoding("UTF-8").GetBytes(inputString);
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] md5hash = md5.ComputeHash(inputBytes);
        string hexString = string.Empty;
        for (int i = 0; i < md5hash.Length; i++)
        {
            hexString += md5hash[i].ToString("x2");
        }

        return hexString.ToLower();
    }

    /// <summary>
    /// Normalizes separators first, so both path styles hash alike. It then builds an initial value
    /// from the string, adding 2 for each character that encodes to more than one byte and 1 for
    /// every other one, and passes that value with the normalized string to
    /// Jenkins.JenkinsHashCode. For "a\b" the backslash becomes "/" and the initial value is 3.
    /// </summary>
    public static uint GetStringHash(string inputString)//统一把"\"替换成"/"再计算hash
    {
        string tempString = inputString.Replace("\\", "/");
        uint Hash = 0;
        for (int i = 0; i < tempString.Length; i++)
        {
            byte[] charBytes = System.Text.UTF8Encoding.Default.GetBytes(tempString.Substring(i, 1));
            if (charBytes.Length > 1)
            {
                Hash += 2;
            }
            else
            {
                Hash += 1;
            }
        }
        return Jenkins.JenkinsHashCode(tempString, Hash, 0);
    }

    //指定单个装备图标
    public static dfSprite AddIcon(dfControl control, int objectType, int typeID)
    {
        // Creates a new sprite child on control each time, so calling it twice adds two sprites.
        dfSprite sprite = control.AddControl(typeof(dfSprite)) as dfSprite;
        SetIcon(sprite, objectType, typeID);
        return sprite;
    }

    //设置技能的图标
    public static void SetSkillIcon(dfSprite sprite, int typeID)
    {
        // Chooses by the first decimal digit of typeID. A leading 4 loads the skill atlas and uses
        // the ID itself as the sprite name. A leading 2 or 3 only sets a fixed sprite name and
        // keeps whatever atlas the sprite already has. Any other leading digit, such as in 51001,
        // leaves the sprite unchanged.
        if (typeID.ToString().Substring(0, 1).Equals("4"))//普通技能
        {
            dfAtlas atlasRet = GetAtlas("IconAtlas/SkillIcon");
            sprite.Atlas = atlasRet;
            sprite.SpriteName = typeID.ToString();
        }
        else if (typeID.ToString().Substring(0, 1).Equals("2"))//天赋技
        {
            sprite.SpriteName = "talent_skill";
        }
        else if (typeID.ToString().Substring(0, 1).Equals("3"))//觉醒技
        {
            sprite.SpriteName = "awake_skill";
        }
    }

    //设置技能的图标
    public static void SetSkillIcon(dfSprite sprite, string spriteName)
    {
        // Unlike the numeric overload, this one always switches to the skill atlas before setting
        // the name.
        dfAtlas atlasRet = GetAtlas("IconAtlas/SkillIcon");
        sprite.Atlas = atlasRet;
        sprite.SpriteName = spriteName;
    }

    static dfAtlas[] loadedCortegeAtlas = new dfAtlas[4];
    static dfAtlas[] loadedItemAtlas = new dfAtlas[6];
    static dfAtlas loadedSkillAtlas;
    static dfAtlas loadedSpecialAtlas;
    static dfAtlas defaultAtlasOne;

    /// <summary>
    /// Indexed by quality: 0 gives "None" and 1 to 4 give the frame names. A quality outside 0..4
    /// makes SetQualityIcon throw IndexOutOfRangeException.
    /// </summary>
    static string[] qualityNames = new string[] { "None", "jia", "yi", "bing", "ding" };//for the icon of quality frame;

    public static void SetQualityIcon(dfSprite sprite, int quality)
    {
        sprite.SpriteName = qualityNames[quality];
    }

    //不带quality信息，使用的是获取正常装备和武将显示效果
    public static int GetQuality(int objectType, int typeID)
    {
        // Corteges and items take their quality from config. A missing config, coins and every
        // other type fall back to Wuse.
        int quality = (int)QualityConst.Wuse;
        switch (objectType)
        {
            case (int)ObjectType.ENTITY_CORTEGE: //武将
                CortegeConfig cortegeConfig0 = CortegeProperty.GetCortegeConfig(typeID);
                quality = (cortegeConfig0 != null) ? cortegeConfig0.quality : ((int)QualityConst.Wuse);
                break;
            case (int)ObjectType.ENTITY_CHANNELING_TEAM: //阵容
                CortegeConfig cortegeConfig1 = CortegeProperty.GetCortegeConfig(typeID);
                quality = (cortegeConfig1 != null) ? cortegeConfig1.quality : ((int)QualityConst.Wuse);
                break;
            case (int)ObjectType.ENTITY_ITEM: //装备
                ItemConfig itemConfig0 = ItemProperty.GetItemConfig(typeID);
                quality = (itemConfig0 != null) ? itemConfig0.quality : ((int)QualityConst.Wuse);
                break;
            case (int)ObjectType.ENTITY_EQUIPED: //穿戴了的装备
                ItemConfig itemConfig1 = ItemProperty.GetItemConfig(typeID);
                quality = (itemConfig1 != null) ? itemConfig1.quality : ((int)QualityConst.Wuse);
                break;
            case (int)ObjectType.ENTITY_COIN1: //金币
                quality = (int)QualityConst.Wuse;
                break;
            case (int)ObjectType.ENTITY_COIN2: //银币
                quality = (int)QualityConst.Wuse;
                break;
            default:
                quality = (int)QualityConst.Wuse;
                break;
        }
        return quality;
    }

    /// <summary>
    /// Sets the icon for the object types that SetIcon passes through. It first removes any suit
    /// overlay left from an earlier icon, because a sprite reused for a new typeID would otherwise
    /// keep the old effect.
    /// </summary>
    private static void _SetIcon(dfSprite sprite, int objectType, int typeID, bool noSuitEffect = false)
    {
        MinusSuitEffect(sprite);
        switch (objectType)
        {
            case (int)ObjectType.ENTITY_CORTEGE: //武将
                SetCortegeIcon(sprite, typeID);
                break;
            case (int)ObjectType.ENTITY_CHANNELING_TEAM: //阵容
                SetCortegeIcon(sprite, typeID);
                break;
            // Only unequipped items get a suit overlay, and only while noSuitEffect is false;
            // equipped items and shards get the plain icon.
            case (int)ObjectType.ENTITY_ITEM: //装备
                {
                    if (!noSuitEffect)
                        PlusSuitEffect(sprite, typeID);
                    SetItemIcon(sprite, typeID);
                }
                break;
            case (int)ObjectType.ENTITY_EQUIPED: //穿戴了的装备
            case (int)ObjectType.itemDebris: // a treasure shard: its item's icon
                SetItemIcon(sprite, typeID);
                break;
            case (int)ObjectType.ENTITY_COIN1:  //金币
                sprite.SpriteName = "gold2";
                break;
            case (int)ObjectType.ENTITY_COIN2:  //银币
                sprite.SpriteName = "silver2";
                break;
            case (int)ObjectType.ENTITY_GRAIN:  //粮草
                sprite.SpriteName = "grain_icon2";
                break;
            case (int)ObjectType.ENTITY_ROLE_PROPERTY_CONST: //玩家属性
                // Only these four role attributes have a sprite; any other attribute ID leaves the
                // sprite name as it was.
                if (typeID == (int)eRoleAttr.REPUTATION)//声望
                    sprite.SpriteName = "reputation_icon2";
                else if (typeID == (int)eRoleAttr.SOUL)//武魂
                    sprite.SpriteName = "soul2";
                else if (typeID == (int)eRoleAttr.ADMIRAL_POWER)//虎符
                    sprite.SpriteName = "admin_power2";
                else if (typeID == (int)eRoleAttr.EXPLOIT)//功勋
                    sprite.SpriteName = "exploit_icon2";
                break;
            case (int)ObjectType.ENTITY_AGATE://玛瑙殿
                // Agate icons live in their own atlas and are named by typeID.
                sprite.Atlas = GetAgateAtlas();
                sprite.SpriteName = typeID.ToString();
                break;
            default:
                Debug.Log("no objectType " + objectType);
                break;
        }
    }


    //设置武将图标
    private static void SetCortegeIcon(dfSprite sprite, int typeID)
    {
        // The config's baseTypeID, not typeID, drives both the atlas choice (through its quality)
        // and the sprite name.
        int baseTypeID = CortegeProperty.GetCortegeConfig(typeID).baseTypeID;
        dfAtlas atlas = GetCortegeAtlas(baseTypeID);
        // Unity's bool conversion treats a missing or destroyed atlas as false; the sprite is then
        // left untouched.
        if (!atlas)
        {
            Debug.Log("ERROR!!!!no atlas in set_cortege_icon");
            return;
        }
        sprite.Atlas = atlas;		//不同武将品质显示的武将图标不一样，底板一样	
        sprite.SpriteName = baseTypeID.ToString();
    }

    //设置装备图标
    private static void SetItemIcon(dfSprite sprite, int typeID)
    {
        // The config's resource number, not the typeID, names the sprite inside the atlas chosen
        // by subtype.
        int resource = ItemProperty.GetItemConfig(typeID).resource;
        int configSubType = ItemProperty.GetItemConfig(typeID).subType;
        dfAtlas atlas = GetItemAtlas(typeID);
        sprite.Atlas = atlas;
        sprite.SpriteName = resource.ToString();
    }

    //获取武将atlas
    private static dfAtlas GetCortegeAtlas(int typeID)
    {
        //atlas加载
        int quality = CortegeProperty.GetCortegeConfig(typeID).quality;
        // Quality becomes part of the path: quality 3 loads "IconAtlas/CortegeIcon_3".
        string altasPath = Strcat("IconAtlas/CortegeIcon_{0}", quality.ToString());
        return GetAtlas(altasPath);
    }

    //玛瑙atlas
    private static dfAtlas GetAgateAtlas()
    {
        string altasPath = "IconAtlas/MaNaoIcon";
        return GetAtlas(altasPath);
    }

    //设置图标
    public static void SetIcon(dfSprite sprite, int objectType, int typeID, bool noSuitEffect = false)
    {
        // Currency, grain and role-property icons all come from the special atlas, and every other
        // object type goes to _SetIcon. Sprite names differ: coins use their RewardInfo.ID value,
        // role properties use typeID, and grain uses its own objectType number.
        switch (objectType)
        {
            case (int)ObjectType.ENTITY_COIN1:  //金币
                sprite.Atlas = GetSpecialAtlas();
                sprite.SpriteName = ((int)RewardInfo.ID.COIN1).ToString();
                break;
            case (int)ObjectType.ENTITY_COIN2:  //银币
                sprite.Atlas = GetSpecialAtlas();
                sprite.SpriteName = ((int)RewardInfo.ID.COIN2).ToString();
                break;
            case (int)ObjectType.ENTITY_ROLE_PROPERTY_CONST://玩家属性
                sprite.Atlas = GetSpecialAtlas();
                sprite.SpriteName = typeID.ToString();
                break;
            case (int)ObjectType.ENTITY_GRAIN:          //粮草数
                sprite.Atlas = GetSpecialAtlas();
                sprite.SpriteName = objectType.ToString();
                break;
            default:
                _SetIcon(sprite, objectType, typeID, noSuitEffect);
                break;
        }
    }

    //特殊图标atlas
    private static dfAtlas GetSpecialAtlas()
    {
        string altasPath = "IconAtlas/SpecialIcon";
        return GetAtlas(altasPath);
    }

    //获取装备atlas
    private static dfAtlas GetItemAtlas(int typeID)
    {
        // Picks the atlas by config subtype, checked in this order: up to Shield, then SourceItem
        // through JewelStone, then AgateItem and above, then Mount, Book and Jewellery one by one.
        // The range tests depend on the numeric order of ItemProperty.SubType. A subtype in none
        // of these leaves the path empty, and GetAtlas is called with the empty path.
        int configSubType = ItemProperty.GetItemConfig(typeID).subType;
        string altasPath = string.Empty;
        int index = -1;
        if (configSubType <= (int)ItemProperty.SubType.Shield)
        {
            altasPath = "IconAtlas/EquipIcon";
            index = 0;
        }
        else if (configSubType >= (int)ItemProperty.SubType.SourceItem && configSubType <= (int)ItemProperty.SubType.JewelStone)
        {
            altasPath = "IconAtlas/ItemIcon";
            index = 1;
        }
        else if (configSubType >= (int)ItemProperty.SubType.AgateItem)
        {
            altasPath = "IconAtlas/ItemIcon2";
            index = loadedItemAtlas.Length - 1;
        }
        else
        {
            switch (configSubType)
            {
                case (int)ItemProperty.SubType.Mount:
                    altasPath = "IconAtlas/HorseIcon";
                    index = 2;
                    break;
                case (int)ItemProperty.SubType.Book:
                    altasPath = "IconAtlas/BookIcon";
                    index = 3;
                    break;
                case (int)ItemProperty.SubType.Jewellery:
                    altasPath = "IconAtlas/JewelleryIcon";
                    index = 4;
                    break;
            }
        }
        return GetAtlas(altasPath);
    }

    //获取atlas
    private static dfAtlas GetAtlas(string altasPath)
    {
        // Loads the atlas prefab through ResourceManager without instantiating it and returns its
        // dfAtlas component. A missing prefab and a prefab without the component each log an error
        // and return null.
        GameObject altasObj = ResourceManager.Instance.LoadResource(altasPath) as GameObject;
        if (altasObj == null)
        {
            Debug.LogError("can't get atlasGo in GetAltas");
            return null;
        }

        dfAtlas loadedAtlas = altasObj.GetComponent<dfAtlas>();
        if (loadedAtlas == null)
        {
            Debug.LogError("can't get atlas in GetAltas");
            return null;
        }
        return loadedAtlas;
    }

    //获取gameobject
    public static GameObject GetGo(string pathName)
    {
        // Instantiates a fresh copy of the loaded resource, and the caller must parent or destroy
        // that copy.
        UnityEngine.Object fateresObj = ResourceManager.Instance.LoadResource(pathName);

        GameObject fateObj = Instantiate(fateresObj) as GameObject;
        return fateObj;
    }


    //set GameObject's all child layer
    public static void SetLayer(GameObject ob, string layerName)
    {
        // GetComponentsInChildren includes ob itself and, with true, its inactive children, so the
        // whole hierarchy changes layer. LayerMask.NameToLayer returns -1 for an unknown name.
        int desLayerNumber = LayerMask.NameToLayer(layerName);
        Transform[] children = ob.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < children.Length; i++)
        {
            children[i].gameObject.layer = desLayerNumber;
        }
    }

    //一个参数拼字符串
    public static string Strcat(string strFormat, object arg0)
    {
        // AppendFormat follows composite format rules, and a {n} without a matching argument
        // throws FormatException. For example, ("{0}_{1}", "a", 2) gives "a_2".
        StringBuilder strBuilder = new StringBuilder();
        strBuilder.AppendFormat(strFormat, arg0);
        string strRet = strBuilder.ToString();
        return strRet;
    }
    //两个参数拼字符串
    public static string Strcat(string strFormat, object arg0, object arg1)
    {
        StringBuilder strBuilder = new StringBuilder();
        strBuilder.AppendFormat(strFormat, arg0, arg1);
        string strRet = strBuilder.ToString();
        return strRet;

    }
    //三个参数拼字符串
    public static string Strcat(string strFormat, object arg0, object arg1, object arg2)
    {
        StringBuilder strBuilder = new StringBuilder();
        strBuilder.AppendFormat(strFormat, arg0, arg1, arg2);
        string strRet = strBuilder.ToString();
        return strRet;
    }
    //多个参数拼字符串
    public static string Strcat(string strFormat, params object[] args)
    {
        // Calls with one to three arguments bind to the fixed overloads above; other counts arrive
        // here as an array.
        StringBuilder strBuilder = new StringBuilder();
        strBuilder.AppendFormat(strFormat, args);
        string strRet = strBuilder.ToString();
        return strRet;
    }


    /// <summary>
    /// Removes all controls from the childControl collection, once removed the controls will be automatically
    ///	deleted
    /// </summary>
    public static void RmoveAllControl(dfControl control)
    {

        // Always removes index 0 until the collection is empty, so the loop never depends on
        // shifting indices. Each child is first detached from the control's list and then
        // destroyed with DestroyImmediate, so it is gone before the method returns rather than at
        // the end of the frame.
        while (control.Controls.Count > 0)
        {
            dfControl firstChild = control.Controls[0];
            control.RemoveControl(firstChild);
            GameObject.DestroyImmediate(firstChild.gameObject);
            firstChild = null;
        }
    }


    //加孩子
    public static void GoAddChild(GameObject parent, GameObject child)
    {
        // Assigning transform.parent keeps the child's world position, so a caller that wants the
        // child at the parent's origin must reset localPosition afterwards, as AddSuitEffect does.
        child.transform.parent = parent.transform;
    }

    //获得dfcontrol 临时写法
    public static dfControl GetDfControl(string resourcePath)
    {
        GameObject fatePrefab = ResourceManager.Instance.LoadResource(resourcePath) as GameObject;
        // Adds the prefab under the most recently registered active GUI manager. With no active
        // manager, LastOrDefault yields null and the AddPrefab call throws NullReferenceException.
        dfGUIManager myUIManager = dfGUIManager.ActiveManagers.LastOrDefault();
        dfControl control = myUIManager.AddPrefab(fatePrefab);
        return control;
    }

    //奖励信息栏,父结点, 寄存器，奖励来源
    public static void DisplayPrize(GameObject parent, List<PrizeTable> list, string title = "")
    {
        // One to three prizes use the small panel and four or more use the larger one; an empty
        // list shows nothing.
        if (list.Count > 0 && list.Count < 4)
        {
            PriceLessThanFour.Create(parent, list, title);
        }
        else if (list.Count >= 4)
        {
            PriceMoreThanFour.Create(parent, list, title, null);
        }
    }

    public static bool IsPrizeHidden()
    {
        // The prizes count as hidden only when neither prize panel reports itself shown.
        if (PriceLessThanFour.showFlag || PriceMoreThanFour.showFlag)
        {
            return false;
        }

        return true;
    }

    public static void DisplayPrizeWithWebData(GameObject parent, Dictionary<string, object> attachList, string title)
    {
        // Merges the web attachment list into one PrizeTable per (attach_type, object_type) pair
        // and sums their counts. Keys must run "1", "2", ... up to the dictionary's count, and a
        // gap throws KeyNotFoundException. Example: entries 1 and 2 that both have attach_type 1,
        // object_type 2 and counts 5 and 3 become one prize of count 8.
        List<PrizeTable> prizeList = new List<PrizeTable>();
        for (int i = 1; i <= attachList.Count; i++)
        {
            Dictionary<string, object> item = attachList[i.ToString()] as Dictionary<string, object>;
            int typeIndex = -1;
            // Searches the prizes built so far in order, and the first matching pair takes the
            // count.
            for (int j = 0; j < prizeList.Count; j++)
            {
                PrizeTable tempprice = prizeList[j];
                if (tempprice.attachType == item["attach_type"].ToInt()
                && tempprice.objectType == item["object_type"].ToInt())
                {
                    typeIndex = j;
                    break;
                }
            }
            if (typeIndex == -1)
            {
                PrizeTable price = new PrizeTable();
                price.objectType = item["object_type"].ToInt();
                price.attachType = item["attach_type"].ToInt();
                price.attachCount = item["attach_count"].ToInt();
                prizeList.Add(price);
            }
            else
            {

                prizeList[typeIndex].attachCount += item["attach_count"].ToInt();
            }
        }
        DisplayPrize(parent, prizeList, title);
    }

    /// <summary>
    /// Puts a backslash before each NUL, line feed, carriage return, double quote, single quote and
    /// backslash, and keeps the character itself. So a"b becomes a\"b, and a line feed stays a real
    /// line feed with a backslash before it. Null input throws NullReferenceException when the loop
    /// enumerates it.
    /// </summary>
    public static String EscapeString(String SrcStr)
    {
        StringBuilder tmpStr = new StringBuilder();
        String src = SrcStr;

        foreach (char c in src)
        {
            switch (c)
            {
                case '\0':
                case '\n':
                case '\r':
                case '"':
                case '\'':
                case '\\':
                    tmpStr.Append('\\');
                    break;
            }

            tmpStr.Append(c);
        }
        return tmpStr.ToString();
    }

    public static long GetSystemTimeStamp()
    {
        // DateTime.Now ticks are 100 ns units, so after the fixed offset is subtracted, dividing
        // by 10000 gives milliseconds. Now is local time, so the value moves with the device's
        // time zone.
        return (DateTime.Now.Ticks - 621355968000000000) / 10000;
    }


    public static GameObject FindChildRecursive(GameObject go, string name)
    {
        // Searches the root and all its descendants, inactive ones included, and returns the first
        // match in GetComponentsInChildren order. Returns null when no object has that name.
        Transform[] trans = go.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < trans.Length; ++i)
        {
            if (trans[i].name == name)
            {
                return trans[i].gameObject;
            }
        }
        return null;
    }

    public static GameObject CreateGo(string name)
    {
        // Works like GetGo: loads the resource and instantiates a new copy on each call.
        UnityEngine.Object resObj = ResourceManager.Instance.LoadResource(name);
        GameObject Go1a = Instantiate(resObj) as GameObject;
        return Go1a;
    }

    //enterType 进来的方式无意义？ id数据Id，typeId,isUpgrade进来是否是强化界面,cb 回调函数
    public static void InitItemInfoUIHandle(int enterType, long id, int typeId, bool isUpgrade = false, Callback cb = null, ItemProperty itemProperty = null, int equipCortegeType = 0)
    {
        // Resolves the item subtype from up to three sources, and later ones override earlier
        // ones: the config of typeId, then the owned item with id, then the itemProperty argument.
        // tempItemProperty ends up null when only typeId is given, and the equipment branch below
        // then opens a view built from config alone.
        int subType = 0;
        ItemProperty tempItemProperty = new ItemProperty();
        if (typeId != 0)
        {
            subType = CsvConfigManager.ItemConfigDict[typeId].subType;
            tempItemProperty = null;

        }
        if (id != 0)
        {
            // An id that is not owned stops here with a hint, and no view opens.
            if (!GameData.itemList.ContainsKey(id))
            {
                DisplayHint("equip_not_exit");
                return;
            }
            subType = GameData.itemList[id].Config.subType;
            tempItemProperty = GameData.itemList[id];
        }
        if (itemProperty != null)
        {
            subType = itemProperty.Config.subType;
            tempItemProperty = itemProperty;
        }

        // Subtype 0 means none of the three sources was given.
        if (subType == 0)
        {
            Debug.Log("Cant Get Proper SubType !!!");
            return;
        }

        //不必判断是否已有界面，有也要刷新数据
        dfGUIManager myUIManager = dfGUIManager.ActiveManagers.LastOrDefault();		//parent 为屏幕
        // Every view is created under the GameObject of the last active GUI manager.
        GameObject parent = myUIManager.gameObject;

        if (subType == (int)ItemProperty.SubType.Book || subType == (int)ItemProperty.SubType.Mount)
        {
            // HorseAndBookInfoUIHandle takes 1 for the normal view and 2 for the upgrade view. It
            // receives the itemProperty argument as given, not the resolved tempItemProperty.
            int isEquipUpgrade = 1;
            //强化按钮进入时
            if (isUpgrade)
            {
                isEquipUpgrade = 2;
            }
            HorseAndBookInfoUIHandle.Create(parent, enterType, id, typeId, isEquipUpgrade, cb, itemProperty, equipCortegeType);
        }
        else if (subType == (int)ItemProperty.SubType.Jewellery)
        {
            JewelleryInfoUIHandleNew.Create(parent, enterType, id, typeId, tempItemProperty, cb);
        }
        else if (subType == (int)ItemProperty.SubType.Helmet || subType == (int)ItemProperty.SubType.Armour ||
               subType == (int)ItemProperty.SubType.Shoes ||
               subType == (int)ItemProperty.SubType.Shield || subType == (int)ItemProperty.SubType.Weapon)
        {
            // Owned equipment opens together with its wearer's slot dictionary, looked up by
            // EquipOrder in GameData.EquipItemList, so that key must exist there.
            if (tempItemProperty == null)
            {
                EquipMainUIHandler.Create(parent, typeId, EquipMainUIHandler.eOpenType.other, cb);
            }
            else
            {
                if (isUpgrade)
                {
                    EquipMainUIHandler.Create(parent, tempItemProperty, EquipMainUIHandler.eOpenType.upgrade, GameData.EquipItemList[tempItemProperty.EquipOrder], cb);
                }
                else
                {
                    EquipMainUIHandler.Create(parent, tempItemProperty, EquipMainUIHandler.eOpenType.detail, GameData.EquipItemList[tempItemProperty.EquipOrder], cb);
                }
            }
        }
        else
        {
            Debug.LogError("No Proper Function To Handle this SubType !!!");
            return;
        }
    }

    /// <summary>
    /// 生成[start,end)之间的随机数
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public static int IntRandom(int start, int end)
    {
        // Reseeds the global UnityEngine.Random from the clock on every call by OR-ing the low and
        // high 32 bits of the tick count into one int. Two calls in the same tick get the same
        // seed and so the same result. With int arguments Range excludes end, so (1, 4) yields 1,
        // 2 or 3.
        long tick = DateTime.Now.Ticks;
        UnityEngine.Random.seed = (int)(tick & 0xffffffff) | (int)(tick >> 32);

        return UnityEngine.Random.Range(start, end);
    }

    public static int IntRandom(int start, int end, int seedPlus)
    {
        long tick = DateTime.Now.Ticks;

        UnityEngine.Random.seed = (int)(tick & 0xffffffff) | (int)(tick >> 32);
        // Adding seedPlus gives calls made in the same tick different seeds, for example one per
        // loop index.
        UnityEngine.Random.seed += seedPlus;

        return UnityEngine.Random.Range(start, end);
    }

    public static string GetIPAddress()
    {
        // Returns the first address DNS reports for this host, whatever its address family; an
        // empty address list throws.
        IPAddress IP = new IPAddress(Dns.GetHostEntry(Dns.GetHostName()).AddressList[0].GetAddressBytes());
        return IP.ToString();
    }

    //是否有可以招募的武将
    public static bool HasHeroFree()
    {
        // role_level_config rows are indexed by player level minus 1, so level 1 reads row 0.
        // Returns true while that row allows more lineup members than EquipCortegeList holds.
        JArray RoleLevelcsv = JSONConfigManager.GetArrayConfigData("role_level_config");
        JObject LevelUpCsv = RoleLevelcsv[GameData.PlayerLevel - 1] as JObject;

        //先看是否可以招募武将
        if (Convert.ToInt32(LevelUpCsv["cortege_count"]) > GameData.EquipCortegeList.Count)
        {
            return true;
        }

        return false;
    }

    //是否有更好的可以招募的武将
    public static bool HasBetterHeroFree()
    {
        // Starts with the same free-slot test as HasHeroFree. Otherwise it takes the highest
        // quality number in the lineup, starting from Bai, and returns true when a hero outside
        // the lineup (EquipOrder 0) has a lower quality number. With a lineup maximum of 4, a
        // benched hero of quality 3 returns true.
        JArray RoleLevelcsv = JSONConfigManager.GetArrayConfigData("role_level_config");
        JObject LevelUpCsv = RoleLevelcsv[GameData.PlayerLevel - 1] as JObject;

        //先看是否可以招募武将
        if (Convert.ToInt32(LevelUpCsv["cortege_count"]) > GameData.EquipCortegeList.Count)
        {
            return true;
        }

        //看看阵容有没有最低品质武将
        int tempMax = (int)QualityConst.Bai;
        foreach (CortegeProperty cortege in GameData.EquipCortegeList.Values)
        {
            int quality = CortegeProperty.GetCortegeConfig(cortege.typeID).quality;
            if (tempMax < quality)
            {
                tempMax = quality;
            }
        }
        foreach (CortegeProperty cortege in GameData.cortegeList.Values)
        {
            if (cortege.EquipOrder == 0)
            {
                int quality = CortegeProperty.GetCortegeConfig(cortege.typeID).quality;
                if (quality < tempMax)
                    return true;
            }
        }
        return false;
    }

    public static bool HasImprovementAvailable()
    {
        // Walks lineup members in GetSortedList order and returns on the first hit. cortegeArray
        // needs at least LineupConfig.EquipCortegeCount entries, and null entries are skipped.
        // Index 0 is treated as the lord and skips the hero-level and skill checks.
        HeroShengJiUIHandle.UpgradeLimit[] limitList = HeroShengJiUIHandle.limitList;
        Dictionary<int, Dictionary<int, ItemProperty>> equipItemDict = GameData.EquipItemList;

        CortegeProperty[] cortegeArray = LineupUIHandle.GetSortedList(GameData.EquipCortegeList);
        for (int i = 0; i < LineupConfig.EquipCortegeCount; ++i)
        {
            if (cortegeArray[i] != null)
            {
                for (int j = 0; j < LineupConfig.EquipCount; ++j)
                {
                    //有装备
                    if (equipItemDict[(cortegeArray[i] as CortegeProperty).EquipOrder].ContainsKey(j + 1))
                    {
                        int itemId = equipItemDict[(cortegeArray[i] as CortegeProperty).EquipOrder][j + 1].Config.typeID;
                        // 过滤饰品
                        if (j <= 4)
                        {
                            // Only slots 1 to 5 (j 0 to 4) are checked for level room against
                            // TopLevel; later slots count only when empty and a better item
                            // exists.
                            if (equipItemDict[(cortegeArray[i] as CortegeProperty).EquipOrder][j + 1].Level < equipItemDict[(cortegeArray[i] as CortegeProperty).EquipOrder][j + 1].TopLevel)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        //没装备有更好的装备的情况
                        if (LineupUIHandle.HasBetterEquip(j + 1))
                        {
                            return true;
                        }
                    }

                }
                //武将升级
                //过滤主公
                if (i != 0)
                {
                    // A hero below the lord's level can still level up.
                    if ((cortegeArray[i] as CortegeProperty).Level < GameData.roleCortege.Level)
                    {
                        return true;
                    }
                }

                //觉醒技
                //过滤主公
                if (i != 0)
                {
                    // limitList is indexed by the skill's current level and gives the requirement
                    // for its next level. Type 1 compares AdvanceLevel, type 2 compares hero
                    // Level, and value 0 means no requirement. Example: AwakeSkillLevel 2 with row
                    // 2 of type 1, value 3 is met at AdvanceLevel 3. A skill level at or beyond
                    // the list length never counts, and neither does any other row type.
                    if ((cortegeArray[i] as CortegeProperty).AwakeSkillID != 0 && (cortegeArray[i] as CortegeProperty).AwakeSkillLevel < limitList.Count())
                    {
                        HeroShengJiUIHandle.UpgradeLimit LimitRow = limitList[(cortegeArray[i] as CortegeProperty).AwakeSkillLevel];
                        if (LimitRow.type == 1)
                        {
                            if (LimitRow.value == 0 || (cortegeArray[i] as CortegeProperty).AdvanceLevel >= LimitRow.value)
                            {
                                return true;
                            }
                        }
                        else if (LimitRow.type == 2)
                        {
                            if (LimitRow.value == 0 || (cortegeArray[i] as CortegeProperty).Level >= LimitRow.value)
                            {
                                return true;
                            }
                        }
                    }
                }
                //天赋技
                //过滤主公
                if (i != 0)
                {
                    // Applies the awake-skill rule above to the talent skill.
                    if ((cortegeArray[i] as CortegeProperty).TalentSkillID != 0 && (cortegeArray[i] as CortegeProperty).TalentSkillLevel < limitList.Count())
                    {
                        HeroShengJiUIHandle.UpgradeLimit LimitRow = limitList[(cortegeArray[i] as CortegeProperty).TalentSkillLevel];
                        if (LimitRow.type == 1)
                        {
                            if (LimitRow.value == 0 || (cortegeArray[i] as CortegeProperty).AdvanceLevel >= LimitRow.value)
                            {
                                return true;
                            }
                        }
                        else if (LimitRow.type == 2)
                        {
                            if (LimitRow.value == 0 || (cortegeArray[i] as CortegeProperty).Level >= LimitRow.value)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    //是否有可以装备的装备
    public static bool HasBetterEquipmentFree()
    {
        // Both maps are keyed by positions 1 to 8. tempmaxlist holds the highest quality worn in
        // each position across the lineup, and tempCountList holds how many lineup members wear
        // something there.
        Dictionary<int, int> tempmaxlist = new Dictionary<int, int>()
		{	
			{1, 0}, {2, 0}, {3, 0}, {4, 0}, {5, 0}, {6, 0}, {7, 0}, {8, 0} 
		};
        Dictionary<int, int> tempCountList = new Dictionary<int, int>()
		{	
			{1, 0}, {2, 0}, {3, 0}, {4, 0}, {5, 0}, {6, 0}, {7, 0}, {8, 0} 
		};


        foreach (Dictionary<int, ItemProperty> equipItem in GameData.EquipItemList.Values)
        {
            foreach (KeyValuePair<int, ItemProperty> eqpItem in equipItem)
            {
                if (eqpItem.Value != null)
                {
                    int quality = ItemProperty.GetItemConfig(eqpItem.Value.typeID).quality;
                    int pos = eqpItem.Value.EquipIndex;

                    tempCountList[pos] += 1;
                    if (tempmaxlist.ContainsKey(pos))
                    {
                        if (tempmaxlist[pos] < quality)
                        {
                            tempmaxlist[pos] = quality;
                        }
                    }
                    else
                    {
                        Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!error HasBetterEquipmentFree!!!!!!!!!!!!!!!!!!");
                    }
                }
                else
                {
                    // A null entry in a wearer's slot dictionary marks that key with 999, which
                    // the checks below treat as an open slot.
                    tempmaxlist[eqpItem.Key] = 999;
                }
            }
        }
        // A spare item (EquipOrder 0) of subtype up to Jewellery counts in three cases: a lineup
        // member lacks that position, the position is marked 999 or was never filled, or the worn
        // maximum is a higher quality number than the spare's. The spare's subtype serves as the
        // position key. With three lineup heroes and only two wearing that subtype, any spare of
        // it returns true.
        foreach (var spareItem in GameData.itemList.Values)
        {
            int subTp = ItemProperty.GetItemConfig(spareItem.typeID).subType;
            if (subTp <= (int)ItemProperty.SubType.Jewellery && spareItem.EquipOrder == 0 && tempCountList[subTp] != GameData.EquipCortegeList.Count)
            {
                return true;
            }

            if (subTp <= (int)ItemProperty.SubType.Jewellery && spareItem.EquipOrder == 0)
            {
                if (tempmaxlist[subTp] == 999 || tempmaxlist[subTp] == 0)
                {   return true;
                }
            }

            if (subTp <= (int)ItemProperty.SubType.Jewellery && spareItem.EquipOrder == 0
             && tempmaxlist[subTp] > ItemProperty.GetItemConfig(spareItem.typeID).quality)
            {
                return true;
            }
        }

        return false;
    }

    //是否有武将可以升级
    public static bool HasCortegeLevelCanUp()
    {
        foreach (CortegeProperty cortege in GameData.EquipCortegeList.Values)
        {
            // A lineup hero counts when its level is more than 2 below the player's: at player
            // level 20, level 17 counts and level 18 does not.
            if (cortege.Level + 2 < GameData.PlayerLevel)
            {
                return true;
            }
        }
        return false;
    }

    //是否有装备可以升级
    public static bool HasEquipLevelCanUp()
    {
        foreach (Dictionary<int, ItemProperty> equipItem in GameData.EquipItemList.Values)
        {
            foreach (ItemProperty eqpItem in equipItem.Values)
            {
                // Only subtypes below Mount are considered. An item counts when it is more than 5
                // levels below its cap: level 4 with TopLevel 10 counts, level 5 does not.
                if ((ItemProperty.GetItemConfig(eqpItem.typeID)).subType < (int)ItemProperty.SubType.Mount && eqpItem.Level + 5 < eqpItem.TopLevel)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool HasPlayerSkillLevelUp()
    {
        int aGrade = GameData.roleCortege.BigAttackSkillLevel;
        int dGrade = GameData.roleCortege.BigDefenceSkillLevel;
        int total = GameData.roleCortege.BigAllSkillLevel;
        int pset = GameData.roleCortege.PvpAutoSkillLevel;
        int res = 0;
        // The thresholds come from element 9 of the attack skill's skill_base row and are used for
        // all four skills. res counts how many thresholds the player level has reached, with
        // thresholds taken as ascending. With [1, 10, 20, 30], level 15 gives 2, level 30 or
        // higher gives 4, and a level below 1 gives 0.
        JObject jsonSkill = JSONConfigManager.GetConfigData("skill_base");
        JArray jsonSkillDetail = (JArray)jsonSkill[GameData.roleCortege.BigAttackSkillID.ToString()];
        JArray levelforlv = (JArray)jsonSkillDetail[9];
        if (GameData.PlayerLevel >= Convert.ToInt32(levelforlv[levelforlv.Count - 1]))
        {
            res = levelforlv.Count;
        }
        else
        {
            for (int i = 0; i < levelforlv.Count - 1; i++)
            {
                if (GameData.PlayerLevel >= Convert.ToInt32(levelforlv[i]) && GameData.PlayerLevel < Convert.ToInt32(levelforlv[i + 1]))
                {
                    res = i + 1;
                    break;
                }
            }
        }

        // A skill counts when its guard field is nonzero and its level plus 3 is below res: with
        // res 4, a skill at level 0 counts and one at level 1 does not.
        if ((GameData.roleCortege.BigAttackSkillID != 0 && aGrade + 3 < res)
        || (GameData.roleCortege.BigDefenceSkillLevel != 0 && dGrade + 3 < res)
        || (GameData.roleCortege.BigAllSkillID != 0 && total + 3 < res)
        || (GameData.roleCortege.PvpAutoSkillId != 0 && pset + 3 < res))
        {
            return true;
        }
        return false;
    }

    public static bool HasCortegeSkillLevelUp()
    {
        JObject jsonSkill = JSONConfigManager.GetConfigData("skill_base");
        // Needs at least two lineup entries. The thresholds then come from the awake skill of the
        // entry at key 2, which must exist, and apply to every hero.
        if (GameData.EquipCortegeList.Count < 2)
        {
            return false;
        }
        JArray jsonSkillDetail = (JArray)jsonSkill[GameData.EquipCortegeList[2].AwakeSkillID.ToString()];
        JArray levelforlv = (JArray)jsonSkillDetail[9];


        foreach (KeyValuePair<int, CortegeProperty> lineupEntry in GameData.EquipCortegeList)
        {
            // Key 1 is skipped. For each other hero, res counts reached thresholds by hero level,
            // as in HasPlayerSkillLevelUp, and the hero counts when either skill level plus 2 is
            // below res.
            if (lineupEntry.Key != 1)
            {
                int res = 0;
                if (lineupEntry.Value.Level >= Convert.ToInt32(levelforlv[levelforlv.Count - 1]))
                {
                    res = levelforlv.Count;
                }
                else
                {
                    for (int i = 0; i < levelforlv.Count - 1; i++)
                    {
                        if (lineupEntry.Value.Level >= Convert.ToInt32(levelforlv[i]) && lineupEntry.Value.Level < Convert.ToInt32(levelforlv[i + 1]))
                        {
                            res = i + 1;
                            break;
                        }
                    }
                }
                if (lineupEntry.Value.AwakeSkillLevel + 2 < res || lineupEntry.Value.TalentSkillLevel + 2 < res)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool HasHeroCanJinJie()
    {
        int heroCanJinJie = 0;
        // Finds the largest token cost among the lineup's next advancement steps and returns true
        // when the owned TOKEN count covers it. The entry with EquipOrder 1 reads the role table
        // and the others read the general one, both indexed by current AdvanceLevel. A null row
        // returns false at once. With an empty lineup the requirement stays 0.
        JArray jsonAdvancedCortege = JSONConfigManager.GetArrayConfigData("cortege_advance_need");
        JArray jsonAdvancedCortegeRole = JSONConfigManager.GetArrayConfigData("cortege_for_role_advance_need");
        foreach (CortegeProperty cortege in GameData.EquipCortegeList.Values)
        {
            int needs = 99999999;
            if (cortege.EquipOrder == 1)
            {
                if (jsonAdvancedCortegeRole[cortege.AdvanceLevel] != null)
                {
                    needs = Convert.ToInt32(jsonAdvancedCortegeRole[cortege.AdvanceLevel]["tokens"]);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (jsonAdvancedCortege[cortege.AdvanceLevel] != null)
                {
                    needs = Convert.ToInt32(jsonAdvancedCortege[cortege.AdvanceLevel]["tokens"]);
                }
                else
                {
                    return false;
                }
            }
            if (heroCanJinJie < needs)
            {
                heroCanJinJie = needs;
            }
        }
        if (GameData.GetItemCountByType((int)PropertyConst.TOKEN) >= heroCanJinJie)
        {
            return true;
        }
        return false;
    }

    public static bool CanVisit()
    {
        // Any of the sixteen visit token types in stock is enough, but only from player level 19
        // up.
        if (GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_WEI) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_SHU) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_WU) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_QUN) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_JIN) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_WEI2) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_SHU2) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_WU2) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_QUN2) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_JIN2) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_WEI3) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_SHU3) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_WU3) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_QUN3) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_JIN3) > 0
        || GameData.GetItemCountByType((int)PropertyConst.VISIT_TOKEN_DONG) > 0)
        {
            int roleLevel = GameData.PlayerLevel;
            if (roleLevel >= 19)
            {
                return true;
            }
        }

        return false;
    }

    public static bool HasZhuZhenFree()
    {
        JArray RoleLevelcsv = JSONConfigManager.GetArrayConfigData("role_level_config");
        // Returns true when the level's cheer_cortege_count allows more supporting heroes than
        // CheerCortegeList holds and some owned hero has none of the lineup, cheer or taishou
        // roles.
        JObject LevelUpCsv = RoleLevelcsv[GameData.PlayerLevel - 1] as JObject;

        //先看阵容主站人数是否没满
        if (Convert.ToInt32(LevelUpCsv["cheer_cortege_count"]) > GameData.CheerCortegeList.Count)
        {
            foreach (CortegeProperty cortege in GameData.cortegeList.Values)
            {
                if (cortege.EquipOrder == 0 && cortege.CheerOrder == 0 && cortege.TaishouOrder == 0)//武将在未出征的
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool HasCompareEquipment()
    {
        // Walks the owned Equipment-subtype ids listed in itemListNew. An id missing from itemList
        // ends the whole loop, not just that item. An item whose config has canUse 2 is checked
        // against its equip_compose_formula entry, keyed by typeID. Returns true for the first
        // such item with at least one copy owned, enough material_item for cost_material and
        // enough silver for cost_silver.
        JObject ComposeFormulaDict = JSONConfigManager.GetConfigData("equip_compose_formula");

        int silver = GameData.roleProperty.SilverCoin;

        if (!GameData.itemListNew.ContainsKey((int)ItemProperty.SubType.Equipment))
        {
            //当没有合成装备时那么也不必检查了.... 如果必要检查出处，可以从武将获得装备时检查。
            return false;
        }
        foreach (long order in GameData.itemListNew[(int)ItemProperty.SubType.Equipment])
        {
            if (!GameData.itemList.ContainsKey(order))
            {//没有这样的报错
                break;
            }
            {
                if (ItemProperty.GetItemConfig(GameData.itemList[order].typeID).canUse != 2)
                {//如果不是二级装备就下一个
                }
                else
                {
                    JObject currentformula = ComposeFormulaDict[GameData.itemList[order].typeID + ""] as JObject;
                    int costSilver = (int)currentformula["cost_silver"];									//筛选后的结果里的花费白金币
                    int costItem1 = (int)currentformula["cost_material"];									//筛选后的结果里的材料1花费
                    int currentNum0 = GameData.GetItemCountByType(GameData.itemList[order].typeID);			//同样类型的二级装备数量
                    int currentNum1 = GameData.GetItemCountByType((int)currentformula["material_item"]);	//材料1数量		
                    bool conditioin1 = (currentNum0 >= 1) ? true : false;			//terms1:  at least one equip of this type;			拥有该装备
                    bool conditioin2 = (currentNum1 >= costItem1) ? true : false;						//terms2:  material must no less than costItem
                    bool conditioin3 = (silver >= costSilver) ? true : false;					//terms3:  silver must no less than costSilver
                    if (conditioin1 && conditioin2 && conditioin3)
                    {
                        return true;
                    }
                    else
                    {
                        //依次检查下一个
                    }
                }
            }
        }
        return false;
    }

    public static int GetDrawItemTypeID(int typeid)
    {
        JObject ComposeFormulaDict = JSONConfigManager.GetConfigData("equip_compose_formula");
        // Appending "" leaves the key unchanged, and the entry's output_item is returned as the
        // product's typeID.
        JObject currentformula = ComposeFormulaDict[typeid.ToString() + ""] as JObject;
        return (int)currentformula["output_item"];//合成公式里的typeID
    }

    public static int CalcEquipValue()
    {
        int value = 0;
        // Resets FateInfo to its defaults; the returned value stays 0.
        FateInfo.SetDefaultData();
        return value;
    }

    /// <summary>
    /// The items of the suit an item belongs to, or null when it is in none. No suit table ships
    /// with this client (no config names one), so every item is in none.
    /// </summary>
    public static List<int> GetSuitList(int typeID)
    {
        return null;
    }

    public static GameObject AddSuitEffect(dfControl _tc, int _typeID)
    {
        // Holds one effect prefab per quality, and only these three qualities have one.
        Dictionary<int, string> effectList = new Dictionary<int, string>(){
			{(int)QualityConst.Jinse,  "Effect/_UIEffects/UI_Equipment_1" },
			{(int)QualityConst.Baise,  "Effect/_UIEffects/UI_Equipment_2" },
            {(int)QualityConst.Hongse,  "Effect/_UIEffects/UI_Equipment_2_2" }
		};
        int quality = ItemProperty.GetItemConfig(_typeID).quality;

        // Returns null without creating anything when the item has no suit list or its quality has
        // no effect.
        if (GetSuitList(_typeID) == null || !effectList.ContainsKey(quality))
        {
            return null;
        }

        // The instance is parented under the control and then moved to local zero, because
        // parenting keeps world position.
        GameObject wipe = GetGo(effectList[quality]);
        GoAddChild(_tc.gameObject, wipe);
        wipe.transform.localPosition = Vector3.zero;

        return wipe;
    }

    public static void PlusSuitEffect(dfSprite _tc, int _typeID)
    {
        // Holds an overlay prefab and an opacity per quality. The instances of these prefabs are
        // the "(Clone)" children that MinusSuitEffect looks for.
        Dictionary<int, string> effectList = new Dictionary<int, string>(){
			{(int)QualityConst.Jinse,  "_UIEffectAnim/UIEffect_Jia" },
			{(int)QualityConst.Baise,  "_UIEffectAnim/UIEffect_Yi" },
			{(int)QualityConst.Hongse,  "_UIEffectAnim/UIEffect_Bing" }
		};
        Dictionary<int, float> effectAlpha = new Dictionary<int, float>(){
			{(int)QualityConst.Jinse,  0.6f },
			{(int)QualityConst.Baise,  0.7f },
			{(int)QualityConst.Hongse,  0.6f }
		};

        int quality = ItemProperty.GetItemConfig(_typeID).quality;
        if (GetSuitList(_typeID) == null || !effectList.ContainsKey(quality))
        {
            return;

        }
        // The overlay takes no input and sits at the sprite's top-left, sized to 101% of the
        // sprite, so an 80×80 sprite gets an 80.8×80.8 overlay. Its rotation is reset to identity.
        dfControl item  = _tc.AddPrefab(effectList[quality]);
        item.IsInteractive = false;
        item.Size = new Vector2(_tc.Size.x / 100 * 101, _tc.Size.y / 100 * 101); 
        item.RelativePosition = new Vector2(-_tc.Size.x / 100 * 0,
                                           -_tc.Size.y / 100 * 0);
        item.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);  //设置本身旋转。。
        item.Opacity = effectAlpha[quality];
    }
    //奖励标签处理
    public static void SetRewardNameColor(dfLabel label, int objectType, int _typeID)
    {
        // Quality stays 0 for role properties, agate and unknown types; coins use Bai.
        int quality = 0;
        switch (objectType)
        {
            case (int)ObjectType.ENTITY_CORTEGE: //武将
                quality = CortegeProperty.GetCortegeConfig(_typeID).quality;
                break;
            case (int)ObjectType.ENTITY_CHANNELING_TEAM: //阵容
                quality = CortegeProperty.GetCortegeConfig(_typeID).quality;
                break;
            case (int)ObjectType.ENTITY_ITEM: //装备
                quality = ItemProperty.GetItemConfig(_typeID).quality;
                break;
            case (int)ObjectType.ENTITY_EQUIPED: //穿戴了的装备
                quality = ItemProperty.GetItemConfig(_typeID).quality;
                break;
            case (int)ObjectType.ENTITY_COIN1://金币
                quality = (int)QualityConst.Bai;
                break;
            case (int)ObjectType.ENTITY_COIN2://银币
                quality = (int)QualityConst.Bai;
                break;
            case (int)ObjectType.ENTITY_ROLE_PROPERTY_CONST://玩家属性
                break;
            case (int)ObjectType.ENTITY_AGATE:
                break;
            default:
                Debug.Log("no objectType " + objectType);
                break;
        }
        label.SetQualityColor(quality);
    }

    //温柔的卸载特效
    public static void MinusSuitEffect(dfSprite _tc)
    {
        // Destroy is deferred to the end of the frame, so a Find in the same frame can still
        // return the old effect.
        List<string> effectList = new List<string>(){
			"UIEffect_Jia(Clone)",
			"UIEffect_Yi(Clone)",
			"UIEffect_Bing(Clone)"
		};
        foreach (string effectName in effectList)
        {
            dfControl effectbeDet = _tc.Find(effectName);
            if (effectbeDet)
            {
                Destroy(effectbeDet.gameObject);
            }
        }
    }

    public static void SendQueryLineupMsg(object RoleID)
    {
        // The wait overlay starts before the request is sent, so it already covers the screen
        // while the lineup reply is awaited.
        WaitUIHandle.Start(20, "wait_server_tip_default");
        eMsgEventID eventid = eMsgEventID.eReqQueryLineupMessage;
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("role_id", RoleID);

        Network.SendCommonMsg(eventid, dict);
    }

    public static ScopeType ExchangeScopetype(int baseDamageScope)
    {
        ScopeType res = ScopeType.Scope_Short;
        // Example: 1089 gives Scope_Short, 1090 to 1662 give Scope_MidRange, and 1663 or more give
        // Scope_Long; negative values stay short.
        if (baseDamageScope >= 1090 && baseDamageScope < 1663)
        {
            res = ScopeType.Scope_MidRange;
        }
        else if (baseDamageScope >= 1663)
        {
            res = ScopeType.Scope_Long;
        }
        return res;
    }

    public static string GetFightResultMsgKey(Dictionary<string, object> FightData, StringBuilder SrcStr)
    {
        // Appends to the caller's builder, so any text already in SrcStr is part of the hash and
        // the builder stays modified. The attack_lineup entry at key (fight_id mod 3) + 1 is used,
        // so fight_id 7 picks "2". Its physical_attack, max_hp and level follow, then fight_seed,
        // and the MD5 hex of the whole string is returned.
        SrcStr.Append(FightData["fight_id"]);
        string absIndex = (((FightData["fight_id"]).ToInt()) % 3 + 1).ToString();
        Dictionary<string, object> attackOne = ((Dictionary<string, object>)FightData["attack_lineup"].ToMsg())[absIndex].ToMsg();
        SrcStr.Append(attackOne["physical_attack"].ToString());
        SrcStr.Append(attackOne["max_hp"].ToString());
        SrcStr.Append(attackOne["level"].ToString());
        SrcStr.Append(FightData["fight_seed"]);

        return StringToMD5(SrcStr.ToString());
    }

    //设置多个数字
    public static void ShowSpriteNumber(string preFixStr, int showNumber, params dfSprite[] spriteArrary)
    {
        // Sets one sprite per decimal digit, left to right, each named prefix plus digit: prefix
        // "n" and 125 name three sprites n1, n2 and n5. The array needs at least as many entries
        // as there are digits. A null entry logs and stops, and later sprites stay unchanged.
        string showStr = showNumber.ToString();
        for (int i = 0; i < showStr.Length; i++)
        {
            string spriteName = CommonUtil.Strcat("{0}{1}", preFixStr, showStr[i]);
            if (spriteArrary[i] == null)
            {
                Debug.LogError("spriteArrary has not the i=" + i);
                return;
            }
            spriteArrary[i].SpriteName = spriteName;
        }
    }

    //显示2位数
    public static void ShowVipNumber(int showNumber, dfSprite spriteTens, dfSprite spriteSingle)
    {
        // With an empty prefix the digit itself is the sprite name. A one-digit number sets only
        // spriteTens, so 7 names it "7" and leaves spriteSingle as it was; three digits need more
        // sprites than the two passed.
        string preFixStr = string.Empty;
        ShowSpriteNumber(preFixStr, showNumber, spriteTens, spriteSingle);
    }

    public static DateTime timeStampToDateTime(string timeStamp)
    {
        // timeStamp holds whole seconds. Appending seven zeros multiplies it by 10,000,000 ticks
        // per second, so "60" adds 60 seconds to the local-time start. Non-numeric or fractional
        // text makes long.Parse throw.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }

    public static string FilterMsg(string Msg)
    {
        // Replaces every occurrence of each invalid_string entry with "**" in table order, so
        // later entries also match text left by earlier replacements.
        JArray jsonData = JSONConfigManager.GetArrayConfigData("invalid_string");
        for (int i = 0; i < jsonData.Count; ++i)
        {

            Msg = Msg.Replace(jsonData[i].ToString(), "**");

        }

        return Msg;
    }
    public static string TrasformSliverCount(string attach_count)
    {
        //银币数量是10000的整数倍时，以万为单位显示
        long res;
        // Multiples of 10000 are shown in units of ten thousand through the sliver_wan format.
        // "30000" fills the format with 3 and "0" fills it with 0, while "15000" and non-numeric
        // text come back unchanged.
        if (long.TryParse(attach_count, out res))
        {
            if (res % 10000 == 0)
            {
                return string.Format(StrDict.GetStr("sliver_wan"), res / 10000);
            }

        }
        return attach_count.ToString();
    }

    public static bool IsVaildMsg(string Msg)
    {
        // Returns false on the first invalid_string entry found anywhere in Msg, where FilterMsg
        // would mask it instead.
        JArray jsonData = JSONConfigManager.GetArrayConfigData("invalid_string");
        for (int i = 0; i < jsonData.Count; ++i)
        {
            if (Msg.IndexOf(jsonData[i].ToString()) != -1)
            {
                return false;
            }
        }
        return true;
    }

    public static bool IsHasSpecialChar(string strIn)
    {
        // Returns true only when the whole string is ASCII letters, digits and CJK ideographs
        // U+4E00 to U+9FA5. An empty string, a space or any punctuation gives false.
        return Regex.IsMatch(strIn, "^[A-Za-z0-9\u4e00-\u9fa5]+$");
    }

    public static string GetObjectName(int ObjectID, int TypeId)
    {
        // Agate names come from a key built from the type ID, such as AGATE_NAME_5; every other
        // type uses StrDict's own lookup.
        if (ObjectID == (int)ObjectType.ENTITY_AGATE)
        {
            return StrDict.GetStr(string.Format("AGATE_NAME_{0}", TypeId));
        }
        return StrDict.GetObjectName(ObjectID, TypeId);
    }

    public static string GetObjectDesc(int ObjectID, int TypeId)
    {
        // Agate descriptions use the matching AGATE_DESC_ key, and every other type goes to
        // StrDict.
        if (ObjectID == (int)ObjectType.ENTITY_AGATE)
        {
            return StrDict.GetStr(string.Format("AGATE_DESC_{0}", TypeId));
        }
        return StrDict.GetObjectDesc(ObjectID, TypeId);
    }
}
