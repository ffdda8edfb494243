/*
 * Holds the current role's family data in one lazily created shared object that the family screens
 * read from. Clear discards it, and the next Instance access builds a new object whose collections
 * stay null until they are filled.
 */
using System.Collections.Generic;

class FamilyInfoData
{
    private static FamilyInfoData _instance;
    public static Dictionary<string, object> FightEndMsg;
    public List<FamilyInfoBase> FamilyList;

    public Dictionary<long, bool> OwnerAlreadyApplyIdList;

    public MyFamilyInfo OwnerFamilyInfo;

    public List<FamilyMemberInfo> FamilyMemberList;

    public Dictionary<long, FamilyMemberInfo> FamilyMemberDic;

    public List<FamilyApplicationInfo> ApplycationList;

    public List<FamilyLogInfo> LogList;

    public RoleFamilyData RoleFamilyDataObject;
    public FamilyBossData BossData;
    public List<FamilyBossPrize> BossPrizeList;
    public int PrizeContribution;

    public static FamilyInfoData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FamilyInfoData();
            }
            return _instance;
        }
    }

    public static void Clear()
    {
        _instance = null;
        FightEndMsg = null;
    }

    /// <summary>
    /// Checks for an existing object without creating one, unlike Instance.
    /// </summary>
    public static bool HasInstance()
    {
        if (_instance == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the integer mean of member levels, truncated: levels 10, 11 and 13 sum to 34, and 34
    /// / 3 returns 11. A null list returns 0.
    /// </summary>
    public int GetAverageLevel()
    {
        if (FamilyMemberList == null)
        {
            return 0;
        }

        int level = 0;
        for (int i = 0; i < FamilyMemberList.Count; i++)
        {
            level += FamilyMemberList[i].Level;
        }
        return level / FamilyMemberList.Count;
    }
}
