using System;

/// <summary>
/// A seeded random source. Setting Seed restarts the sequence, so the same seed gives the same
/// draws.
/// </summary>
public class UnityRandom
{
	private static readonly UnityRandom s_Value = new UnityRandom(Environment.TickCount);

	private int m_Seed;
	private Random m_Random;

	public UnityRandom(int aSeed)
	{
		Seed = aSeed;
	}

	public static UnityRandom Value
	{
		get { return s_Value; }
	}

	public int Seed
	{
		get { return m_Seed; }
		set
		{
			m_Seed = value;
			m_Random = new Random(value);
		}
	}

	/// <summary>
	/// From 0 included to aMax excluded.
	/// </summary>
	public int NextInt(int aMax)
	{
		return m_Random.Next(aMax);
	}

	/// <summary>
	/// From aMin included to aMax excluded.
	/// </summary>
	public int NextInt(int aMin, int aMax)
	{
		return m_Random.Next(aMin, aMax);
	}

	/// <summary>
	/// From 0 included to 1 excluded.
	/// </summary>
	public float NextFloat()
	{
		return (float)m_Random.NextDouble();
	}
}
