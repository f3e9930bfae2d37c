// Stand-in for the UnityRandom random-number asset: a seeded generator of floats.
public class UnityRandom
{
	private readonly System.Random generator;

	public UnityRandom(int seed)
	{
		generator = new System.Random(seed);
	}

	/// <summary>A float in [min, max).</summary>
	public float Range(int min, int max)
	{
		return min + (float)generator.NextDouble() * (max - min);
	}
}
