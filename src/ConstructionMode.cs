/// <summary>
/// Decides how mouse input on the grid is handled.
/// </summary>
public enum ConstructionMode {
    /// <summary>
    /// Default shows information block when mouse hovers, toggles when it clicks
    /// </summary>
    Default,
    /// <summary>
    /// Only shows information block but doesn't toggle
    /// </summary>
    Building,
    /// <summary>
    /// Draws road when mouse moves, tip when it clicks
    /// </summary>
    Road,
    /// <summary>
    /// Deletes roads when block is right-clicked
    /// </summary>
    DeleteRoad,
    /// <summary>
    /// Places, deletes or modifies underground network connections depending on where player last clicked
    /// </summary>
    Underground
}
