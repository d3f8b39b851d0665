using System;

namespace Base
{
	static public class DateTimePrecisely
	{

		/// <summary>
		/// The wall clock is read only once. Later time is that start plus the elapsed TickCount,
		/// so changes to the system clock after startup are ignored. The elapsed ticks are taken
		/// unsigned, so the time stays right for the whole 49.7-day period of TickCount.
		/// </summary>
		static DateTime _start = DateTime.Now;
		static int _startTick = Environment.TickCount;

		static public DateTime Now
		{
			get
			{
				return _start.AddMilliseconds((uint)(Environment.TickCount - _startTick));
			}
		}
	}
}
