/// <summary>
/// Categories of building bonus; None is -1, for a bonus of no category.
/// </summary>
public enum BonusType { None = -1, Miscellanous, Heating, Wall, Roof }
