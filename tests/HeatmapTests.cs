/*
 * Checks Heatmap's grid arithmetic on its own: how sums, products, smearing, occupation ratios and
 * intermixture combine values and invalid flags, and which plots Total and AverageValue read. A
 * second class checks how HeatmapParameters turns a row of text fields into a factor and three
 * weights.
 */
using UnityEngine;
using Xunit;

public class HeatmapTests
{
    [Fact]
    public void SumIgnoresAnInvalidSideAndIsInvalidOnlyWhereBothAre()
    {
        // The test needs a and b to be separate maps, since (1, 1) is made invalid only in a.
        Heatmap a = Heatmap.One, b = Heatmap.One;
        a.SetInvalid(1, 1);
        a.SetInvalid(2, 2);
        b.SetInvalid(2, 2);

        Heatmap sum = a + b;

        // At (1, 1) only a is invalid, so the sum keeps b's 1 rather than 1 + 1. At (3, 3) both
        // sides are valid and give 2.
        Assert.Equal(1f, sum.Value(1, 1));
        Assert.False(sum.IsInvalid(1, 1));
        Assert.True(sum.IsInvalid(2, 2));
        Assert.Equal(2f, sum.Value(3, 3));
    }

    [Fact]
    public void ProductIsInvalidWhereEitherSideIs()
    {
        Heatmap a = 0.5f * Heatmap.One, b = 3f * Heatmap.One;
        b.SetInvalid(1, 1);

        Heatmap product = a * b;

        // The value is still computed, 0.5 × 3 = 1.5, even though the plot is flagged invalid
        // because b is.
        Assert.Equal(1.5f, product.Value(1, 1));
        Assert.True(product.IsInvalid(1, 1));
        Assert.False(product.IsInvalid(3, 3));
    }

    [Fact]
    public void SmearSpreadsByDistanceWithinTheRadiusAndClearsInvalidCells()
    {
        var map = new Heatmap();
        map.SetValue(1f, 5, 7);
        map.SetInvalid(5, 8);

        map.Smear(2f);

        // With radius 2 the source keeps 1, distance 1 gets 0.5 and distance 2 gets 0, which fits
        // 1 − d/2. The smear also clears the invalid flag set on (5, 8).
        Assert.Equal(1f, map.Value(5, 7), 5);
        Assert.Equal(0.5f, map.Value(5, 8), 5);
        Assert.Equal(0f, map.Value(5, 9), 5);
        Assert.False(map.IsInvalid(5, 8));
    }

    [Fact]
    public void OccupationRatioIsClampedAndInvalidWithoutCapacity()
    {
        var potential = new Heatmap();
        var capacity = new Heatmap();
        potential.SetValue(3f, 1, 1);
        capacity.SetValue(4f, 1, 1);
        potential.SetValue(9f, 1, 3);
        capacity.SetValue(4f, 1, 3);
        potential.SetValue(2f, 1, 5);

        Heatmap ratio = Heatmap.OccupationRatio(potential, capacity);

        // 3 / 4 = 0.75, and 9 / 4 is clamped to 1. (1, 5) has potential but no capacity, so it
        // gives 0 and is flagged invalid.
        Assert.Equal(0.75f, ratio.Value(1, 1));
        Assert.Equal(1f, ratio.Value(1, 3));
        Assert.Equal(0f, ratio.Value(1, 5));
        Assert.True(ratio.IsInvalid(1, 5));
    }

    [Fact]
    public void IntermixtureIsTheLargestTimesTheMeanOfTheOthers()
    {
        Heatmap mix = Heatmap.Intermixture(0.8f * Heatmap.One, 0.4f * Heatmap.One, 2f * Heatmap.One);

        // The expected value uses 1 for the largest input, 2, times the mean of the others, (0.8 +
        // 0.4) / 2 = 0.6.
        Assert.Equal(1f * (0.8f + 0.4f) / 2f, mix.Value(4, 4), 5);
    }

    [Fact]
    public void AverageAndTotalReadOnlyValidInnerPlots()
    {
        var map = new Heatmap();
        map.SetValue(10f, 1, 1);
        map.SetValue(4f, 1, 3);
        map.SetValue(100f, 0, 0);
        map.SetValue(100f, 2, 2);
        map.SetValue(50f, 3, 3);
        map.SetInvalid(3, 3);

        // The 100s at (0, 0) and (2, 2) and the invalid 50 at (3, 3) are left out. Total is
        // therefore 10 + 4 = 14, and AverageValue is that total over 34, not over the two plots
        // set.
        Assert.Equal(14f, map.Total);
        Assert.Equal(14f / 34f, map.AverageValue, 5);
    }
}

public class HeatmapParametersTests
{
    [Fact]
    public void ReadsTheFactorAndTheThreeWeightsWithDecimalCommasAndBlanks()
    {
        // The comma decimal reads as 1.5, the blank field as 0, and the trailing carriage return
        // does not stop 0.25 from parsing. The factor is the field after the name.
        var parameters = new HeatmapParameters(new[] { "Noise", "1,5", "", "-2", "0.25\r" });

        Assert.Equal(1.5f, parameters._factor);
        Assert.Equal(new[] { 0f, -2f, 0.25f }, parameters._weightsDurabilities);
    }

    [Fact]
    public void UnparsableFieldGivesZero()
    {
        // An unparsable field yields 0 instead of throwing.
        var parameters = new HeatmapParameters(new[] { "Noise", "abc", "1", "1", "1" });

        Assert.Equal(0f, parameters._factor);
    }
}
