/*
 * Draws an IMGUI scrollable text area over a dfControl's screen rectangle while that control is
 * visible, keeping the text and scroll offset between frames; mouse exit clears IMGUI focus and a
 * click unfocuses dfGUI's active control.
 */
using UnityEngine;

public class GUI_MultiTextBox : MonoBehaviour
{	
	public dfControl parentDFControl;
	
	public Rect rectangle;
	
	public string text = "You can write in here";
	public Vector2 scrollPosition;
	
	void Start()
	{
		rectangle = parentDFControl.GetScreenRect();
		// Read once in Start: a 200x100 rect at (0,0) becomes 190x95 at (5,5), since width and
		// height shrink from the top-left.
		rectangle.center += new Vector2(5,5);
		rectangle.height -= 5f;
		rectangle.width -= 10f;
	}
	
	
	void OnGUI()
	{
		if(parentDFControl.IsVisible)
		{
			GUILayout.BeginArea(rectangle);
           	scrollPosition = GUILayout.BeginScrollView (scrollPosition);
            text = GUILayout.TextArea (text);
            GUILayout.EndScrollView();
			GUILayout.EndArea();
			
			GUI.SetNextControlName(string.Empty);
		}	
	}
	
	void OnMouseExit()
	{
		GUI.FocusControl(string.Empty);
	}
	
	void OnMouseDown()
	{
		dfControl activeControl = dfGUIManager.ActiveControl;
		
		if (activeControl != null)
		{
			activeControl.Unfocus();
		}	
	}
}
