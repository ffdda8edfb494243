/// <summary>
/// Holds dfControl, dfSprite and dfLabel references with no methods of its own, so every field
/// stays null until other code assigns it.
/// </summary>
internal class ManYibossStatus
{
    public dfControl MainPanel;
    /// <summary>
    /// The W, E and F prefixes on the fields below match WaitPanel, EndPanel and FightPanel.
    /// </summary>
    public dfControl WaitPanel;
    public dfControl EndPanel;
    public dfControl FightPanel;

    // 等待阶段
    public dfSprite WNPCIcon;
    public dfLabel WNPCName;
    public dfLabel WArriveTime;

    // 结束阶段
    public dfLabel ETopName;
    public dfLabel ETopDamage;
    public dfSprite EBossIcon;
    public dfLabel EBossName;
    public dfControl ECheckBtn;

    // 战斗阶段
    public dfSprite FHPBar;
    public dfLabel FNPCName;
    public dfSprite FBossIcon;
    public dfSprite FNPCIcon;
    public dfLabel FHPPoint;
    public dfLabel FBossName;
    public dfControl FFightBtn;
}
