/// <summary>
/// Holds references to the dfGUI controls of one skill tree entry; every field starts null and it
/// has no behaviour.
/// </summary>
public class SkillConfigTree
{
	public dfControl Lock = null;
	public dfSprite TreeSprite = null;
	public dfControl TreeQuan = null;
	public dfLabel TreeName = null;
	public dfLabel TreeLevelColor = null;
	public dfLabel TreeLevel = null;
	public dfControl TreeLevelIcon = null;
	public dfControl New = null;
	public dfControl TreeBubble = null;
}
