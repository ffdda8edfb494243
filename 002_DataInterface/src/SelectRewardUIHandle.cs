/*
 * Shows a pick-your-reward panel of five face-down cards, where the player flips rewardCount of
 * them and the rest are revealed afterwards. Create adds the prefab under rootPanel and hands the
 * reward data, pick count, callback and a caller-supplied continue button to InitData via
 * ResourceManager.LoadScript. Start resets the selection state and InitSelectReward reveals the
 * cards at 0.25 s steps, while a click on the continue button reveals all of them at once. When
 * card 5 appears, the cards become clickable and the button is switched from accelerate to Close.
 * Picks take rewardData entries in click order, and RewardPlay then assigns the following entries
 * to the unpicked cards and flips them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Object = UnityEngine.Object;

public class SelectRewardUIHandle : MonoBehaviour 
{
    private dfControl SelectRewardControl;
    private CallBackVoid callBack;
    public dfControl continueButton;
    /// <summary>
    /// Keyed "1", "2", and so on. Picks consume keys 1 to rewardCount in click order, and the
    /// unpicked cards consume the keys that follow.
    /// </summary>
    private Dictionary<string, object> rewardData;
    private int rewardCount;                //可获得的数量
    private int rewardSelceted;            //已经获得的数量
    private dfLabel selectTip;
    /// <summary>
    /// Slots 1–5 mark cards whose flip has started. Slot 0 is set once the automatic reveal of the
    /// remaining cards begins.
    /// </summary>
    private bool[] isPlay;                //各种宝箱是否已经播放完毕
    /// <summary>
    /// Maps a card number, as a string, to the reward dictionary that card will display.
    /// </summary>
    private Dictionary<string, object> SelectedData;

    public static void Create(dfControl rootPanel, Dictionary<string, object> rewardData, int rewardCount, CallBackVoid callBack, dfControl continueButton)
    {
        dfControl SelectRewardControl = rootPanel.AddPrefabWithPosition("UIPanel/FightUI/select_rewards_panel", new Vector3 { x = 0f, y = 0f, z = 0f });
        ResourceManager.Instance.LoadScript(SelectRewardControl.gameObject, "SelectRewardUIHandle", "InitData", new object[] { SelectRewardControl, rewardData, rewardCount, callBack, continueButton });
    }

    public void InitData(dfControl SelectRewardControl, Dictionary<string, object> rewardData, int rewardCount, CallBackVoid callBack, dfControl continueButton)
    {
        this.SelectRewardControl = SelectRewardControl;
        this.rewardCount = rewardCount;
        this.rewardData = rewardData;
        this.callBack = callBack;
        this.continueButton = continueButton;
    }

    void Start()
    {
        rewardSelceted = 0;
        isPlay = new bool[6];
        for (int i = 0; i < 6; i++)
        {
            isPlay[i] = false;
        }
        SelectedData = new Dictionary<string, object>();
        InitSelectReward();
        Tutorial.GetInstance().ProcessTutorial(TutorialType.KILL_ENEMY_AND_GET_BOX);
    }

    /// <summary>
    /// The IsVisible test makes the card-5 wiring happen once. The first card-5 activation hides
    /// the button, so the other card-5 coroutine, from accelerate or from the normal timer, only
    /// re-activates the card.
    /// </summary>
    IEnumerator CardInit(GameObject card,float delay,int cardNumber)
    {

        yield return new WaitForSeconds(delay);

        card.SetActive(true);
        if (cardNumber == 5 && continueButton.IsVisible)
        {
            for (int i = 1; i < 6; i++)
            {
                dfControl control = SelectRewardControl.Find(string.Format("RewardControl_{0}", i));
                control.LuaTag = i;
                control.Click += new MouseEventHandler(ClickReward);
            }
            // After the swap the button's next handler is Close, but the button stays hidden until
            // ContinueClick shows it.
            continueButton.Click -= new MouseEventHandler(accelerate);
            continueButton.SetVisible(false);
            continueButton.Click += new MouseEventHandler(Close);
        }
    }

    /// <summary>
    /// 加速显示奖励
    /// </summary>
    private void accelerate(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Starts zero-delay reveals for all five cards. The timed reveals started earlier still
        // fire later and only call SetActive(true) again.
        for (int i = 1; i < 6; i++)
        {
            GameObject card = SelectRewardControl.transform.FindChild(string.Format("UI_ChanceCard_{0}", i)).gameObject;

            StartCoroutine(CardInit(card, 0f, i));
        }
    }



    private void InitSelectReward()
    {
        for (int i = 1; i < 6; i++)
        {
            GameObject card = SelectRewardControl.transform.FindChild(string.Format("UI_ChanceCard_{0}", i)).gameObject;
            StartCoroutine(CardInit(card, 0.25f*i, i));
        }
        selectTip = SelectRewardControl.Find("select_tip") as dfLabel;
        selectTip.Text = string.Format(StrDict.GetStr("select_tip"), rewardCount);
        continueButton.Click += new MouseEventHandler(accelerate);
        continueButton.SetVisible(true);
    }

    public void ClickReward(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Ignores clicks once the pick quota is reached, or when the card's control is already
        // hidden because it was picked.
        if (rewardCount == rewardSelceted||!control.IsVisible)
        {
            return;
        }
        control.SetVisible(false);
        // Incrementing before the lookup makes the first pick take rewardData["1"]. For example,
        // with rewardCount 2, picking card 4 then card 1 gives SelectedData["4"]=rewardData["1"]
        // and SelectedData["1"]=rewardData["2"].
        rewardSelceted++;
        if(!SelectedData.ContainsKey(control.LuaTag.ToString()))
        {
            SelectedData.Add(control.LuaTag.ToString(),rewardData[rewardSelceted.ToString()]);
        }
        else
        {
            SelectedData[control.LuaTag.ToString()] = rewardData[rewardSelceted.ToString()];
        }
        RewardShow(control.LuaTag);
    }

    public void RewardShow(int tag)
    {
        // The guard makes each card flip only once, so RewardPlay can call RewardShow for all five
        // cards.
        if (!isPlay[tag])
        {
            isPlay[tag] = true;
            GameObject card = SelectRewardControl.transform.FindChild(string.Format("UI_ChanceCard_{0}", tag)).gameObject;
            GameObject Card = card.transform.FindChild("Card").gameObject;
            GameObject rot_1 = card.transform.FindChild("rot_1").gameObject;
            GameObject rot_2 = card.transform.FindChild("rot_2").gameObject;
            GameObject builbuil_1 = card.transform.FindChild("builbuil_1").gameObject;
            GameObject light_1 = card.transform.FindChild("light_1").gameObject;
            dfSprite rewardIcon = SelectRewardControl.Find(string.Format("reward_icon_{0}", tag)) as dfSprite;
            Card.GetComponent<NcCurveAnimation>().enabled = true;
            rewardIcon.gameObject.GetComponent<NcCurveAnimation>().enabled = true;
            // The rot, builbuil and light effects play only for cards the player picked. Cards
            // flipped after isPlay[0] is set get just the curve animations.
            if(!isPlay[0])
            {
                rot_1.SetActive(true);
                rot_2.SetActive(true);
                builbuil_1.SetActive(true);
                light_1.SetActive(true);
            }
			
			
            StartCoroutine(RewardDisplay(tag));
        }
    }

    private IEnumerator RewardDisplay(int tag)
    {
        yield return new WaitForSeconds(0.3f);

        dfSprite rewardIcon = SelectRewardControl.Find(string.Format("reward_icon_{0}", tag)) as dfSprite;
        dfLabel rewardName = SelectRewardControl.Find(string.Format("reward_name_{0}", tag)) as dfLabel;
        // SelectedData for this tag must already be filled, by ClickReward for picks or by
        // RewardPlay before it calls RewardShow.
        Dictionary<string, object> rewardInfo = SelectedData[tag.ToString()] as Dictionary<string, object>;
        CommonUtil.SetIcon(rewardIcon, Convert.ToInt32(rewardInfo["object_type"]), Convert.ToInt32(rewardInfo["attach_type"]), false);
        if (Convert.ToInt32(rewardInfo["object_type"]) == (int)ObjectType.FRAGMENT || Convert.ToInt32(rewardInfo["object_type"]) == (int)ObjectType.ITEM)
        {
            rewardIcon.Find("fragment").SetVisible(true);
        }
        rewardName.SetVisible(true);
        rewardName.Text = string.Format("{0}x{1}", CommonUtil.GetObjectName(Convert.ToInt32(rewardInfo["object_type"]), Convert.ToInt32(rewardInfo["attach_type"])),CommonUtil.TrasformSliverCount(Convert.ToString(rewardInfo["attach_count"])));
        // Only the display that follows the final pick starts RewardPlay. The isPlay[0] test keeps
        // the automatically flipped cards from starting it again.
        if (rewardCount == rewardSelceted&&!isPlay[0])
        {
            StartCoroutine(RewardPlay());
        }

    }

    private IEnumerator RewardPlay()
    {
        // Numbering continues after the picks. With rewardCount 2 and cards 1 and 4 picked, cards
        // 2, 3 and 5 get rewardData["3"], ["4"] and ["5"].
        int selected = rewardCount;
        for (int i = 1; i <= 5; i++)
        {
            if (!isPlay[i])
            {
                selected++;
                if (!SelectedData.ContainsKey(i.ToString()))
                {
                    SelectedData.Add(i.ToString(), rewardData[selected.ToString()]);
                }
                else
                {
                    SelectedData[i.ToString()] = rewardData[selected.ToString()];
                }
            }
        }
        yield return new WaitForSeconds(0.3f);
        isPlay[0] = true;
        // Flips cards from 5 down to 1, and RewardShow skips any card that is already flipped.
        RewardShow(5);
        RewardShow(4);
        RewardShow(3);
        RewardShow(2);
        RewardShow(1);
        StartCoroutine(ContinueClick());
    }

    private IEnumerator ContinueClick()
    {

        // The button reappears 0.6 s after the automatic flips begin. By then CardInit has already
        // made Close its click handler.
        yield return new WaitForSeconds(0.6f);
        selectTip.Text = StrDict.GetStr("click_to_continue");
        continueButton.SetVisible(true);
    }

    /// <summary>
    /// The continue button was supplied by the caller, so it is hidden and unhooked here rather
    /// than destroyed with the panel. The panel is destroyed before callBack runs.
    /// </summary>
    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        continueButton.SetVisible(false);
        continueButton.Click -= new MouseEventHandler(Close);
        Destroy(SelectRewardControl.gameObject);
        callBack();
    }

    void OnDestroy()
    {
    }
}
