/*
 * Shows one boss entry as a clickable UI panel. DisplayBoss instantiates a prefab under a parent
 * control, places it, attaches this component and calls init with the boss data. init fills the
 * icon, frame, name and HP bar, choosing a city-boss look when "city" is nonzero and an invader
 * look otherwise. Clicking the panel passes the same data to ZhuluBoss.OpenBossPanel.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ZhuluBossDisplay : MonoBehaviour
{
    private dfControl displayPanel;
    private Dictionary<string, object> data;

    #region public method

    public static void DisplayBoss(dfControl root, Dictionary<string, object> data, Vector3 pos)
    {
        GameObject prefab =
            GameScriptProxy.Instance.resourceProxy.LoadResource("UIPanel/ZhuLuUI/boss/ZhuluBossDisplay") as GameObject;

        dfControl panel = root.AddPrefab(prefab);
        panel.SetRelativePosition(pos);
        ZhuluBossDisplay bossDisplay = panel.gameObject.AddComponent<ZhuluBossDisplay>();
        // init is called right after AddComponent, so data is set before any click can arrive.
        bossDisplay.init(data);
    }

    #endregion

    #region private method

    private void init(Dictionary<string, object> d)
    {
        data = d;
        displayPanel = gameObject.GetComponent<dfControl>();
        // The child controls are looked up by name, so the prefab must contain Icon, Frame,
        // Battle, Name and Progress.
        dfSprite iconSprite = displayPanel.Find("Icon") as dfSprite;
        dfSprite frameSprite = displayPanel.Find("Frame") as dfSprite;
        dfControl battle = displayPanel.Find("Battle");
        dfLabel nameLabel = displayPanel.Find("Name") as dfLabel;
        dfSprite progressSprite = displayPanel.Find("Progress") as dfSprite;

		int cityId = MsgValueExtensions.ToInt(data["city"]);
		long curHp = MsgValueExtensions.ToLong(data["cur_hp"]);
		long maxHp = MsgValueExtensions.ToLong(data["max_hp"]);
        // Current HP over max fills the bar; for example, 250 of 1000 gives 0.25.
        progressSprite.FillAmount = (float)curHp/(float)maxHp;
        if (cityId != 0)
        {
            nameLabel.Text = StrDict.GetStr("zhulu_boss_title");
            nameLabel.Color = new Color32(253, 174, 54, 255);
            battle.IsVisible = false;
            frameSprite.SpriteName = "head_frame2";

            // City config is keyed by the city ID as a string, and its recommended_taishou value
            // is used as the icon ID.
            JObject cityConfig = ZhuluBoss.cityConfig[cityId.ToString()] as JObject;
            int iconId = (int)cityConfig["recommended_taishou"];
            GameScriptProxy.Instance.commonProxy.SetIcon(iconSprite, (int) eIconSlot.HALL, (int)iconId, false);
        }
        else
        {
            int subType = MsgValueExtensions.ToInt(data["sub_type"]);
            // The sub_type, turned into a string, looks up the boss type ID in ZhuluBoss.msgData,
            // and that ID becomes the icon.
            Dictionary<string, object> bossTypeIDMesData = ZhuluBoss.msgData["boss_type_id"] as Dictionary<string, object>;
            int bossId = MsgValueExtensions.ToInt(bossTypeIDMesData[subType.ToString()]);

            nameLabel.Text = StrDict.GetStr("manyi_invade");
            nameLabel.Color = new Color32(253, 53, 158, 255);
            battle.IsVisible = true;
            frameSprite.SpriteName = "head_frame1";


            GameScriptProxy.Instance.commonProxy.SetIcon(iconSprite, (int) eIconSlot.HALL, bossId, false);
        }

        // The click handler is added once, since each DisplayBoss call creates a new panel and a
        // new component.
        displayPanel.Click += OpenBossPanel;
    }

    #endregion

    public void OpenBossPanel(dfControl control, dfMouseEventArgs args)
    {
        ZhuluBoss.OpenBossPanel(data);
    }
}
