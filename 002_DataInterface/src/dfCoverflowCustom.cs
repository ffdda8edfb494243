using UnityEngine;

/// <summary>
/// The collection book's page flipper: its child controls stand side by side with the selected one
/// centred. A horizontal swipe over it turns one page and raises SelectedIndexChanged; setting
/// selectedIndex from code turns the page without the event.
/// </summary>
public class dfCoverflowCustom : dfControl
{
    public int selectedIndex;
    // Shortest swipe, in GUI pixels, that turns a page.
    public float swipeDistance = 40f;

    public event ValueChangedEventHandler<int> SelectedIndexChanged;

    private Vector2 _downPosition;

    void Awake()
    {
        MouseDown += OnCoverflowMouseDown;
        MouseUp += OnCoverflowMouseUp;
    }

    void OnDestroy()
    {
        MouseDown -= OnCoverflowMouseDown;
        MouseUp -= OnCoverflowMouseUp;
    }

    void OnCoverflowMouseDown(dfControl control, dfMouseEventArgs mouseEvent)
    {
        _downPosition = mouseEvent.Position;
    }

    void OnCoverflowMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
    {
        float dx = mouseEvent.Position.x - _downPosition.x;
        if (Mathf.Abs(dx) < swipeDistance)
        {
            return;
        }
        // A swipe to the left shows the next page.
        int next = System.Math.Max(0, System.Math.Min(selectedIndex + (dx < 0 ? 1 : -1), Controls.Count - 1));
        if (next == selectedIndex)
        {
            return;
        }
        selectedIndex = next;
        if (SelectedIndexChanged != null)
        {
            SelectedIndexChanged(this, selectedIndex);
        }
    }

    void LateUpdate()
    {
        var pages = Controls;
        for (int i = 0; i < pages.Count; i++)
        {
            dfControl page = pages[i];
            float x = (i - selectedIndex) * page.Width + (Width - page.Width) / 2f;
            page.RelativePosition = new Vector3(x, page.RelativePosition.y, page.RelativePosition.z);
        }
    }
}
