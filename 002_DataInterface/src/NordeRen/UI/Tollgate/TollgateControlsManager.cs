/*
 * Keeps the level controls of a horizontally scrolling strip, draws a control for a slot on
 * demand, parks unused ones in a hidden "Depose" panel for reuse, and unfolds a clicked main level
 * into its sub levels. The static currentControlsTag and _controlsList are parallel lists: index i
 * of each describes the same slot, and each drawn control's Tag holds that index. A click on a
 * main level runs a coroutine that folds any open sub levels, slides the container, then inserts
 * and slides in the new sub levels; isAnimating is true meanwhile so TollgateFlow stops dragging
 * and coasting. currentControlsTag must be filled, and SetControlList called, before controls are
 * drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace NordeRen.UI.Tollgate {
	[RequireComponent(typeof(dfPanel))]
	public class TollgateControlsManager : MonoBehaviour {

		/// <summary>
		/// Read by TollgateFlow to pause dragging, inertia and bounce while the fold/expand
		/// coroutine runs.
		/// </summary>
		public bool isAnimating;
		/// <summary>
		/// Static and shared; Start reads its Count, so it has to be assigned before this component
		/// starts.
		/// </summary>
		public static List <TollgateTag> currentControlsTag;
		public TollgateUIHandle UIHandle {
			get;set;
		}

		private dfPanel _container;
		private dfPanel _deposeContainer;
		private GameObject _mainLevelPrefab;
		private GameObject _subLevelPrefab;
		private List <dfControl> _deposeMainLevelControls = new List <dfControl> ();
		private List <dfControl> _deposeSubLevelControls = new List <dfControl> ();
		/// <summary>
		/// Parallel to currentControlsTag; a null entry means that slot has no control drawn.
		/// </summary>
		private List <dfControl> _controlsList;
		private float _mainWidth;
		private float _subWidth;

		/// <summary>
		/// Filled by CheckFoldSubLevel or CheckExpandSubLevel and consumed and cleared by the
		/// FoldSubLevel and ExpandSubLevel coroutines.
		/// </summary>
		private List <AnimateControl> _needAdjustControls;
		/// <summary>
		/// -1 or 1 while the container still has to slide, 0 once AdjustContainer has covered
		/// _adjustDistance.
		/// </summary>
		private int _adjustContainerDir;
		private float _adjustDistance;
		private TollgateFlow _tollgateFlow;

		//lenght是插入的关卡数
		private Range _subLevelControlsRange;		

		private AdjustStage currentStage;
		private float moveSpeed = 5f;
		/// <summary>
		/// World-space x that a clicked main level is slid to before its sub levels open.
		/// </summary>
		private float adjustPosition = -1.2f;
		/// <summary>
		/// Slide speeds are computed as distance / this value, so each fold or expand takes about
		/// this many seconds.
		/// </summary>
		private float _adjustControlDuration = 0.5f;
		private int _lastTouchIndex = -1;

		/// <summary>
		/// The map texture is set on the sub-level prefab itself, so every sub-level control made
		/// from it afterwards shows that texture.
		/// </summary>
		void Awake () {
			_mainLevelPrefab = ResourceManager.Instance.LoadResource ("UIPanel/TollgatePanel/MainLevel") as GameObject;
			_subLevelPrefab = ResourceManager.Instance.LoadResource ("UIPanel/TollgatePanel/SubLevel") as GameObject;
			Texture map = ResourceManager.Instance.LoadResource ("Bkg/Tollgate/1") as Texture;
			_subLevelPrefab.transform.Find ("Map").gameObject.GetComponent <dfTextureSprite> ().Texture = map;
			// Layout treats every slot as _mainWidth wide, while sub-level slides and width
			// changes use _subWidth.
			_mainWidth = _mainLevelPrefab.GetComponent <dfControl> ().Width;
			_subWidth = _subLevelPrefab.GetComponent <dfControl> ().Width;

			if (null == _container) {
				_container = GetComponent <dfPanel>();		
			}

			if (null == _tollgateFlow) {
				_tollgateFlow = GetComponent <TollgateFlow> ();		
			}

			if (null == _deposeContainer)
			{
				_deposeContainer = _container.Find ("Depose") as dfPanel;
				_deposeContainer.IsVisible = false;
			}

			_needAdjustControls = new List <AnimateControl>();
			_lastTouchIndex = -1;
		}

		void Start () {
			_container.Width = currentControlsTag.Count * _mainWidth;
		}

		/// <summary>
		/// Builds a fresh list with one null per tag so its indexes line up with
		/// currentControlsTag; currentLength is always 0 here.
		/// </summary>
		public void SetControlList () {
			_controlsList = new List <dfControl> ();
			int currentLength = _controlsList.Count;
			for (int i = currentLength, length = currentControlsTag.Count; i < length; i++) {
				_controlsList.Add (null);
			}
		}

		/// <summary>
		/// The index is ignored; every slot is measured with the main-level width.
		/// </summary>
		public float GetControlWidthAtIndex (int index) {
			return _mainWidth;
		}

		public int GetControlCount () {
			return currentControlsTag.Count;
		}

		public void PrintLog (string prefix) {
			StringBuilder sb = new StringBuilder ();
			sb.AppendFormat("{0} current control list: ", prefix);
			for (int i = 0; i < _controlsList.Count; i++) {
				if (_controlsList[i] == null) {
					sb.AppendFormat("null,");
					continue;
				}
				// Only the first character of each control's name is logged.
				sb.AppendFormat("{0},", _controlsList[i].name[0]);
			}
			Debug.Log(sb.ToString());

			StringBuilder sb2 = new StringBuilder ();
			sb2.AppendFormat("{0} control tag list: ", prefix);
			for (int i = 0; i < currentControlsTag.Count; i++) {
				sb2.AppendFormat(" {0}", currentControlsTag[i].ControlType);
			}
			Debug.Log (sb2.ToString());
		}

		/// <summary>
		/// The tag at index must still describe this control, because its type chooses the pool;
		/// the slot is cleared and the control is hidden and moved under the Depose panel.
		/// </summary>
		public void DeposeControl (int index) {
			if (index > _controlsList.Count) {
				Debug.LogError ("index is larger than control list count in DeposeControl");
				return;
			}
			dfControl control = _controlsList[index];
			if (control != null) {
				TollgateTag tag = currentControlsTag[index];
				if (tag.ControlType == LevelControlType.MainLevel) {
					_deposeMainLevelControls.Add (control);
				} else {
					_deposeSubLevelControls.Add (control);
				}
				_controlsList[index] = null;
				control.IsVisible = false;

				_deposeContainer.AddControl (control);
			} else {
				Debug.LogError ("can't depose control with index: " + index);
			}
		}

		/// <summary>
		/// Takes the oldest pooled control of the requested type and moves it back into the
		/// container, or makes a new one from the prefab; new main-level controls also get a
		/// MainLevelHandle. Any other type returns null.
		/// </summary>
		private dfControl GetTollgateControls (LevelControlType controlType) {
			dfControl control = null;
			if (controlType == LevelControlType.MainLevel) {
				if (_deposeMainLevelControls.Count > 0) {
					control = _deposeMainLevelControls[0];
					control.IsVisible = true;
					_deposeMainLevelControls.RemoveAt(0);
					_container.AddControl (control);
				} else {
					control = _container.AddPrefab (_mainLevelPrefab);
					MainLevelHandle mph = control.gameObject.AddComponent <MainLevelHandle>();
				}
				return control;
			} else if (controlType == LevelControlType.SubLevel) {
				if (_deposeSubLevelControls.Count > 0) {
					control = _deposeSubLevelControls[0];
					control.IsVisible = true;
					_deposeSubLevelControls.RemoveAt (0);
					_container.AddControl (control);
				} else {
					control =  _container.AddPrefab (_subLevelPrefab);
				}
				return control;
			}
			return control;
		}

		//return 绘制好的关卡控件
		public dfControl DrawControlAtIndex (int index) {
			if (_controlsList[index] != null) {
				return null;
			}

			TollgateTag tag = currentControlsTag[index];
			dfControl control = GetTollgateControls (tag.ControlType);
			_controlsList[index] = control;

			if (tag.ControlType == LevelControlType.MainLevel) {
				if (tag.MainControls == null) {
					tag.MainControls = new MainLevelControls ();
					tag.MainControls.Name = control.Find ("Name") as dfLabel;
					tag.MainControls.StarCount = control.Find ("StarCount") as dfLabel;
				}
				UIHandle.DrawMainLevel (control, tag.MainLevel);
			} else {
				UIHandle.DrawSubLevel (control, tag);
			}

			control.Tag = index;
			return control;
		}

		/// <summary>
		/// A control with no Tag is ignored; the index in Tag selects the slot's tag.
		/// </summary>
		public void OnClickControl (dfControl source) {
			if (source.Tag == null)
				return;

			int index = (int)source.Tag;
			TollgateTag tag = currentControlsTag[index];
			//如果是大关的话，就展开小关
			if (tag.ControlType == LevelControlType.MainLevel) {
				if (UIHandle.CanUseMap (tag.MainLevel)) {
					// Chooses the slide direction toward adjustPosition; for example a control at
					// world x 0.3 gives direction -1 and distance 1.5.
					if (source.transform.position.x > adjustPosition) {
						_adjustContainerDir = -1;	
					} else {
						_adjustContainerDir = 1;	
					}
					_adjustDistance = Mathf.Abs (adjustPosition - source.transform.position.x);
					StartCoroutine(SubLevelControlRoutine (index, source));
				}				
			} else {
				//如果是小关的话，就开始
				TollgateState state = TollgateUIHandle.GetTollgateState (tag.MainLevel, tag.SubLevelIDs[0]);
				if (state != TollgateState.Undiscovered) {
					UIHandle.CreateSubPanel (tag);
				}
			}
		}

		/// <summary>
		/// Folding removes slots, which renumbers the later controls, so the index is re-read from
		/// source.Tag afterwards; for example with sub levels open at slots 3..5, a main level that
		/// was at 7 becomes 4. A second click on the open level only folds it and resets
		/// _lastTouchIndex to -1.
		/// </summary>
		IEnumerator SubLevelControlRoutine (int index, dfControl source) {
			isAnimating = true;

			CheckFoldSubLevel (index, source);
			index = (int)source.Tag;

			//第一次点击同一个关卡或者这关还没有展开
			if (index != _lastTouchIndex) {
				yield return StartCoroutine (FoldSubLevel ());	
				yield return StartCoroutine (AdjustContainer ());
				CheckExpandSubLevel (index, source);
				yield return StartCoroutine (ExpandSubLevel ());
				_lastTouchIndex = index;
			} else {
				yield return StartCoroutine (FoldSubLevel ());	
				_lastTouchIndex = -1;
			}

			isAnimating = false;
		}

		/// <summary>
		/// Each frame every queued control moves Speed * Dir * deltaTime; only the first entry is
		/// tested, and once it reaches or passes its destination (Dir is -1 here) all entries are
		/// snapped to their destinations and the queue is cleared.
		/// </summary>
		IEnumerator FoldSubLevel () {
			while (_needAdjustControls.Count > 0) {
				if (_needAdjustControls[0].Source.RelativePosition.x - _needAdjustControls[0].Destination <= 0) {
					for (int i = 0; i < _needAdjustControls.Count; i++) {
						Vector3 currentPosition = _needAdjustControls[i].Source.RelativePosition;
						_needAdjustControls[i].Source.RelativePosition = new Vector3(_needAdjustControls[i].Destination, currentPosition.y, currentPosition.z);
					}
					_needAdjustControls.Clear ();
					break;
				}

				for (int i = 0; i < _needAdjustControls.Count; i++) {
					Vector3 currentPosition = _needAdjustControls[i].Source.RelativePosition;
					float dis = _needAdjustControls[i].Speed * _needAdjustControls[i].Dir * Time.deltaTime;
					_needAdjustControls[i].Source.RelativePosition = new Vector3 (currentPosition.x + dis, currentPosition.y, currentPosition.z);
				}
				yield return new WaitForEndOfFrame ();
			}
		}

		/// <summary>
		/// Moves the container transform by moveSpeed world units per second, and the last step
		/// uses the exact remaining distance; for example 1.5 units at speed 5 and deltaTime 0.02
		/// takes 15 frames of 0.1.
		/// </summary>
		IEnumerator AdjustContainer () {
			while (_adjustContainerDir != 0) {
				float deltaMove = _adjustContainerDir * moveSpeed * Time.deltaTime;
				if (Mathf.Abs (deltaMove) >= _adjustDistance) {
					_container.transform.position = new Vector3 (_container.transform.position.x + _adjustDistance * _adjustContainerDir, _container.transform.position.y, _container.transform.position.z);
					_adjustContainerDir = 0;
				} else {
					_container.transform.position = new Vector3 (_container.transform.position.x + deltaMove, _container.transform.position.y, _container.transform.position.z);
					_adjustDistance -= Mathf.Abs (deltaMove);
				}
				yield return new WaitForEndOfFrame ();
			}
		}

		/// <summary>
		/// Same stepping as FoldSubLevel but for rightward slides (Dir 1), so the end test is
		/// reached or passed on the positive side.
		/// </summary>
		IEnumerator ExpandSubLevel () {
			while (_needAdjustControls.Count > 0) {
				if (_needAdjustControls[0].Source.RelativePosition.x - _needAdjustControls[0].Destination >= 0) {
					for (int i = 0; i < _needAdjustControls.Count; i++) {
						Vector3 currentPosition = _needAdjustControls[i].Source.RelativePosition;
						_needAdjustControls[i].Source.RelativePosition = new Vector3(_needAdjustControls[i].Destination, currentPosition.y, currentPosition.z);
					}
					_needAdjustControls.Clear ();
					break;
				}

				for (int i = 0; i < _needAdjustControls.Count; i++) {
					Vector3 currentPosition = _needAdjustControls[i].Source.RelativePosition;
					float dis = _needAdjustControls[i].Speed * _needAdjustControls[i].Dir * Time.deltaTime;
					_needAdjustControls[i].Source.RelativePosition = new Vector3 (currentPosition.x + dis, currentPosition.y, currentPosition.z);
				}
				yield return new WaitForEndOfFrame ();
			}
		}

		/// <summary>
		/// Does nothing when no sub levels are open; otherwise shrinks the container, parks the
		/// drawn sub-level controls while their tags still say SubLevel, queues every later drawn
		/// control to slide left to the layout position of its new index, renumbers their Tags, and
		/// then removes the range from both lists.
		/// </summary>
		private void CheckFoldSubLevel (int index, dfControl source) {
			_needAdjustControls.Clear ();
			if (_subLevelControlsRange != null && _subLevelControlsRange.Length > 0) {
				int numSubLevel = _subLevelControlsRange.Length;
				float increment = numSubLevel * _subWidth;
				_container.Width -= increment;

				int length = currentControlsTag.Count;
				for (int i = _subLevelControlsRange.Start; i <= _subLevelControlsRange.End; i++) {
					if (_controlsList[i] != null) {
						DeposeControl (i);
					}
				}
				// Speed that covers the whole removed width in _adjustControlDuration; for example
				// 2 sub levels of width 80 give 160 / 0.5 = 320 per second.
				float ControlNeedMoveDis = increment / _adjustControlDuration;
				float posiiton = source.RelativePosition.x + _mainWidth/2;
				float end = _tollgateFlow.ScrollPos + _tollgateFlow.ViewWidth;
				for (int i = _subLevelControlsRange.End + 1; i < length; i++) {
					posiiton += _mainWidth;
					if (_controlsList[i] != null) {
						// The destination is computed while the sub-level slots are still in the
						// lists; for example with mainWidth 100, a control moving to index 4 gets
						// x 400.
						float finalPosition = _tollgateFlow.GetControlPosition(i - _subLevelControlsRange.Length).x;
						_needAdjustControls.Add (new AnimateControl (
							_controlsList[i],
							-1,
							ControlNeedMoveDis,
							finalPosition));
						_controlsList[i].Tag = i - _subLevelControlsRange.Length;
					}
				}
				currentControlsTag.RemoveRange (_subLevelControlsRange.Start, _subLevelControlsRange.Length);
				_controlsList.RemoveRange (_subLevelControlsRange.Start, _subLevelControlsRange.Length);
				_subLevelControlsRange.Invalidate ();
			}
		}

		/// <summary>
		/// Inserts the sub levels right after the clicked slot: widens the container, records the
		/// range, queues the drawn controls after it to slide right by the added width (stopping at
		/// the first undrawn slot), then creates the sub-level controls at the clicked control's
		/// position and inserts their tags and controls into both lists.
		/// </summary>
		private void CheckExpandSubLevel (int index, dfControl source) {
			_needAdjustControls.Clear ();

			List <int[]> SubLevelIDs = UIHandle.GetSubLevelList (currentControlsTag[index].MainLevel);
			int startInsertIndex = index + 1;
			//计算增加的宽度
			float increment = SubLevelIDs.Count * _subWidth;
			_container.Width += increment;
			if (_subLevelControlsRange == null) {
				_subLevelControlsRange = new Range (startInsertIndex, SubLevelIDs.Count);
			} else {
				_subLevelControlsRange.SetRange (startInsertIndex, SubLevelIDs.Count);
			}

			//shift control
			int length = currentControlsTag.Count;
			float ControlNeedMoveDis = increment / _adjustControlDuration;
			
			for (int i = startInsertIndex; i < length; i++) {
				if (_controlsList[i] == null) {
					break;
				}
				// Tags get the index they will have after the insert, before the lists themselves
				// change.
				_controlsList[i].Tag = i + SubLevelIDs.Count;
				float finalPosition = _controlsList[i].RelativePosition.x + increment;
				_needAdjustControls.Add (new AnimateControl (
					_controlsList[i],
					1,
					ControlNeedMoveDis,
					finalPosition));
			}

			List <TollgateTag> tags = new List <TollgateTag>();
			List <dfControl> controls = new List <dfControl>();
			//gen subs
			for (int i = 0; i < SubLevelIDs.Count; i++) {
				dfControl subControl = GetTollgateControls (LevelControlType.SubLevel);
				TollgateTag tag = new TollgateTag (LevelControlType.SubLevel, startInsertIndex, i, SubLevelIDs[i]);
				tags.Add (tag);
				UIHandle.DrawSubLevel (subControl, tag);
				controls.Add (subControl);
				subControl.Tag = i + startInsertIndex;
				subControl.RelativePosition = source.RelativePosition;
				// Each sub level slides one more _subWidth than the previous one, and its speed is
				// scaled so all arrive together; with _subWidth 80 and source x 200, three sub
				// levels go to 280, 360 and 440 at 160, 320 and 480 per second.
				float finalPosition = subControl.RelativePosition.x + _subWidth * (i + 1);
				float speed = (finalPosition - subControl.RelativePosition.x) / _adjustControlDuration;
				_needAdjustControls.Add (new AnimateControl (
					subControl,
					1,
					speed,
					finalPosition)); 
			}

			// Inserting after the last slot appends instead.
			if (startInsertIndex >= currentControlsTag.Count) {
				currentControlsTag.AddRange (tags);
				_controlsList.AddRange (controls);
			} else {
				currentControlsTag.InsertRange (startInsertIndex, tags);
				_controlsList.InsertRange (startInsertIndex, controls);
			}
		}
	}
}
