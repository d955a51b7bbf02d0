using System;
using System.Threading;

namespace Sierra2.Backend
{
	public static class RandomSleep
	{
		static readonly Random random = new Random();

		/// <summary>Sleeps between half and one and a half times ms.</summary>
		public static void About(int ms)
		{
			int time;
			lock (random)
				time = random.Next(ms / 2, ms * 3 / 2 + 1);
			Thread.Sleep(time);
		}
	}
}
