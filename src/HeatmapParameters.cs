/*
 * Reads one factor and three weights from fields 1 to 4 of a row of text, skipping fields[0], so
 * fields needs at least five entries.
 */
using UnityEngine;
using System;
using System.Globalization;

public struct HeatmapParameters
{
	public float _factor; 
	public float[] _weightsDurabilities;

	public HeatmapParameters(string[] fields)
	{
		_factor = Parse(fields[1]);

		_weightsDurabilities = new float[3];
		_weightsDurabilities[0] = Parse(fields[2]);
		_weightsDurabilities[1] = Parse(fields[3]);
		_weightsDurabilities[2] = Parse(fields[4]);
	}

	private static float Parse(string rawString)
	{
		// Commas become decimal points, so "1,5" parses as 1.5. Empty text yields 0, and
		// unparseable text yields 0 with a warning.
		rawString = rawString.Replace(",", ".").Trim();

		if (rawString == string.Empty)
			return 0.0f;

		float value;
		if (!float.TryParse(rawString, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			Debug.LogWarning("Unable to parse string " + rawString);
			return 0.0f;
		}

		return value;
	}
};
