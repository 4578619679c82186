/// <summary>
/// Four construction kinds, numbered from Building at 0 to Bulldozer at 3.
/// </summary>
public enum ConstructionType {
    Building, Terrain, Road, Bulldozer
}
