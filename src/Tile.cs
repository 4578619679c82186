/*
 * Holds a tile's type, editor icon and road type, defaulting to None.
 */
using UnityEngine;

public class Tile : MonoBehaviour
{
	public TileType _type;
	public Texture2D _editorIcon;
    public RoadType _roadType = RoadType.None;
}
