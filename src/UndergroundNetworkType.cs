/// <summary>
/// None is -1, and Count, at 7, equals the number of network types before it.
/// </summary>
public enum UndergroundNetworkType { None = -1, Water, Electricity, Heat, Fiber, Gas, UsedWater, Rainwater, Count }
