/*
 * Holds integer handler ids, set from outside, for touch, mouse-down and mouse-up events;
 * TouchHitTest calls Touched when its ray hits this object.
 */
using UnityEngine;

	public class TouchHandler : MonoBehaviour
	{
		int luaHandler;
		bool hasHandler = false;
		int luaMouseDownHandler;
		int luaMouseUpHandler;
	
		void Start ()
		{
			
		}
	
		/// <summary>
		/// Setting LuaHandler marks it as set even when the value is 0, while the mouse handlers
		/// treat 0 as not set.
		/// </summary>
		public int LuaHandler {
			set {
				luaHandler = value;
				hasHandler = true;
			}
			get {
				return luaHandler;
			}
		}

		public int LuaMouseDownHandler {
			set {
				luaMouseDownHandler = value;
			}
			get {
				return luaMouseDownHandler;
			}
		}

		public int LuaMouseUpHandler {
			set {
				luaMouseUpHandler = value;
			}
			get {
				return luaMouseUpHandler;
			}
		}

		public void Touched ()
		{
			if (hasHandler) {
			
			}
		}

		public void MouseDown ()
		{
			if (luaMouseDownHandler != 0) {
			
			}
		}

		public void MouseUp ()
		{
			if (luaMouseUpHandler != 0) {
				
			}
			
		}
	}
