/*
 * Stores one float per cell of a District-sized grid, plus a per-cell invalid flag, and combines
 * such grids cell by cell. Arithmetic operators, Min, Average and Intermixture build new grids
 * from existing ones, while Smear spreads each value over nearby cells with a cosine falloff.
 * Invalid flags are set by SetInvalid or OccupationRatio, treated as 0 by operator + and skipped
 * by AverageValue and Total. Operations that create a fresh Heatmap without copying flags leave
 * every cell valid.
 */
using UnityEngine;

public class Heatmap
{
	private const int MaxLine = District.LINES;
	private const int MaxRow = District.ROWS;

	/// <summary>
	/// Indexed [line, row]. Every accessor takes the same order and throws on indices outside
	/// MaxLine by MaxRow.
	/// </summary>
	private float[,] _values;
	private bool[,] _invalidCases;

	public Heatmap()
	{
		_values = new float[MaxLine, MaxRow];
		_invalidCases = new bool[MaxLine, MaxRow];

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
				_values[line, row] = 0.0f;
	}

	public Heatmap(Heatmap original)
	{
		_values = new float[MaxLine, MaxRow];
		_invalidCases = new bool[MaxLine, MaxRow];

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
				_values[line, row] = original._values[line, row];
	}

	public static Heatmap Zero { get { return new Heatmap(); } }

	public static Heatmap One
	{
		get
		{
			Heatmap hm = new Heatmap();

			for (int line = 0; line < MaxLine; line++)
				for (int row = 0; row < MaxRow; row++)
					hm._values[line, row] = 1.0f;

			return hm;
		}
	}

	public void SetValue(float value, int line, int row)
	{
		_values[line, row] = value;
	}

	public float Value(int line, int row)
	{
		return _values[line, row];
	}

	public void AddValue(float value, int line, int row)
	{
		_values[line, row] += value;
	}

	public void MultiplyValue(float value, int line, int row)
	{
		_values[line, row] *= value;
	}

	public void SetInvalid(int line, int row, bool invalid = true)
	{
		_invalidCases[line, row] = invalid;
	}

	public bool IsInvalid(int line, int row)
	{
		return _invalidCases[line, row];
	}

	// Smear a radius R around each point.
	public void Smear(float radius)
	{
		// The snapshot is read while _values is overwritten, so each output cell is computed from
		// the original values rather than from cells already smeared in this pass.
		float[,] copy = (float[,])_values.Clone();

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
			{
				float smeared = 0.0f;

				// Each cell visits every cell of the grid, so the cost grows with the square of
				// the cell count even though cells beyond radius contribute nothing.
				for (int l = 0; l < MaxLine; l++)
					for (int r = 0; r < MaxRow; r++)
					{
						float xx = (row - r) * (row - r);
						float yy = (line - l) * (line - l);

						// Pythagore: distance from current point to currently scanned point
						float distance = Mathf.Sqrt(xx + yy);
						smeared += BubbleFunction(distance, radius) * copy[l, r];
					}

				_values[line, row] = smeared;
				// Smearing marks every cell valid, including cells that were set invalid before.
				_invalidCases[line, row] = false;
			}
	}

	/// <summary>
	/// Inverting first makes low values spread instead of high ones, and the second Invert maps the
	/// result back. Both inversions clamp to [0, 1].
	/// </summary>
	public void SmearDown(float radius)
	{
		Invert();
		Smear(radius);
		Invert();
	}

	// This bubble function goes from 0 to 1
	private float BubbleFunction(float x, float radius)
	{
		// Clamping at radius makes the cosine reach its minimum, so weights are 1 at distance 0,
		// 0.5 at radius/2 and 0 at or beyond radius. For example, radius 2 and distance 1 give 0.5
		// + 0.5·cos(π/2) = 0.5.
		x = Mathf.Clamp(x, -radius, radius);
		return 0.5f + 0.5f * Mathf.Cos(Mathf.PI * x / radius);
	}

	public Heatmap Smeared(float radius)
	{
		Heatmap copy = new Heatmap(this);
		copy.Smear(radius);
		return copy;
	}
	public Heatmap SmearedDown(float radius)
	{
		// Unlike SmearDown, this leaves the current heatmap untouched and works on clamped copies.
		return Inverted().Smeared(radius).Inverted();
	}

	//Calculates ratio of potential to capacity for each cell
	public static Heatmap OccupationRatio(Heatmap potential, Heatmap capacity)
	{
		Heatmap result = new Heatmap();

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
			{
				// A zero capacity has no ratio, so the cell is reported as 0 and flagged invalid,
				// which makes Total and AverageValue skip it and operator + treat it as 0.
				// Otherwise potential 3 over capacity 4 gives 0.75, and 6 over 4 is clamped to 1.
				if (capacity._values[line, row] == 0.0f)
				{
					result._values[line, row] = 0.0f;
					result._invalidCases[line, row] = true;
				}
				else
				{
					result._values[line, row] = Mathf.Clamp01(potential._values[line, row] / capacity._values[line, row]);
				}
			}

		return result;
	}

	// Returns the min value for each couple of values which has the same index in each heatmap.
	public static Heatmap Min(Heatmap h1, Heatmap h2)
	{
		Heatmap result = new Heatmap();

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
			{
				// The result carries no invalid flags from either input.
				result._values[line, row] = Mathf.Min(h1._values[line, row], h2._values[line, row]);

			}
		return result;
	}

