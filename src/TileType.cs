/// <summary>
/// Three tile kinds, Block, Road and Crossroad, numbered 0 to 2.
/// </summary>
public enum TileType { Block, Road, Crossroad }
