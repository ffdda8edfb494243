/*
 * Spins the object tagged choujiangobj about the vertical axis while the mouse is dragged
 * horizontally past a 15-unit threshold, through the dfControl mouse callbacks. On release after a
 * drag, OnCityMouseUp picks a snap angle of 0, 120, 240 or 360 degrees and stores the remaining
 * turn in movedelta. Update then eases toward it until less than 0.1 degree is left.
 */
using UnityEngine;

public class ChouJiangPanel : MonoBehaviour {
	GameObject choujiangobj;
	float isMoveThreshold = 15.0f;
	bool isDown;
	bool isMoved;
	Vector2 mouseStart;
	private float movedelta;
	private float movetime = 0.2f;
	private int order;
 	private int begin_move_fun;
	 private int end_move_fun;
	
	// Use this for initialization
	void Start () {
    	GameObject controller_obj = GameObject.FindGameObjectWithTag("GameController");
		GameController controller = (GameController) controller_obj.GetComponent(typeof(GameController));
		choujiangobj = GameObject.FindWithTag("choujiangobj");
	}
	
	bool RotateCamera(Vector3 rotate)
	{  	
		choujiangobj.transform.Rotate(rotate);          
	    return true;                             
	} 
	public void OnCityMouseMove(dfControl source, dfMouseEventArgs args)                              
	{   
		if(isDown && choujiangobj != null)      
		{                              
			if(!isMoved)                             
			{                              
				if(Mathf.Abs(args.Position.x - mouseStart.x) > isMoveThreshold)             
				{                             
					isMoved = true;                          
				}                             
	         }                        
			if(isMoved)                      
			{                                  
				// Dragging right turns the object negatively about world up, at 0.3 degrees per
				// unit of mouse movement.
				RotateCamera(-Vector3.up * args.MoveDelta.x * 0.3f);                           
			}                                          
		}                  
	}   
	public void OnCityMouseDown(dfControl source, dfMouseEventArgs args)                               
	{                              
		isDown = true;                  
		isMoved = false;               
		mouseStart = args.Position;                     
	}                
	void Update()           
	{                           
		if(isDown == false)              
		{ 
			// Each frame turns movedelta / movetime × deltaTime. At 60 fps with movetime 0.2, that
			// is about 8% of what remains, so the turn slows as it nears the snap angle.
			if(Mathf.Abs(movedelta) > 0.1)
			{
				float d = movedelta/movetime * Time.deltaTime;
				RotateCamera(Vector3.up * d);
				movedelta -= d;
			}
			if(isMoved && Mathf.Abs(movedelta) < 5f)              
			{ 
				isMoved = false;             
			}          
			
		}              
	}       
	//LaJiang 松手
	public void OnCityMouseUp(dfControl source, dfMouseEventArgs args)                             
	{                           
		isDown = false;                     
		if(!isMoved)                      
			return;
		// Example: y = 200 falls in (180, 300], giving order 2 and movedelta 40 toward 240. y =
		// 330 gives 30 toward 360, and y = 20 gives -20 back to 0. y = exactly 60 matches no
		// branch and leaves movedelta at 0.
		float y = choujiangobj.transform.rotation.eulerAngles.y;
		movedelta = 0;
		if(y > 300f)
		{
			order = 1;
			movedelta += (360f - y);
		}
		if(y > 180 && y <= 300f)
		{
			order = 2;
			movedelta += (240f - y);
		}
		
		
		if(y > 60 && y <= 180f)
		{
			order = 3;
			movedelta += (120f - y);
		}			
		
		if(y < 60f)
		{
			order = 1;
			movedelta = 0 - y;
		}

	}   
	public void SetCallback(int args1 , int args2)                  
	{    
		begin_move_fun = args1;                    
		end_move_fun = args2;                 
	}
}