	public static Heatmap Average(params Heatmap[] heatmaps)
	{
		Heatmap result = new Heatmap();

		if (heatmaps.Length == 0)
			return result;

		// Each input is scaled by 1/n before being added. Because result starts valid and operator
		// + keeps a cell invalid only when both sides are, the average is all valid and invalid
		// input cells count as 0.
		for (int i = 0; i < heatmaps.Length; i++)
			result += heatmaps[i] * (1.0f / heatmaps.Length);

		return result;
	}

	public static Heatmap Intermixture(params Heatmap[] heatmaps)
	{
		// This buffer is reused for every cell: it is filled with that cell's value from each
		// heatmap in argument order, then reduced by the float overload.
		float[] singleHeatmapValues = new float[heatmaps.Length];
		Heatmap result = new Heatmap();

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
			{
				for (int i = 0; i < heatmaps.Length; i++)
					singleHeatmapValues[i] = heatmaps[i]._values[line, row];

				result._values[line, row] = Intermixture(singleHeatmapValues);
			}
		return result;
	}

	//Used in Intermixture methode
	private static float Intermixture(float[] values)
	{
		if (values.Length == 0)
			return 0.0f;

		// A single value is returned as is, without the clamping applied below.
		if (values.Length == 1)
			return values [0];

		float sum = 0.0f;
		float max = 0.0f;

		for (int i = 0; i < values.Length; i++)
		{
			float clamped = Mathf.Clamp01(values[i]);
			max = Mathf.Max(max, clamped);
			sum += clamped;
		}

		// This is the largest clamped value times the mean of the others. For example, 0.8, 0.4
		// and 0.2 give max 0.8 and sum 1.4, so 0.8 × (1.4 − 0.8) / 2 = 0.24. When the maximum
		// appears twice only one copy is removed, so 0.5 and 0.5 give 0.25.
		float result = max * (sum - max) / (values.Length - 1);
		return result;
	}
	public Heatmap Clamped()
	{
		Heatmap result = new Heatmap();

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
				result._values[line, row] = Mathf.Clamp01(_values[line, row]);

		return result;
	}

	public void Clamp()
	{
		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
				_values[line, row] = Mathf.Clamp01(_values[line, row]);
	}
	public Heatmap Inverted()
	{
		Heatmap result = new Heatmap();

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
				result._values[line, row] = Mathf.Clamp01(1.0f - _values[line, row]);

		return result;
	}

	public void Invert()
	{
		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
				_values[line, row] = Mathf.Clamp01(1.0f - _values[line, row]);
	}

	public float AverageValue
	{
		get
		{
			float accValue = 0.0f;
			int count = 0;

			// Only odd indices strictly inside the border are sampled, so with 7 lines the lines
			// read are 1, 3 and 5. Invalid cells are left out of both the sum and the count.
			for (int line = 1; line < MaxLine - 1; line += 2)
				for (int row = 1; row < MaxRow - 1; row += 2)
				{
					if (!_invalidCases[line, row])
					{
						accValue += _values[line, row];
						count++;
					}
				}

			// With no valid sampled cell, this returns 0 instead of dividing by zero.
			return (count == 0) ? 0.0f : accValue / count;
		}
	}

	// Return sum of inner odd-indexed values (invalid cases are ignored)
	public float Total
	{
		get
		{
			float total = 0.0f;

			for (int line = 1; line < MaxLine - 1; line += 2)
				for (int row = 1; row < MaxRow - 1; row += 2)
				{
					if (!_invalidCases[line, row])
						total += _values[line, row];
				}

			return total;
		}
	}

	public static Heatmap operator +(Heatmap h1, Heatmap h2)
	{
		Heatmap result = new Heatmap();

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
			{
				// Invalid cells count as 0, and the sum is invalid only where both inputs are.
				float value1 = h1._invalidCases[line, row] ? 0.0f : h1._values[line, row];
				float value2 = h2._invalidCases[line, row] ? 0.0f : h2._values[line, row];
				result._values[line, row] = value1 + value2;
				result._invalidCases[line, row] = h1._invalidCases[line, row] && h2._invalidCases[line, row];
			}

		return result;
	}

	public static Heatmap operator -(Heatmap h1, Heatmap h2)
	{
		// Subtraction goes through the scalar product and operator +, so an invalid cell in either
		// operand contributes 0.
		return h1 + (-1.0f) * h2;
	}

	public static Heatmap operator *(float f, Heatmap h)
	{
		Heatmap result = new Heatmap();

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
			{
				result._values[line, row] = f * h._values[line, row];
				// Scaling keeps each cell's invalid flag.
				result._invalidCases[line, row] = h._invalidCases[line, row];
			}

		return result;
	}
	public static Heatmap operator *(Heatmap h, float f)
	{
		return f * h;
	}
	public static Heatmap operator *(Heatmap h1, Heatmap h2)
	{
		Heatmap result = new Heatmap();

		for (int line = 0; line < MaxLine; line++)
			for (int row = 0; row < MaxRow; row++)
			{
				// Values are multiplied even in invalid cells, and the product is invalid where
				// either input is.
				result._values[line, row] = h1._values[line, row] * h2._values[line, row];
				result._invalidCases[line, row] = h1._invalidCases[line, row] || h2._invalidCases[line, row];
			}
		return result;
	}
}
