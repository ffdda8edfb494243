/*
 * Turns a nested server message of string-keyed dictionaries into typed state for a ranked
 * challenge mode. Parse reads the "plus_data" section into player counters, a prize table and two
 * lists, and builds one LouLanEnemyInfo per enemy entry. List-shaped sections arrive as
 * dictionaries keyed "1", "2", … and are read in that numeric order, so a list position follows
 * its key. PrizeCortege looks up the prize table with the parsed PrizeIndex, so it only gives a
 * value after Parse has filled both.
 */
using System;
using System.Collections.Generic;

public class LouLanEnemyInfo
{
	/// <summary>
	/// Every key read here must be present in info; a missing one makes the dictionary indexer
	/// throw KeyNotFoundException.
	/// </summary>
	public LouLanEnemyInfo(Dictionary<string, object> info)
	{
		this.Order = info["order"].ToInt();
		this.ChallengeScore = info["challenge_score"].ToInt();
		this.Id = info["id"].ToLong();
		this.Rank = info["rank"].ToInt();
		this.Challenged = info["challenged"].ToBool();
		this.ShowType = info["show_type"].ToInt();
		this.Power = info["power"].ToInt();
		this.Type = info["type"].ToInt();
		this.WinScore = info["win_score"].ToInt();
		this.Level = info["level"].ToInt();
		this.Name = info["name"].ToString();
		this.CortegeList = new List<int>();
		Dictionary<string, object> alist = info["cortege_list"].ToMsg();
		// The cortege_list keys must run from "1" to Count with no gaps: with keys "1", "2" and
		// "4", Count is 3 and the lookup of "3" throws.
		for (int i = 1; i <= alist.Count; i++)
		{
			this.CortegeList.Add(alist[i.ToString()].ToInt());
		}
	}

	public long Id;

	public string Name;

	private bool Challenged;

	public int Order;

	public int Type;

	public int ShowType;

	public int Level;

	public int Power;

	public int Rank;

	public int ChallengeScore;

	public int WinScore;

	public List<int> CortegeList;
}
public class LouLanData
{
	public int PrizeCortege
	{
		get
		{
			// Throws KeyNotFoundException when PrizeIndex is not a key of the table, which
			// includes any read before the first Parse, while the table is still empty.
			return this.PrizeCortegeDict[this.PrizeIndex];
		}
	}

	public int NextPrizeCortege
	{
		get
		{
			return this.PrizeCortege;
		}
	}

	public void Parse(Dictionary<string, object> msg)
	{
		Print.P(new object[]
		{
			msg
		});
		Dictionary<string, object> plusData = msg["plus_data"].ToMsg();
		this.ShowTop = plusData["show_top"].ToBool();
		this.IsOpen = plusData["is_open"].ToBool();
		this.StreakScore = plusData["streak_score"].ToInt();
		this.Background = plusData["background"].ToInt();
		this.Rank = plusData["rank"].ToInt();
		this.Score = plusData["score"].ToInt();
		this.BoughtCount = plusData["bought_count"].ToInt();
		this.FightChance = plusData["fight_chance"].ToInt();
		this.Streak = plusData["streak"].ToInt();
		this.RefreshChance = plusData["refresh_chance"].ToInt();
		this.MaxFightChance = plusData["max_fight_chance"].ToInt();
		this.MaxRefreshChance = plusData["max_refresh_chance"].ToInt();
		this.PrizeIndex = plusData["prize_index"].ToInt();
		this.MinLevel = plusData["change_min_level"].ToInt();
		this.MinWeeks = plusData["change_min_times"].ToInt();
		this.CurWeeks = plusData["change_cur_times"].ToInt();
		// Clearing first makes each Parse replace the previous data instead of appending to it,
		// and the two lists below are handled the same way.
		this.PrizeCortegeDict.Clear();
		Dictionary<string, object> cortegePrizes = plusData["cortege_prize_list"].ToMsg();
		foreach (KeyValuePair<string, object> cortegePrize in cortegePrizes)
		{
			// Dictionary.Add throws if two keys of the message convert to the same int.
			this.PrizeCortegeDict.Add(cortegePrize.Key.ToInt(), cortegePrize.Value.ToInt());
		}
		this.TopList.Clear();
		Dictionary<string, object> topEntries = plusData["top_list"].ToMsg();
		for (int i = 1; i <= topEntries.Count; i++)
		{
			this.TopList.Add(new LouLanTopInfo(topEntries[i.ToString()].ToMsg()));
		}
		this.EnemyList.Clear();
		Dictionary<string, object> enemyEntries = plusData["enemy_list"].ToMsg();
		for (int j = 1; j <= enemyEntries.Count; j++)
		{
			this.EnemyList.Add(new LouLanEnemyInfo(enemyEntries[j.ToString()].ToMsg()));
		}
	}

	public bool ShowTop;

	public bool IsOpen;

	public int StreakScore;

	public int Background;

	public int Rank;

	public int Score;

	public int BoughtCount;

	public int FightChance;

	public int Streak;

	public int RefreshChance;

	public int MaxFightChance;

	public int MaxRefreshChance;

	public int PrizeIndex;

	public int MinLevel;

	public int MinWeeks;

	public int CurWeeks;

	public Dictionary<int, int> PrizeCortegeDict = new Dictionary<int, int>();

	public List<LouLanTopInfo> TopList = new List<LouLanTopInfo>();

	public List<LouLanEnemyInfo> EnemyList = new List<LouLanEnemyInfo>();
}
