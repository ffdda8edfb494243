/*
 * Drag-scrolls the container panel with inertia and an edge bounce, and draws slot controls as
 * their slots come into view. Each frame ScrollPos is derived from how far the container has moved
 * from its starting x, and the visible range is computed from ScrollPos, ViewWidth and the
 * manager's slot widths. The mouse handlers take dfControl event arguments, and dragging, coasting
 * and bouncing all stop while the manager's isAnimating is set.
 */
using System;
using UnityEngine;

namespace NordeRen.UI.Tollgate {
	[RequireComponent(typeof(dfPanel))]
	public class TollgateFlow : MonoBehaviour {

		public dfPanel container;
		public dfPanel parentPanel;
		/// <summary>
		/// How far past an edge the container may go before it is pulled back even while still
		/// coasting.
		/// </summary>
		public float bounceThreshold;
		public float friction;
		public float bounceSpeed;
		public bool IsDirty {
			get;set;
		}
		/// <summary>
		/// How far the content has been scrolled from its starting x; it grows as the container
		/// moves left.
		/// </summary>
		public float ScrollPos {
			get;set;
		}
		public float ViewWidth {
			get;set;
		}

		private float _speed;
		private float direction;

		private bool _isMouseDown;
		private float _initPosition;
		private bool _needBounce;
		private float _bounceDir;
		private float _containerWidth;
		/// <summary>
		/// Furthest the content may scroll left; 0 when the content is no wider than the parent.
		/// </summary>
		private float _deltaWidth;
		private float _bounceDestination;
		private Vector2 _touchStartPosition;
		private Vector2 screenSize;
		private Camera mainCamera;
		private TollgateControlsManager _tollgateControlsManager;
		private Range _currentRange = null;

		void Awake () {
			
		}

		// Use this for initialization
		void Start () {
			if (null == container) {
				container = GetComponent <dfPanel>();		
			}

			if (null == parentPanel) {
				parentPanel = transform.parent.GetComponent <dfPanel>();
			}

			dfGUIManager manager = container.GetManager ();
			screenSize = manager.GetScreenSize ();
			mainCamera = manager.RenderCamera;

			_initPosition = container.RelativePosition.x;
			_deltaWidth = Mathf.Max (0, container.Width - parentPanel.Width);
			ViewWidth = parentPanel.Width;

			_tollgateControlsManager = GetComponent <TollgateControlsManager>();
			// Range(0, count) covers slots 0 to count-1, so every slot is drawn once at startup.
			Range range = new Range (0, _tollgateControlsManager.GetControlCount());
			for (int i = range.Start; i <= range.End; i++) {
				DrawControl (i);
			}
			_currentRange = range;
			IsDirty = true;
			UpdateVisibleRange ();
		}

		/// <summary>
		/// A repeated press is ignored; a new press zeroes the speed so coasting stops at once.
		/// </summary>
		public void OnTollgateMouseDown (dfControl source, dfMouseEventArgs args) {
			if (_isMouseDown) {
				return;
			}

			_isMouseDown = true;
			_speed = 0;
			direction = 0;
			_touchStartPosition = args.Position;
		}

		public void OnTollgateMouseUp (dfControl source, dfMouseEventArgs args) {
			_isMouseDown = false;
		}

		public void OnTollgateMouseMove (dfControl source, dfMouseEventArgs args) {
			if (_isMouseDown && !_tollgateControlsManager.isAnimating) {
				// Converts the pixel delta into GUI units; for example a GUI width of 1280 on a
				// 640-pixel camera turns a 10-pixel move into 20 units.
				float offset = screenSize.x * (args.MoveDelta.x / mainCamera.pixelWidth);
				SetContainerPosition(container.RelativePosition.x + offset);

				float absOffset = Mathf.Abs (offset);
				_speed = absOffset / Time.deltaTime;
				direction = offset / absOffset;
			}
		}

		//里面的控件大小发生了变化
		public void OnContainSizeChanged (dfControl source, Vector2 args) {
			_deltaWidth = Mathf.Max (0, source.Width - parentPanel.Width);
		}

		private void SetContainerPosition (float nextPosition) {
			container.RelativePosition = new Vector3 (nextPosition, container.RelativePosition.y, container.RelativePosition.z);
		}

		/// <summary>
		/// Sums the widths of the slots before index, and y is fixed at 150; for example with width
		/// 100 index 3 gives (300, 150, 0), and an index past the end gives the total width.
		/// </summary>
		public Vector3 GetControlPosition(int index) {
			float position = 0;
			for (int i = 0; i < _tollgateControlsManager.GetControlCount (); i++) {
				if (i == index) {
					break;
				}
				position += _tollgateControlsManager.GetControlWidthAtIndex (i);
			}
			return new Vector3 (position, 150, 0);
		}

