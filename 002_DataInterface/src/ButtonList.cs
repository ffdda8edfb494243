/// <summary>
/// Bundles a button's name, integer tag and mouse event handler together.
/// </summary>
public class ButtonList
{
	public string name;

	public int tag;

	public MouseEventHandler handleProcess;

	public ButtonList(string name, int tag, MouseEventHandler h)
	{
		this.name = name;
		this.tag = tag;
		this.handleProcess = h;
	}
}
