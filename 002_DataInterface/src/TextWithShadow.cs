/*
 * Keeps a main TextMesh and an optional shadow TextMesh in step. Text, character size, font size
 * and anchor are written to both, while colour goes only to the main mesh, so the shadow keeps its
 * own colour. Every setter needs textMesh assigned and skips a null shadow.
 */
using UnityEngine;

public class TextWithShadow : MonoBehaviour {
	public TextMesh textMesh;
	public TextMesh shadowTextMesh;

	public void SetShadowText(string text)
	{
		textMesh.text = text;
		if(shadowTextMesh != null)
		{
			shadowTextMesh.text = text;
		}
	}
	
	public void SetShadowCharacterSize(float size)
	{
		textMesh.characterSize = size;
		if(shadowTextMesh != null)
		{
			shadowTextMesh.characterSize = size;
		}
	}

	public void SetShadowFontSize(int size)
	{
		textMesh.fontSize = size;
		if(shadowTextMesh != null)
		{
			shadowTextMesh.fontSize = size;
		}
	}

	public void SetTextColor(Color color)
	{
		textMesh.color = color;
	}

	public void SetAnchor(int anchor)
	{
		// Codes 1 to 9 walk a 3×3 grid row by row from the top left, so 6 gives MiddleRight. Any
		// other value, 0 included, falls back to MiddleCenter.
		TextAnchor textAnchor = TextAnchor.MiddleCenter;
		switch (anchor) {
		case 1:
			textAnchor = TextAnchor.UpperLeft;
			break;
		case 2:
			textAnchor = TextAnchor.UpperCenter;
			break;
		case 3:
			textAnchor = TextAnchor.UpperRight;
			break;
		case 4:
			textAnchor = TextAnchor.MiddleLeft;
			break;
		case 5:
			textAnchor = TextAnchor.MiddleCenter;
			break;
		case 6:
			textAnchor = TextAnchor.MiddleRight;
			break;
		case 7:
			textAnchor = TextAnchor.LowerLeft;
			break;
		case 8:
			textAnchor = TextAnchor.LowerCenter;
			break;
		case 9:
			textAnchor = TextAnchor.LowerRight;
			break;
		}
		textMesh.anchor = textAnchor;
		if(shadowTextMesh != null)
		{
			shadowTextMesh.anchor = textAnchor;
		}
	}
}
