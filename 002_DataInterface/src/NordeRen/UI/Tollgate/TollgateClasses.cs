/*
 * Plain data holders for the level-select strip: an inclusive index range, a per-slot tag saying
 * whether a slot is a main level or a sub level, cached labels of a main-level control, a record
 * for one sliding control, and a set of level config values.
 */
using System;

namespace NordeRen.UI.Tollgate {
	/// <summary>
	/// Inclusive span of slot indexes, where End is derived as Start + Length - 1; for example
	/// Range(3, 4) gives End 6, and Range(0, 0) gives End -1, so it holds no index.
	/// </summary>
	public class Range {
		public Range (int start, int length) {
			Start = start;
			Length = length;
			_end = _start + _length - 1;
		}

		/// <summary>
		/// Both ends count, so after Invalidate (Start = End = 0) index 0 still tests as in range.
		/// </summary>
		public bool IsInRange (int index) {
			return index >= _start && index <= _end;
		}

		/// <summary>
		/// Only Start and End are compared; Length is not looked at.
		/// </summary>
		public bool IsRangeEqual (Range range) {
			return range.Start == Start && range.End == End;
		}

		public void SetRange (int start, int length) {
			Start = start;
			Length = length;
			_end = _start + _length - 1;
		}

		public void Invalidate () {
			Start = 0;
			Length = 0;
			_end = 0;
		}

		private int _start;
		public int Start {
			get {
				return _start;
			}

			set {
				_start = value;
			}
		}

		private int _length;
		public int Length {
			get {
				return _length;
			}

			set {
				_length = value;
			}
		}

		private int _end;
		/// <summary>
		/// Setting End, Start or Length on its own does not update the other two, so callers that
		/// assign them directly must keep all three consistent.
		/// </summary>
		public int End {
			get {
				return _end;
			}

			set {
				_end = value;
			}
		}
	}

	public class TollgateTag {
		public TollgateTag (LevelControlType type, int mainLevel, int subLevelIndex, int [] subLevelIDs = null) {
			ControlType = type;
			MainLevel = mainLevel;
			SubLevelIndex = subLevelIndex;
			SubLevelIDs = subLevelIDs;
		}
		//标记使用哪个控件
		public LevelControlType ControlType {
			get;set;
		}
		//这个IDS里面第一位开始就是大关了
		//int SubLevelIndex是应该取的位数
		public int MainLevel {
			get;set;
		}

		public int  SubLevelIndex{
			get;set;
		}

		/// <summary>
		/// Left null when the constructor's default is used; for sub-level tags the manager reads
		/// element 0 of this array.
		/// </summary>
		public int [] SubLevelIDs {
			get;set;
		}

		public MainLevelControls MainControls {
			get;set;
		}
	}

	public class MainLevelControls {
		public MainLevelControls() {
		}
		public dfLabel StarCount{
			get;set;
		}

		public dfLabel Name{
			get;set;
		}
	}

	/// <summary>
	/// Dir is a sign (-1 or 1), Speed is distance per second, and Destination is the target
	/// relative x at which the slide snaps and stops.
	/// </summary>
	public class AnimateControl {
		public AnimateControl(dfControl source, float dir, float speed, float destination) {
			Source = source;
			Dir = dir;
			Speed = speed;
			Destination = destination;
		}

		public dfControl Source{
			get;set;
		}

		public float Dir{
			get;set;
		}

		public float Speed{
			get;set;
		}

		public float Destination{
			get;set;
		}
	}

	public class TollgateConfig {
		public TollgateConfig () {
		}

		public int FightLimit{
			get;set;
		}

		public int StrenthConsume{
			get;set;
		}

		public int MonsterCaptain{
			get;set;
		}

		public int LevelLimit{
			get;set;
		}

		public int MapID{
			get;set;
		}
	}
}