		/// <summary>
		/// Only a newly drawn control is positioned; an already drawn slot returns null and is left
		/// where it is.
		/// </summary>
		private void DrawControl (int index) {
			dfControl control = _tollgateControlsManager.DrawControlAtIndex (index);
			if (control != null) {
				control.RelativePosition = GetControlPosition (index);
				return;
			}
		}

		private void RecyleControl (int index) {
			_tollgateControlsManager.DeposeControl (index);
		}

		/// <summary>
		/// Works only when IsDirty; slots entering the range that were not in the old range are
		/// drawn, slots that leave are not recycled here, and the new bounds are then copied into
		/// _currentRange.
		/// </summary>
		public void UpdateVisibleRange () {
			if (IsDirty) {
				Range range = VisibleRangeForScrollPosition ();
				if (_currentRange == null) {
					_currentRange = range;
					for (int i = range.Start; i <= range.End; i++) {
						DrawControl (i);
					}
				} else if (!_currentRange.IsRangeEqual (range)) { 
					for (int i = range.Start; i <= range.End; i++) {
						if (!_currentRange.IsInRange (i)) {
							DrawControl (i);
						}
					}
				}

				_currentRange.End = range.End;
				_currentRange.Length = range.Length;
				_currentRange.Start = range.Start;
				IsDirty = false;
			}
		}

		public void UpdateControl () {
			IsDirty = true;
			UpdateVisibleRange ();
		}

		/// <summary>
		/// Start is the first slot whose right edge reaches ScrollPos (0 if none does), and slots
		/// are counted until the running right edge passes ScrollPos + ViewWidth; with width 100,
		/// ScrollPos 250 and ViewWidth 300 the result is Range(2, 4), slots 2..5.
		/// </summary>
		private Range VisibleRangeForScrollPosition () {
			int start = 0;
			float position = 0;
			int length = _tollgateControlsManager.GetControlCount ();
			for (int i = 0; i < length; i++) {
				position += _tollgateControlsManager.GetControlWidthAtIndex (i);
				if (position >= ScrollPos) {
					start = i;
					break;
				}
			}
			//寻找当前页面总共可以显示多少个list Item
			int numVisibleItems = 1;
			float totalWidth = ScrollPos + ViewWidth;
			for (int i = start + 1; i < length; i++) {
				if (position > totalWidth) {
					break;
				}
				position += _tollgateControlsManager.GetControlWidthAtIndex (i);
				numVisibleItems++;
			}

			return new Range (start, numVisibleItems);
		}

		// Update is called once per frame
		void Update () {
			ScrollPos = _initPosition - container.RelativePosition.x;

			//downs间如果弹的太厉害，则缓动
			if (!_isMouseDown && !_tollgateControlsManager.isAnimating) {
				if (!_needBounce) {
					// Pulls back to the start when the content sits past the left edge and has
					// stopped coasting, or is past it by more than bounceThreshold even while
					// moving.
					if ((_speed <= 0 && container.RelativePosition.x - _initPosition > 0) || container.RelativePosition.x - _initPosition > bounceThreshold) {
						_needBounce = true;
						_bounceDir = -1;
						_speed = 0;
						_bounceDestination = _initPosition;
					} 
	  				else if ((_speed <= 0 && container.RelativePosition.x - _initPosition < -_deltaWidth) || container.RelativePosition.x - _initPosition < -(_deltaWidth + bounceThreshold)) {
						_needBounce = true;
						_bounceDir = 1;
						_speed = 0;
						_bounceDestination = _initPosition - _deltaWidth;
					}
				}

				if (_needBounce) {
					float deltaMove = bounceSpeed * Time.deltaTime * _bounceDir;
					float next = container.RelativePosition.x + deltaMove;
					// The bounce stops exactly at its destination instead of overshooting.
					if (_bounceDir > 0 && next - _bounceDestination >= 0) {
						next = _bounceDestination;
						_needBounce = false;
					} else if (_bounceDir < 0 && next - _bounceDestination <= 0) {
						next = _bounceDestination;
						_needBounce = false;
					}
					SetContainerPosition (next);
				} else if (_speed > 0) {
					float deltaMove = _speed * Time.deltaTime;
					// Each frame's coasting step is capped at 300, and friction lowers the speed
					// by a fixed amount per second until it drops to 0 or below.
					deltaMove = Mathf.Min (300, deltaMove);
					SetContainerPosition(container.RelativePosition.x + deltaMove*direction);
					_speed -= (friction * Time.deltaTime);
				}
			}
		}
	}
}
