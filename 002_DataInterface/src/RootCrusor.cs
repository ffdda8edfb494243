/*
 * Makes a dfPanel follow the mouse while visible, converting screen position to GUI coordinates
 * and subtracting half the panel size, read once in Start, so the panel sits centred on the
 * pointer.
 */
using UnityEngine;

public class RootCrusor : MonoBehaviour
{

    private dfPanel myCursorPanel;
    private Vector3 offset;

    void Start()
    {
        myCursorPanel = GetComponent<dfPanel>();
        offset.x = myCursorPanel.Size.x / 2f;
        offset.y = myCursorPanel.Size.y / 2f;
        offset.z = 0;
    }

    void Update()
    {
        if (myCursorPanel.IsVisible)
        {
            setPosition(Input.mousePosition);
        }
    }

    void setPosition(Vector3 pos)
    {
        pos = myCursorPanel.GetManager().ScreenToGui(pos);
        myCursorPanel.RelativePosition = pos - offset;
    }
}
