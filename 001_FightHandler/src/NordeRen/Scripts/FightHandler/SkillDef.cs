namespace NordeRen.Scripts.FightHandler
{
    public enum SkillObjectType
    {
        FlyObject,
        ColliderObject
    }

    /// <summary>
    /// Members start at 1, so a default or zero value matches no member.
    /// </summary>
    public enum SkillType
    {
        Targeted = 1,   //指向性对象
        Passive = 2,    //被动
        NoTargeted = 3  //无目标性
    }

    /// <summary>
    /// Members start at 1, so a zero value matches no member.
    /// </summary>
    public enum SkillDo
    {
        Modify = 1,
        CreateBuff = 2,
        CreateDebuff = 3,
        CreateObject = 4,
        CreateTimer = 5
    }

    /// <summary>
    /// None is implicitly 0, which keeps it distinct from the explicit 1 to 3.
    /// </summary>
    public enum TargetType
    {
        None,
        Ally = 1,
        Enemy = 2,
        EveryOne = 3
    }

    /// <summary>
    /// Returns an int ordering for two heroes, the shape a comparison sort expects.
    /// </summary>
    public delegate int SortDelegate(HeroController left, HeroController right);

    public enum SortFunc
    {
        None,
        HP,
        Power,
        LessHpAndDebuff
    }

    public enum ValueCalculate
    {
        None,
        NoCalculate = None,
        //CalDamage*fValue-value
        CalDamage = 1,
        //根据skill和buff获取伤害
        CaoCaoSkill = 2,
        PhysicalAttackDamage = 3,
        //施法精度
        SpecialAttackDamage = 4,
        //关羽伤害
        GuanYuAttackDamage = 5,
        //斩首伤害
        BeheadDamage = 6,
        //宰杀伤害
        SlayAttackDamage = 7,
        //boss伤害衰减伤害计算
        BossDamage2 = 8,
        //物理治疗
        PhysicalHeal = 9,
        //战鼓治疗计算
        PowerBonus = 10,
        //黄忠治疗的计算
        LevelHeal = 11,
        //医师治疗计算
        DoctorHeal = 12,
        //自身治疗计算
        SrcHpHeal = 13,
        //CalDamage = Constant + aog(unit)
        HealByCalDamage = 14,
        //最大生命损失 value(constant) + 自身最大生命 * param(基数 本来等于自身等级) /100  
        MaxHpDamage = 15,
    }

    /// <summary>
    /// Values are fixed explicitly from 0 to 10, so stored numbers keep their meaning if members
    /// are reordered.
    /// </summary>
    public enum TargetedSelectFunc
    {
        //目标范围为距离自己最近的单位
        NearestTarget = 0,
        //距离自己最远的目标
        FarthestTarget = 1,
        //主角目标
        MainHeroTarget = 2,
        //随机目标
        RandomTarget = 3,
        //最低生命
        LowestHpTarget = 4,
        //最高武力
        HighestPowerTarget = 5,
        //除自身外屏幕中央最近目标
        MidPosTarget = 6,
        //曼怡目标
        ManyiTarget = 7,
        //自身目标
        Me = 8,
        //最大debuff数量目标
        MostDebuffTarget = 9,
        //速度最快
        FirstTarget = 10,
    }

    /// <summary>
    /// Values are implicit except UseSkill = 6, so FrontSwing is 4, no member has 5, and BackSwing
    /// through InitState run from 7 to 18; inserting a member above a later one shifts every
    /// following value.
    /// </summary>
    public enum StateDef
    {
        //空状态
        None,
        //寻且找目标
        FindTarget,
        //锁定目标
        LockTarget,
        //施法准备
        StartCast,
        //前摆
        FrontSwing,
        //释放技能
        UseSkill = 6,
        //后摇
        BackSwing,
        //施法完毕
        CastFinished,
        //大招
        UsingSp,
        //无目标
        NoTarget,
        //战斗结束
        FightEnd,
        //等待下一波上来
        GotoNext,
        //施法中断
        Interrupt,
        //引导开始
        StartChannel,
        //引导状态
        Channeling,
        //死亡
        Dead,
        //引导结束
        ChannelEnd,
        //初始化状态
        InitState,
        ApproachTarget = FindTarget,
        RetreatFromTarget
    }

    /// <summary>
    /// The single argument is passed as object, so a handler must cast it back to the type it
    /// expects.
    /// </summary>
    public delegate void TimerHandler(object Arg);
}
