/*
 * The constructor shuffles 0..255 and doubles the table; Noise hashes the unit cube's eight
 * corners through it and blends their gradients with a smooth fade.
 */
namespace Blocksters.MathLib
{
	// Gradient (Perlin) noise in [-1, 1], 0 at whole coordinates, with a permutation drawn from the Prng.
	public class Noise3D
	{
		/// <summary>
		/// Doubled to 512 so corner lookups such as perm[AB + 1], whose index is at most 511, need
		/// no wrap.
		/// </summary>
		readonly int[] perm = new int[512];

		public Noise3D(Prng prng)
		{
			for (int i = 0; i < 256; i++)
				perm[i] = i;
			for (int i = 255; i > 0; i--) {
				int j = prng.Next(i + 1);
				int t = perm[i];
				perm[i] = perm[j];
				perm[j] = t;
			}
			for (int i = 0; i < 256; i++)
				perm[i + 256] = perm[i];
		}

		public float Noise(float x, float y, float z)
		{
			int fx = Floor(x), fy = Floor(y), fz = Floor(z);
			// Masking to 255 makes the noise repeat every 256 cells along each axis.
			int X = fx & 255, Y = fy & 255, Z = fz & 255;
			x -= fx;
			y -= fy;
			z -= fz;
			float u = Fade(x), v = Fade(y), w = Fade(z);
			int A = perm[X] + Y, AA = perm[A] + Z, AB = perm[A + 1] + Z;
			int B = perm[X + 1] + Y, BA = perm[B] + Z, BB = perm[B + 1] + Z;
			return Lerp(w,
				Lerp(v, Lerp(u, Grad(perm[AA], x, y, z), Grad(perm[BA], x - 1, y, z)),
					Lerp(u, Grad(perm[AB], x, y - 1, z), Grad(perm[BB], x - 1, y - 1, z))),
				Lerp(v, Lerp(u, Grad(perm[AA + 1], x, y, z - 1), Grad(perm[BA + 1], x - 1, y, z - 1)),
					Lerp(u, Grad(perm[AB + 1], x, y - 1, z - 1), Grad(perm[BB + 1], x - 1, y - 1, z - 1))));
		}

		static int Floor(float f)
		{
			int i = (int)f;
			// The cast truncates toward zero, so negatives step down one: -0.5 casts to 0, and
			// because -0.5 < 0 the result is -1.
			return f < i ? i - 1 : i;
		}

		static float Fade(float t)
		{
			return t * t * t * (t * (t * 6 - 15) + 10);
		}

		static float Lerp(float t, float a, float b)
		{
			return a + t * (b - a);
		}

		static float Grad(int hash, float x, float y, float z)
		{
			int h = hash & 15;
			float u = h < 8 ? x : y;
			float v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
			return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
		}
	}
}
