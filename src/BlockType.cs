/// <summary>
/// Three kinds of block, numbered 0 to 2: Terrain, Road and XRoad.
/// </summary>
public enum BlockType {
    Terrain,
    Road,
    XRoad,
}
