/*
 * Counts ticks for a timed effect: each TimerTick call advances two counters, runs the apply
 * handler every ApplyTimer ticks and runs the finish handler once TotalTimer ticks have passed,
 * after which TotalTimer is -1 and further ticks do nothing.
 */
namespace NordeRen.Scripts.FightHandler
{
	public class FightTimer
	{
		public int TotalTimer { get; set; }

		public int ApplyTimer { get; set; }

		public int CurrentTimer { get; set; }

		public int Tick { get; set; }

		public object Arg { get; set; }

		public TimerHandler ApplyHandler { get; set; }

		public TimerHandler FinishedHandler { get; set; }

		public static FightTimer GetHeroTimer(int totalTime, int applyTime, TimerHandler finishedHandler, TimerHandler applyHandler = null, object arg = null)
		{
			FightTimer result;
			if (totalTime < 0)
			{
				FightController.LogError("ERROR: Create nagative duration timer");
				result = null;
			}
			else
			{
				FightTimer fightTimer = new FightTimer(totalTime, applyTime, finishedHandler, applyHandler, arg);
				// A zero-length timer finishes at creation; its TotalTimer of 0 then makes
				// TimerTick return at once, so it never applies.
				if (totalTime == 0 && finishedHandler != null)
				{
					finishedHandler(arg);
				}
				result = fightTimer;
			}
			return result;
		}

		private void OnTimer()
		{
			if (this.ApplyHandler != null)
			{
				this.ApplyHandler(this.Arg);
			}
		}

		private void OnTimerFinished()
		{
			if (this.FinishedHandler != null)
			{
				this.FinishedHandler(this.Arg);
			}
		}

		public void TimerTick()
		{
			if (this.TotalTimer <= 0)
			{
				return;
			}
			this.CurrentTimer++;
			this.Tick++;
			// Example: total 10 and apply 3 fire apply at ticks 3, 6 and 9 and finish at 10; when
			// both fall on one tick, apply runs before finish.
			if (this.CurrentTimer >= this.ApplyTimer)
			{
				this.OnTimer();
				this.CurrentTimer = 0;
			}
			if (this.Tick >= this.TotalTimer)
			{
				this.TotalTimer = -1;
				this.OnTimerFinished();
			}
		}

		public void DeposeTimer()
		{
			if (this.FinishedHandler != null)
			{
				this.FinishedHandler(this.Arg);
			}
			this.TotalTimer = -1;
		}

		public FightTimer(int totalTime, int applyTime, TimerHandler finishedHandler, TimerHandler applyHandler = null, object arg = null)
		{
			this.TotalTimer = totalTime;
			this.ApplyTimer = applyTime;
			this.CurrentTimer = 0;
			this.Tick = 0;
			this.Arg = arg;
			this.FinishedHandler = finishedHandler;
			this.ApplyHandler = applyHandler;
		}
	}
}
