namespace Blocksters.MathLib
{
	// Seeded from the text itself (FNV-1a), so one seed gives the same numbers in every run.
	public class Prng
	{
		ulong state;

		public Prng(string seed)
		{
			state = 14695981039346656037UL;
			foreach (char c in seed) {
				state ^= c;
				state *= 1099511628211UL;
			}
			if (state == 0)
				state = 1;
		}

		public int Next(int max)
		{
			// xorshift64*
			state ^= state >> 12;
			state ^= state << 25;
			state ^= state >> 27;
			return (int)(((state * 2685821657736338717UL) >> 33) % (ulong)max);
		}
	}
}
