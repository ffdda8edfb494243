namespace DataInterface
{
	#region

	/// <summary>
	/// Column indexes of the attachment table; ColumnCount is always last and equals the number of
	/// columns, four here.
	/// </summary>
	internal enum eAttachField
	{
		ObjectType = 0,		// 附属物体类型
		AttachType,			// 附属类型
		AttachLevel,		// 附属物体等级
		AttachCount,		// 附属数量
		/// <summary>
		/// Keep ColumnCount last so it stays equal to the column total when a column is inserted
		/// above it.
		/// </summary>
		ColumnCount,
	}

	internal enum eCheckinBonusField
	{
		DayIndex = 0,
		PrizeList,
		ColumnCount,
	}

	internal enum eCheckinPrizeField
	{
		/// <summary>
		/// The members take consecutive values from zero, so their order must match the column
		/// order in the table data.
		/// </summary>
		DayIndex = 0,		// 表示签到的第几天
		Times,				// 签到次数（已弃用）
		VipLevel,			// 需要vip等级
		PrizeList,			// 将奖励分成两部分，其与奖励物品id的区间
		ColumnCount,
	}

	internal enum eCortegeAdvanceNeedField		// 英雄其他的进阶需求表
	{
		AdvanceLevel = 0,	// 进阶等级
		Cards,				// 需要进阶卡
		Tokens,				// 需要筹码
		MinLevel,			// 将要进阶的武将的最低等级
		SilverCoin,			// 需要金币
		ColumnCount,
	}

    internal enum eCortegeAdvanceNeedForRoleField//英雄是否可以进阶
    {
        AdvanceLevel = 0,	// 角色的进阶等级
        Tokens,				// 角色的筹码
        MinLevel,			// 最低等级
        SilverCoin,			// 需要消耗的金币
        ColumnCount,
    }

	/// <summary>
	/// AdvanceLevelN holds the card count to go from level N to N+1, so this table covers levels 1
	/// to 9 in eight columns.
	/// </summary>
	internal enum eCortegeAdvanceNeedOtherField
	{
		TypeID = 0,			// 英雄的TypeID
		AdvanceLevel1,		// 该英雄1到2需要的进阶卡数目
		AdvanceLevel2,		// 该英雄2到3需要的进阶卡数目
		AdvanceLevel3,		// 该英雄3到4需要的进阶卡数目
		AdvanceLevel4,		// 该英雄4到5需要的进阶卡数目
		AdvanceLevel5,		// 该英雄5到6需要的进阶卡数目
		AdvanceLevel6,		// 该英雄6到7需要的进阶卡数目
		AdvanceLevel7,		// 该英雄7到8需要的进阶卡数目
		AdvanceLevel8,		// 该英雄8到9需要的进阶卡数目
		/// <summary>
		/// ColumnCount is 9: TypeID plus eight advance columns.
		/// </summary>
		ColumnCount,
	}

	/// <summary>
	/// Column order must match the hero advance table; ColumnCount is 12 here.
	/// </summary>
	internal enum eCortegeAdvanceValuesField	// 英雄进阶表
	{
		CortegeID = 0,		// 英雄ID
		AdvanceLevel,		// 英雄进阶等级
		HpPlus,				// 增加的生命值
		PhysicalAttackPlus,	// 增加的物理攻击
		PhysicalDefencePlus,// 增加的物理防御
		MagicAttackPlus,	// 增加的法术攻击
		MagicDefencePlus,	// 增加的法术防御
		VeracityPlus,		// 增加的准确
		DuckPlus,			// 增加的闪避
		OpenTalentID,		// 解锁的天赋ID
		TalentType,			// 天赋类型
		TalentListStr,		// 天赋列表
		ColumnCount,
	}

	internal enum eCortegeExperienceField		// 英雄升级表
	{
		Level = 0,			// 等级
		Exp,				// 所需经验
		SilverRate,			// 银币附加
		ColumnCount,
	}

	internal enum eCortegeMaxAdvanceNumberField	// 英雄最大进阶等级表
	{
		Quality = 0,		// 英雄品质
		MaxAdvanceNumber,	// 最大进阶等级
		ColumnCount,
	}

	internal enum eDuobaoPrizeField				// 夺宝经验奖励表
	{
		Level = 0,			// 玩家等级
		SilverCoin,			// 银币数目
		Experience,			// 经验数目
		ColumnCount,
	}

	internal enum eFateEffectField				// 缘分效果表
	{
		Type = 0,			// 效果类型
		Value,				// 效果值
		ColumnCount,
	}

	/// <summary>
	/// DesType and DesTypeList are read by index, so reordering them shifts every later column.
	/// </summary>
	internal enum eFateField					// 缘分表
	{
		FateId = 0,			// 缘分Id
		FateEffect,			// 缘分效果
		SrcTypeId,			// 起始类型Id
		DesType,			// 目标类型
		DesTypeList,		// 目标类型列表
		ColumnCount,
	}

	#endregion

	public enum eHttpMethodType
	{
		GET,
		POST,
	};
}
