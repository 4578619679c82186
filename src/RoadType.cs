/// <summary>
/// None is -1, so the road types start with Path at 0.
/// </summary>
public enum RoadType { None = -1, Path, Street, Road, Avenue }
