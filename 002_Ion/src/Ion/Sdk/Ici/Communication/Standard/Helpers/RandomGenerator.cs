/*
 * Builds random strings of ASCII letters, optionally with digits, using one Random instance shared
 * by all calls.
 */
using System;
using System.Text;

namespace Ion.Sdk.Ici.Communication.Standard.Helpers
{
	public class RandomGenerator
	{
		public static string Generate(int size, bool includeNumbers = false)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The draw is 0 to 99, or 0 to 149 with digits. 0 to 50 gives uppercase, 51 to 100
			// lowercase, and 101 to 149 a digit, so uppercase is slightly favoured. A size of zero
			// or less returns an empty string.
			int stringLength = includeNumbers ? 150 : 100;
			int num;
			for (int i = 0; i < size; i = num)
			{
				int num2 = RandomGenerator.random.Next(stringLength);
				bool flag = num2 <= 50;
				char c;
				if (flag)
				{
					c = Convert.ToChar(Convert.ToInt32(Math.Floor(26.0 * RandomGenerator.random.NextDouble() + 65.0)));
				}
				else
				{
					if (num2 <= 100 && num2 > 50)
					{
						c = Convert.ToChar(Convert.ToInt32(Math.Floor(26.0 * RandomGenerator.random.NextDouble() + 97.0)));
					}
					else
					{
						c = Convert.ToChar(Convert.ToInt32(Math.Floor(10.0 * RandomGenerator.random.NextDouble() + 48.0)));
					}
				}
				stringBuilder.Append(c);
				num = i + 1;
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Seeded from the clock ticks truncated to an int.
		/// </summary>
		private static readonly Random random = new Random((int)DateTime.Now.Ticks);
	}
}
