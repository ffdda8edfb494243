using UnityEngine;

/// <summary>
/// Sits on a 3D building or model of a scene. The scene's touch control calls MouseDown, MouseUp and
/// Touched (a tap) on what its ray hits; each passes the building's Tag on to the handler set for it.
/// </summary>
public class ClickHandler : MonoBehaviour
{
    public MouseEventBuidlingHandler Handler;
    public MouseEventBuidlingHandler MouseDownHandler;
    public MouseEventBuidlingHandler MouseUpHandler;
    public int Tag;

    public void Touched(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (Handler != null)
        {
            Handler(control, mouseEvent, Tag);
        }
    }

    public void MouseDown(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (MouseDownHandler != null)
        {
            MouseDownHandler(control, mouseEvent, Tag);
        }
    }

    public void MouseUp(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (MouseUpHandler != null)
        {
            MouseUpHandler(control, mouseEvent, Tag);
        }
    }
}
