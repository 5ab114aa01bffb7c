// Stand-in for the framework's Randomizer: a seeded, deterministic pseudo-random generator (splitmix64).
namespace ColossalFramework.Math
{
	public struct Randomizer
	{
		public ulong seed;

		public Randomizer(int seed)
		{
			this.seed = (ulong)(long)seed;
		}

		public Randomizer(uint seed)
		{
			this.seed = seed;
		}

		public Randomizer(long seed)
		{
			this.seed = (ulong)seed;
		}

		public Randomizer(ulong seed)
		{
			this.seed = seed;
		}

		public ulong ULong64()
		{
			seed += 0x9E3779B97F4A7C15UL;
			ulong z = seed;
			z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
			z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
			return z ^ (z >> 31);
		}

		// 0 <= result < max (0 when max is 0).
		public int Int32(uint max)
		{
			return max == 0 ? 0 : (int)(ULong64() % max);
		}

		// min <= result <= max (min when max < min).
		public int Int32(int min, int max)
		{
			return max <= min ? min : (int)(min + (long)(ULong64() % (ulong)((long)max - min + 1)));
		}

		// min <= result <= max (min when max < min).
		public uint UInt32(uint min, uint max)
		{
			return max <= min ? min : (uint)(min + ULong64() % ((ulong)max - min + 1));
		}
	}
}
