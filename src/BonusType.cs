/// <summary>
/// Categories of building bonus.
/// </summary>
public enum BonusType { Miscellanous, Heating, Wall, Roof }
