/// <summary>
/// Four visibility levels, from Hidden at 0 to Real at 3.
/// </summary>
public enum Visibility {
    Hidden,
    Ghost,
    AlmostReal,
    Real
}
