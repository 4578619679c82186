/// <summary>
/// Five bubble modes, numbered from Constructing at 0 to None at 4.
/// </summary>
public enum BubbleMode {
    Constructing,
    Locked,
    Modifying,
    Warning,
    None
}
