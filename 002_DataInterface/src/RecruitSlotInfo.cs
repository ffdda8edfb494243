/*
 * Holds one recruit slot's state and derives its costs. Setting CortegeTypeId to a positive id
 * loads that hero's config and caches the name, spirit count, wait time and price bounds. CurPrice
 * and FreeLeftSecs are computed on each read from PickTime and the server clock.
 */
using System;
public class RecruitSlotInfo
{
	public bool IsOpen;

	public bool IsFirst;

	public int Order = 1;

	public int RecruitCount;

	/// <summary>
	/// Server timestamp in seconds when the wait began; PastSecs subtracts it from the current
	/// server time.
	/// </summary>
	public long PickTime;

	public bool IsFocused;

	private int _cortegeTypeId;

	private CortegeConfig _cc;

	private string _cortegeName;

	private int _spiritCount;

	private double _waitHours;

	private long _waitSecs;

	private int _maxPrice;

	private int _minPrice;

	private int _curPrice;

	private long _freeLeftTime;

	public int CortegeTypeId
	{
		get
		{
			return this._cortegeTypeId;
		}
		set
		{
			this._cortegeTypeId = value;
			// A non-positive id makes HasHero false but keeps the cached config, name and prices
			// of the previous hero.
			if (value <= 0)
			{
				return;
			}
			this._cc = CortegeProperty.GetCortegeConfig(value);
			this._cortegeName = CommonUtil.GetObjectName(4, this.CortegeTypeId);
			this._spiritCount = DataInterface.JCortegeRecruitConfig.GetSpiritCount(this.Rarity);
			this._waitHours = DataInterface.JCortegeRecruitConfig.GetWaitHours(this.Quality);
			// Truncated to whole seconds; for example, 0.5 hours gives 1800.
			this._waitSecs = (long)(this._waitHours * 3600.0);
			this._maxPrice = DataInterface.JCortegeRecruitConfig.GetPrice(this.Quality);
			this._minPrice = DataInterface.JCortegeRecruitConfig.GetMinPrice(this.Quality);
		}
	}

	public bool HasHero
	{
		get
		{
			return this.CortegeTypeId > 0;
		}
	}

	public string CortegeName
	{
		get
		{
			return this._cortegeName;
		}
	}

	/// <summary>
	/// Quality and Rarity read the cached config, so a positive CortegeTypeId must have been set
	/// first.
	/// </summary>
	public int Quality
	{
		get
		{
			return this._cc.quality;
		}
	}

	public int Rarity
	{
		get
		{
			return this._cc.rarity;
		}
	}

	public int SpiritCount
	{
		get
		{
			return this._spiritCount;
		}
	}

	public int MinPrice
	{
		get
		{
			return this._minPrice;
		}
	}

	private long PastSecs
	{
		get
		{
			return TimeUtil.GetServerStandardTimeStamp() - this.PickTime;
		}
	}

	private double FreeLeftHours
	{
		get
		{
			// Elapsed time is floored to whole hours, so the price drops in hourly steps.
			double pastHours = Math.Floor((double)this.PastSecs / 3600.0);
			return this._waitHours - pastHours;
		}
	}

	public long FreeLeftSecs
	{
		get
		{
			// Goes negative once the wait has passed.
			return this._waitSecs - this.PastSecs;
		}
	}

	public int CurPrice
	{
		get
		{
			// Example with an 8-hour wait, max 100 and min 10: after 3 h 10 m, 5 hours remain and
			// ceil(5/8*100) gives 63. After 7.5 h, 1 hour remains and the result is 13. After 8 h
			// it is 0. A PickTime in the future gives more than max, which is clamped to 100.
			double freeLeftHours = this.FreeLeftHours;
			if (freeLeftHours <= 0.0)
			{
				return 0;
			}
			this._curPrice = (int)Math.Ceiling(freeLeftHours / this._waitHours * (double)this._maxPrice);
			if (this._curPrice >= this._maxPrice)
			{
				return this._maxPrice;
			}
			if (this._curPrice <= 0)
			{
				return 0;
			}
			if (this._curPrice <= this._minPrice)
			{
				return this._minPrice;
			}
			return this._curPrice;
		}
	}
}
