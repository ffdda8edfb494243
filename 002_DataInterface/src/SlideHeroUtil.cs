/*
 * Turns horizontal drags on a listened control into a three-model carousel swipe. While the button
 * is down, DragUpdate repositions and rescales the middle, left and right models every 0.03 s from
 * the drag offset. On release, EndDrag picks a return, a left swipe or a right swipe, and
 * ResetUpdate animates there in ten steps before calling the callback with 0, 1 or 2. Listen must
 * be called first to supply the models, the callback and the control.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlideHeroUtil : MonoBehaviour
{
	public delegate void SlideCallBack( int flag );

    private dfControl listenPanel;
	HeroModel MidModel;
	HeroModel LeftModel;
	HeroModel RightModel;
	
	Vector2 dragStartPos;
	Vector3 roleStartPos;
	Vector3 leftStartPos;
	Vector3 rightStartPos;
	
	Vector2 dragEndPos;

	bool singleFlag = false;
	int resetType;
	
	SlideCallBack returnFinish;

	bool dragEnable = true;
	
	public void Create()
	{
	}
	
    /// <summary>
    /// The models and callback are replaced on every call, but the mouse handlers move only when
    /// the control changes, so repeated calls never subscribe twice.
    /// </summary>
    public void Listen( HeroModel left, HeroModel middle, HeroModel right, dfControl listener, SlideCallBack success )
	{
        LeftModel = left;
        MidModel = middle;
        RightModel = right;
        returnFinish = success;

        if( object.ReferenceEquals( listener, listenPanel ) == false )
		{
            if (listenPanel != null)
            {
                listenPanel.MouseDown -= StartDrag;
                listenPanel.MouseUp -= EndDrag;
            }

            listenPanel = listener;

            listenPanel.MouseDown += StartDrag;
            listenPanel.MouseUp += EndDrag;
        }
	}

	/// <summary>
	/// Below 0.2 the factor drops to 0, so the model vanishes rather than shrinking further; above
	/// 1 it is capped at 1.
	/// </summary>
	float TruncateScale( float input )
	{
		if( input < 0.2f ) return 0;
		if( input > 1.0f ) return 1.0f;
		return input;
	}

	float TruncatePosition( float input )
	{
		if( input < 0 ) return 0;
		if( input > 1.0f ) return 1.0f;
		return input;
	}

	/// <summary>
	/// Offsets are GUI pixels divided by 500, and each model is drawn at half its scale factor.
	/// Example: a drag of +250 gives the middle model scale 0.25, moved +0.5 along x and up 0.15;
	/// the left factor is 0.5, and the right factor is -0.5, which truncates to 0.
	/// </summary>
	void UpdateModelAttr( float newX, float tempScale, float leftScale, float rightScale, float rightY, float leftY )
	{
		tempScale = TruncateScale( tempScale );
		leftScale = TruncateScale( leftScale );
		rightScale = TruncateScale( rightScale );

		MidModel.SetLocalScale( new Vector3( 0.5f * tempScale, 0.5f * tempScale, 0.5f * tempScale ) );
		LeftModel.SetLocalScale( new Vector3( 0.5f * leftScale, 0.5f * leftScale, 0.5f * leftScale ) );
		RightModel.SetLocalScale( new Vector3( 0.5f * rightScale, 0.5f * rightScale, 0.5f * rightScale ) );

		rightY = TruncatePosition( rightY );
		leftY = TruncatePosition( leftY );

		float movePermillage = (newX - dragStartPos.x) / 500.0f;
		MidModel.SetLocalPosition( new Vector3( roleStartPos.x + movePermillage, roleStartPos.y + 0.3f * Mathf.Abs(movePermillage), roleStartPos.z ) );
		LeftModel.SetLocalPosition( new Vector3( rightStartPos.x + movePermillage, rightStartPos.y - 0.3f * rightY, rightStartPos.z ) );
		RightModel.SetLocalPosition( new Vector3( leftStartPos.x + movePermillage, leftStartPos.y - 0.3f * leftY, leftStartPos.z ) );
	}
	
	/// <summary>
	/// Runs until EndDrag stops it by name, which works because StartDrag starts it by name.
	/// </summary>
	IEnumerator DragUpdate()
	{
		while( true )
		{
            Debug.Log(1);
			yield return new WaitForSeconds( 0.03f );
			Vector2 newPos = listenPanel.GetManager().ScreenToGui( Input.mousePosition );

			// The drag offset is clamped to ±600 pixels.
			if( newPos.x > dragStartPos.x + 600 ) newPos.x = dragStartPos.x + 600;
			if( newPos.x < dragStartPos.x - 600 ) newPos.x = dragStartPos.x - 600;
			
			float tempScale = 1.0f - Mathf.Abs( newPos.x - dragStartPos.x ) / 500.0f;
			float leftScale = ( newPos.x - dragStartPos.x ) / 500.0f;
			float rightScale = - ( newPos.x - dragStartPos.x ) / 500.0f;
			float rightY = - ( newPos.x - dragStartPos.x ) / 500.0f;
			float leftY = ( newPos.x - dragStartPos.x ) / 500.0f;

			UpdateModelAttr( newPos.x, tempScale, leftScale, rightScale, rightY, leftY );
		}
	}
	
	/// <summary>
	/// Records the drag start and the three models' local positions, which every later tick offsets
	/// from. Drags are ignored while singleFlag is set.
	/// </summary>
	public void StartDrag( dfControl control, dfMouseEventArgs mouseEvent)
	{
		if( dragEnable == false ) return;
		if( singleFlag ) return;
		dragStartPos = listenPanel.GetManager().ScreenToGui( Input.mousePosition );
		roleStartPos = MidModel.transform.localPosition;
		leftStartPos = LeftModel.transform.localPosition;
		rightStartPos = RightModel.transform.localPosition;
		StartCoroutine("DragUpdate");
 	}
	
	public void EndDrag( dfControl control, dfMouseEventArgs mouseEvent )
	{
		if( dragEnable == false ) return;
		if( singleFlag ) return;
		StopCoroutine("DragUpdate");
		dragEndPos = listenPanel.GetManager().ScreenToGui( Input.mousePosition );
		if( dragEndPos.x > dragStartPos.x + 600 ) dragEndPos.x = dragStartPos.x + 600;
		if( dragEndPos.x < dragStartPos.x - 600 ) dragEndPos.x = dragStartPos.x - 600;
		// Under 250 pixels the models return (0); at -250 or less the swipe goes left (1); at +250
		// or more it goes right (2).
		if( Mathf.Abs( dragEndPos.x - dragStartPos.x ) < 250 ) resetType = 0;
		if( dragEndPos.x - dragStartPos.x <= -250 ) resetType = 1;
		if( dragEndPos.x - dragStartPos.x >= 250 ) resetType = 2;

		// Dragging stays off until ResetUpdate finishes, so a new press cannot start during the
		// reset.
		dragEnable = false;
		StartCoroutine("ResetUpdate");
		
	}


	/// <summary>
	/// Moves linearly from dragEndPos to the target over 10 ticks of 0.03 s; the target is the
	/// start point for 0, and start - 500 or start + 500 for the swipes. Example: a release at +300
	/// with type 2 reaches +320 after the first tick and +500 on the tenth.
	/// </summary>
	IEnumerator ResetUpdate()
	{
		int resetTime = 0;

		while( true )
		{
			yield return new WaitForSeconds( 0.03f );
			resetTime ++;
			float resetX = 0;
			switch( resetType )
			{
				case 0 :
                    resetX = dragEndPos.x + (dragStartPos.x - dragEndPos.x) * resetTime / 10.0f;
					break;
				case 1 :
					resetX = dragEndPos.x + ( dragStartPos.x - 500 - dragEndPos.x ) * resetTime / 10.0f;
					break;
				case 2 :
					resetX = dragEndPos.x + ( dragStartPos.x + 500 - dragEndPos.x ) * resetTime / 10.0f;
					break;
			}

			float tempScale = 1.0f - Mathf.Abs( resetX - dragStartPos.x ) / 500.0f;
			float leftScale = ( resetX - dragStartPos.x ) / 500.0f;
			float rightScale = - ( resetX - dragStartPos.x ) / 500.0f;
			float rightY = - ( resetX - dragStartPos.x ) / 500.0f;
			float leftY = ( resetX - dragStartPos.x ) / 500.0f;
			
			UpdateModelAttr( resetX, tempScale, leftScale, rightScale, rightY, leftY );
			
			// After stopping, the callback receives resetType and dragging is enabled again.
			if( resetTime >= 10 )
			{
				StopCoroutine("ResetUpdate");
				returnFinish( resetType );
				dragEnable = true;
			}
		}
	}
	/// <summary>
	/// Unhooks the handlers so the control does not call into a destroyed component.
	/// </summary>
	public void OnDestroy()
	{
        if (listenPanel != null)
        {
            listenPanel.MouseDown -= StartDrag;
            listenPanel.MouseUp -= EndDrag;
        }
	}
}
