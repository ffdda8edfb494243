/*
 * Runs a nine-slot prize wheel, one spin per weekday, with up to seven recorded wins. Create
 * builds the panel and calls Init. Init decodes the win record and last reward time from role
 * data, grays slots already won and registers PlayResult. Play asks the server to spin, PlayResult
 * starts a rotation toward the slot the server picked, and Update advances the wheel each frame
 * through accelerate, constant-speed and decelerate stages before GetReward shows the prize and
 * locks the wheel. Update also moves the highlight zone and redraws a seven-day countdown that
 * starts on the role's creation day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Roulette : MonoBehaviour
{
	/// <summary>
	/// rotationStage stores these values as a plain int; 0 means idle, and Play accepts clicks only
	/// then.
	/// </summary>
	private enum rotationStageList
	{
		stable = 0,
		accelerate = 1,
		constantSpeed = 2,
		decelerate = 3
	}

	private class ItemTag
	{
		public int objectType;

		public int attachType;

		public ItemTag(int o, int a)
		{
			objectType = o;
			attachType = a;
		}
	}

	/// <summary>
	/// Per-frame amounts in degrees: acceleration reaches maxSpeed in 20 frames, and deceleration
	/// (10/150, about 0.067) stops the wheel from full speed in 150 frames.
	/// </summary>
	private static float acceleration = 0.5f;

	private static float maxSpeed = 10f;

	private static float deceleration = maxSpeed / 150f;

	private static dfControl root;

	private dfControl roulettePanel;

	private dfControl spinner;

	private dfControl spinnerBtn;

	private dfControl zone;

	private dfLabel timeLabel;

	private int rotationStage = 0;

	private float rotationSpeed = 0f;

	private float rotationDestZ = 0f;

	private float rotationZ = 0f;

	private bool available;

	private int resultIndex;

	/// <summary>
	/// One decimal digit per win, lowest digit first, each holding a slot number 1–9; 0 means no
	/// win in that position. For example, 523 decodes to [3,2,5,0,0,0,0].
	/// </summary>
	private int[] record;

	private int lastRewardWeekDay;

	private float rotationStartDecelerateZ;

	private float rotationGoal;

	private Dictionary<string, object> resultMsg;

	private List<dfControl> bindControls = new List<dfControl>();

	private void Init()
	{
		roulettePanel = GetComponent<dfControl>();
		spinner = roulettePanel.Find("spinner");
		zone = roulettePanel.Find("zone");
		timeLabel = roulettePanel.Find("LeftTime") as dfLabel;
		(roulettePanel.Find("BtnLabel") as dfLabel).Text = StrDict.GetStr("start_roulette");
		(roulettePanel.Find("TitleLabel") as dfLabel).Text = StrDict.GetStr("start_roulette");
		(roulettePanel.Find("LeftTimeTitle") as dfLabel).Text = StrDict.GetStr("roulette_left_time");
		Dictionary<string, object> prizeTable = GameData.ServiceData[11] as Dictionary<string, object>;
		int recordDigits = GameData.roleProperty.roleData[47];
		long lastRewardTime = TimeUtil.GetLocalTime(GameData.roleProperty.roleData[48]);
		long nowTime = TimeUtil.GetLocalTime(TimeUtil.GetServerStandardTimeStamp());
		record = new int[7];
		for (int i = 0; i < 7; i++)
		{
			record[i] = recordDigits % 10;
			recordDigits /= 10;
		}
		lastRewardWeekDay = TimeUtil.GetWeekDays(lastRewardTime);
		// Spinning is blocked when the last reward fell on today's weekday or all seven record
		// positions are filled. A lastRewardTime of exactly 28800 skips the weekday test.
		if ((lastRewardTime != 28800 && lastRewardWeekDay == TimeUtil.GetWeekDays(nowTime)) || record[6] != 0)
		{
			available = false;
			spinner.Find("spinnerBtn").IsGray = true;
		}
		else
		{
			available = true;
		}
		for (int j = 1; j <= 9; j++)
		{
			Dictionary<string, object> prizeEntry = prizeTable[j.ToString()] as Dictionary<string, object>;
			Dictionary<string, object> prizeInfo = prizeEntry["prize_info"] as Dictionary<string, object>;
			dfSprite rewardSprite = roulettePanel.Find("reward" + j) as dfSprite;
			int prizeObjectType = prizeInfo["object_type"].ToInt();
			int prizeAttachType = prizeInfo["attach_type"].ToInt();
			int prizeCount = prizeInfo["attach_count"].ToInt();
			CommonUtil.SetIcon(rewardSprite, prizeObjectType, prizeAttachType);
			(rewardSprite.Find("rewardCount") as dfLabel).Text = prizeCount.ToString();
			// Integer division rounds down, so 25000 is shown as 2 in the "sliver_wan" format.
			if (prizeCount >= 10000)
			{
				(rewardSprite.Find("rewardCount") as dfLabel).Text = string.Format(StrDict.GetStr("sliver_wan"), (prizeCount / 10000).ToString());
			}
			(rewardSprite.Find("banner") as dfSprite).SpriteName = "0";
			// A slot that appears in the record is grayed, and its banner shows the first position
			// holding it, plus one.
			for (int k = 0; k < record.Length; k++)
			{
				if (record[k] == j)
				{
					rewardSprite.IsGray = true;
					(rewardSprite.Find("banner") as dfSprite).SpriteName = (k + 1).ToString();
					break;
				}
			}
			rewardSprite.Tag = new ItemTag(prizeObjectType, prizeAttachType);
			rewardSprite.Click += ShowDetail;
			bindControls.Add(rewardSprite);
		}
		spinnerBtn = roulettePanel.Find("spinnerBtn");
		spinnerBtn.Click += Play;
		MsgHandler.RegistRequestFun(eMsgRequestType.PL_REQUEST_ROULETTE, PlayResult);
		HuoDongListUI._HotDot();
	}

	private bool IsAcitive(Dictionary<string, object> ItemInfo)
	{
		// True only for a non-null entry whose taken_flag is false.
		if (ItemInfo != null && !ItemInfo["taken_flag"].ToBool())
		{
			return true;
		}
		return false;
	}

	public void ShowDetail(dfControl control, dfMouseEventArgs args)
	{
		ItemTag itemTag = (ItemTag)control.Tag;
		CommonUtil.ShowInfo(itemTag.objectType, itemTag.attachType);
	}

	private void startRotation(float destZ)
	{
		rotationDestZ = destZ;
		rotationSpeed = 0f;
		rotationZ = 0f;
		rotationStage = 1;
		zone.IsVisible = true;
		// The deceleration phase covers about 750° (75 × maxSpeed, the area under the 150-frame
		// ramp). Slowing therefore starts 750° before the goal, which is five full turns plus
		// destZ. With destZ 100, slowing starts at 1150 and the wheel stops at 1900.
		rotationStartDecelerateZ = 1800f - 75f * maxSpeed + destZ;
		rotationGoal = 1800f + destZ;
	}

	public void Play(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Clicks during a spin are ignored because rotationStage is not 0.
		if (rotationStage == 0)
		{
			if (!available)
			{
				CommonUtil.DisplayHint("roulette_not_available_hint");
				return;
			}
			WaitUIHandle.Start(20);
			Dictionary<string, object> request = new Dictionary<string, object>();
			request["flag"] = 1;
			Network.SendCommonMsg(eMsgEventID.EMSG_ROULETTE, request);
		}
	}

	private void GetReward()
	{
		CommonUtil.DisplayPrizeWithWebData(root.gameObject, resultMsg["prize_list"].ToMsg(), "getprice");
		dfSprite rewardSprite = roulettePanel.Find("reward" + resultIndex) as dfSprite;
		rewardSprite.IsGray = true;
		available = false;
		spinner.Find("spinnerBtn").IsGray = true;
		int i;
		// Finds the highest filled record position; i ends at -1 when the record is empty.
		for (i = 6; i >= 0 && record[i] == 0; i--)
		{
		}
		if (i >= 0)
		{
			long nowTime = TimeUtil.GetLocalTime(TimeUtil.GetServerStandardTimeStamp());
			// Weekday difference wrapped into 0–6. With the last reward on day 5 and today day 1,
			// 1 − 5 = −4 becomes 3, so the banner reads i + 1 + 3.
			int daysSinceLastReward = TimeUtil.GetWeekDays(nowTime).ToInt() - lastRewardWeekDay;
			if (daysSinceLastReward < 0)
			{
				daysSinceLastReward += 7;
			}
			(rewardSprite.Find("banner") as dfSprite).SpriteName = (i + 1 + daysSinceLastReward).ToString();
		}
		else
		{
			long creationTime = TimeUtil.GetLocalTime(GameData.roleProperty.CreateTime);
			long nowTime = TimeUtil.GetLocalTime(TimeUtil.GetServerStandardTimeStamp());
			// With no wins recorded, the banner counts weekdays since the role's creation day
			// instead.
			int daysSinceCreation = TimeUtil.GetWeekDays(nowTime).ToInt() - TimeUtil.GetWeekDays(creationTime);
			if (daysSinceCreation < 0)
			{
				daysSinceCreation += 7;
			}
			(rewardSprite.Find("banner") as dfSprite).SpriteName = (1 + daysSinceCreation).ToString();
		}
	}

	private void Update()
	{
		switch (rotationStage)
		{
		case 1:
			// Speeds up by 0.5° per frame until maxSpeed, then holds speed.
			rotationSpeed += acceleration;
			rotationZ += rotationSpeed;
			if (rotationSpeed >= maxSpeed)
			{
				rotationStage = 2;
			}
			break;
		case 2:
			rotationZ += rotationSpeed;
			// Switches to slowing once the precomputed start point is passed.
			if (rotationZ >= rotationStartDecelerateZ)
			{
				rotationStage = 3;
			}
			break;
		case 3:
			rotationSpeed -= deceleration;
			rotationZ += rotationSpeed;
			// Snapping to rotationGoal makes the wheel end exactly on destZ modulo 360, whichever
			// stop condition fired first.
			if (rotationSpeed <= 0f || rotationZ >= rotationGoal)
			{
				rotationSpeed = 0f;
				rotationZ = rotationGoal;
				rotationStage = 0;
				GetReward();
			}
			break;
		}
		spinner.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f - rotationZ));
		// Picks which 40° sector the highlight zone sits on. For example, 1900° becomes 100° after
		// mod 360, 100 / 40 = 2, so sectorIndex = 3 and the zone rotates -120°.
		int sectorIndex = Mathf.RoundToInt(rotationZ) % 360 / 40 + 1;
		zone.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -40 * sectorIndex));
		// Rounds the creation time down to a multiple of 86400 seconds, so the seven-day (604800
		// s) countdown runs from the start of that day.
		long creationDayStart = (int)(TimeUtil.GetLocalTime(GameData.roleProperty.CreateTime) / 86400) * 86400;
		long nowTime = TimeUtil.GetLocalTime(TimeUtil.GetServerStandardTimeStamp());
		string countdownText = TimeUtil.CovertSecondsToCountdownStr(604800 - (nowTime - creationDayStart));
		timeLabel.Text = countdownText;
	}

	public void PlayResult(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			resultIndex = msg["random_index"].ToInt();
			resultMsg = msg;
			// Aims at the centre of the 40° sector plus up to ±10° of jitter. Index 3 gives 100° ±
			// 10, which stays inside the 80°–120° sector.
			startRotation((resultIndex - 1) * 40f + 20f + UnityEngine.Random.Range(-10f, 10f));
		}
	}

	private void OnDestroy()
	{
		// Detaches every handler Init bound and drops the message registration, so nothing calls
		// into the destroyed panel.
		spinnerBtn.Click -= Play;
		foreach (dfControl bindControl in bindControls)
		{
			bindControl.Click -= ShowDetail;
		}
		MsgHandler.UnRegistRequestFun(eMsgRequestType.PL_REQUEST_ROULETTE, PlayResult);
	}

	public static void Create(dfControl r)
	{
		root = r;
		dfControl panelCtl = root.AddPrefabWithPosition("UIPanel/HuoDong/Roulette/RouletteRootPanel", new Vector3(0f, 0f, 0f));
		Roulette roulette = panelCtl.gameObject.AddComponent<Roulette>();
		roulette.Init();
	}

	/// <summary>
	/// Makes the same availability check as Init without building the panel. Dividing by 1000000
	/// leaves the seventh digit, which is non-zero when the record is full. Here the weekday test
	/// is skipped when lastRewardTime is 0.
	/// </summary>
	public static bool RouletteAvailable()
	{
		int recordDigits = GameData.roleProperty.roleData[47];
		long lastRewardTime = TimeUtil.GetLocalTime(GameData.roleProperty.roleData[48]);
		long nowTime = TimeUtil.GetLocalTime(TimeUtil.GetServerStandardTimeStamp());
		int weekDays = TimeUtil.GetWeekDays(lastRewardTime);
		recordDigits /= 1000000;
		if ((lastRewardTime != 0 && weekDays == TimeUtil.GetWeekDays(nowTime)) || recordDigits != 0)
		{
			return false;
		}
		return true;
	}
}
