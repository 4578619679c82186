/*
 * Keeps the district layout as TileInfo rows indexed [row][line], each naming a tile prefab,
 * rotation and variant, and instantiates those tiles under the District transform. Cells with one
 * odd and one even index are roads, cells with both odd are terrain, and cells with both even are
 * crossroads. After a road changes, ComputeAdjacentCrossroads asks the Tileshop for the crossroad
 * tiles at its ends. Awake builds Block objects, indexed [line,row], and hides every underground
 * network.
 */
using UnityEngine;

[System.Serializable]
public class TileInfo {
	public Tile _prefab;
	public Tile _instance;
	public int _rotation;
	/// <summary>
	/// Passed to the construction as _initialVariantIndex when the tile is instantiated.
	/// </summary>
	public int _variant = -1;
	public bool _narrowStreet;
    public Rect _editorRect;

	public static TileInfo Get(int row, int line) {
		return District.Instance._grid[row]._tileInfos[line];
	}

	/// <summary>
	/// Repeats District.UpdateTile's steps but returns the tile's Construction, or null when there
	/// is no prefab or the tile has none.
	/// </summary>
	public Construction Update(int row, int line) {
		District district = District.Instance;
		if(_instance != null) {
			// The previous instance is destroyed at once, not at the end of the frame.
			GameObject.DestroyImmediate(_instance.gameObject);
		}
		if(_prefab != null) {
			_instance = Object.Instantiate<Tile>(_prefab);
			_instance.transform.SetParent(district.transform);
			_instance.transform.localPosition = new Vector3(-0.5f * row + District.BLOCKS_X * 0.5f, 0, 0.5f * line - District.BLOCKS_Z * 0.5f);
			_instance.transform.localEulerAngles = new Vector3(0, _rotation, 0);
			Construction construction = _instance.GetComponent<Construction>();
			if(construction) {
				construction._initialVariantIndex = _variant;
				construction.UpdateVariants();
			}
			_instance.name = "Tile [" + line + ", " + row + "]";

			return construction;
		}
		return null;
	}
}

[System.Serializable]
public class TileRow {
	public TileInfo[] _tileInfos;
}

public class District : SwissArmyKnife.Singleton<District> {
	public const int ROWS = 15;
	public const int LINES = 11;
	public const int HEIGHT = LINES;
	public const int WIDTH = ROWS;
	/// <summary>
	/// 2 * BLOCKS_X + 1 equals ROWS (15) and 2 * BLOCKS_Z + 1 equals LINES (11), so indices run to
	/// 14 and 10.
	/// </summary>
	public static int BLOCKS_X = 7;
	public static int BLOCKS_Z = 5;
	public TileRow[] _grid;

	public Block _firstBlock;
	public Block _firstRoad_1_2;
	public Block _firstRoad_2_1;

	public Block[,] _blocks;

	public UndergroundNetwork[] _undergroundnetworksbyType = new UndergroundNetwork[(int)UndergroundNetworkType.Count];
	public Texture2D _editorConnectionTexture;

	public void Awake() {
		CreateBlocks();

		foreach(UndergroundNetwork network in _undergroundnetworksbyType) {
			network.gameObject.SetActive(false);
		}
	}

	public void SetPrefab(int row, int line, Tile tile) {
		_grid[row]._tileInfos[line]._prefab = tile;
	}

	public void CorrectRoadsDirection(int i, int j) {
		Debug.Log("CorrectRoadsDirection(" + i + "," + j + ")");
		// Only road cells have exactly one odd index; an even row gets rotation 90 and an odd row
		// 0.
		if(i%2 + j%2 != 1) {
			Debug.Log("No road");
			return;
		}
		if(i%2 == 0) {
			Debug.Log("Vertical road");
			_grid[i]._tileInfos[j]._rotation = 90;
		} else {
			Debug.Log("Horizontal road");
			_grid[i]._tileInfos[j]._rotation = 0;
		}
	}

	RoadType GetRoadTypeAt(int i, int j) {
		// Outside 0..14 by 0..10 a neighbour counts as no road, so edge crossroads get None on
		// their missing sides.
		if(i < 0 || i > BLOCKS_X * 2 || j < 0 || j > BLOCKS_Z * 2) {
			return RoadType.None;
		}
		Tile prefab = _grid[i]._tileInfos[j]._prefab;
		if(prefab == null) {
			return RoadType.None;
		}
		return prefab._roadType;
	}

	public void ComputeAdjacentCrossroads(int i, int j) {
		Debug.Log("ComputeAdjacentCrossroads(" + i + "," + j + ")");
		if(i%2 + j%2 != 1) {
			Debug.Log("Not a road");
			return;
		}
		// A road at an even row has its ends at lines j-1 and j+1, otherwise at rows i-1 and i+1;
		// for example, road (2,3) rebuilds (2,2) and (2,4).
		if(i%2 == 0) {
			Debug.Log("Vertical road");
			ComputeCrossroads(i, j-1);
			ComputeCrossroads(i, j+1);
		} else {
			Debug.Log("Horizontal road");
			ComputeCrossroads(i-1, j);
			ComputeCrossroads(i+1, j);
		}
	}

	public void ComputeCrossroads(int i, int j) {
		RoadType road1 = GetRoadTypeAt(i-1, j);
		RoadType road2 = GetRoadTypeAt(i+1, j);
		RoadType road3 = GetRoadTypeAt(i, j-1);
		RoadType road4 = GetRoadTypeAt(i, j+1);
		int rotation = 0;
		Tile prefab = null;
		
		Tileshop shop = FindObjectOfType<Tileshop>();
		// Neighbours are passed in the order row+1, row-1, line-1, line+1.
		shop.GetSolutionFor(road2, road1, road3, road4, out prefab, out rotation);

		_grid[i]._tileInfos[j]._prefab = prefab;
		_grid[i]._tileInfos[j]._rotation = rotation;
		UpdateTile(i, j);

	}

	public void UpdateTiles() {
		for(int i=0; i<_grid.Length; i++) {
			TileRow row = _grid[i];
			for(int j=0; j<row._tileInfos.Length; j++) {
				UpdateTile(i, j);
			}
		}
	}

	public void UpdateTile(int row, int line) {
		TileInfo info = _grid[row]._tileInfos[line];
		if(info._instance != null) {
			GameObject.DestroyImmediate(info._instance.gameObject);
		}
		if(info._prefab != null) {
			info._instance = Instantiate<Tile>(info._prefab);
			info._instance.transform.SetParent(transform);
			info._instance.transform.localPosition = new Vector3(-0.5f * row + BLOCKS_X * 0.5f, 0, 0.5f * line - BLOCKS_Z * 0.5f);
			info._instance.transform.localEulerAngles = new Vector3(0, info._rotation, 0);
			Construction construction = info._instance.GetComponent<Construction>();
			if(construction) {
				construction._initialVariantIndex = info._variant;
				construction.UpdateVariants();
			}
			info._instance.name = "Tile [" + line + ", " + row + "]";
		}
		
	}

	void CreateBlocks() {
		_blocks = new Block[LINES, ROWS];
		// Border rows and lines are skipped and crossroad cells get no Block, so those _blocks
		// entries stay null.
		for(int i=1; i < (ROWS - 1); i++) {
			for(int j=1; j < (LINES - 1); j++) {
				Block block = null;
				BlockType blockType = BlockType.XRoad;
				if(i%2 == 1 && j%2 == 1) {
					blockType = BlockType.Terrain;
					block = _firstBlock;
				} else if(i%2 == 0 && j%2 == 1) {
					blockType = BlockType.Road;
					block = _firstRoad_2_1;
				} else if(i%2 == 1 && j%2 == 0) {
					blockType = BlockType.Road;
					block = _firstRoad_1_2;
				}
				if(block != null) {
					// A sum of 3 or less is only (1,1), (2,1) and (1,2), which reuse the scene
					// templates; every other block is a clone.
					if(i+j > 3) {
						block = Object.Instantiate<Block>(block);
						block.transform.SetParent(_firstBlock.transform.parent);
						block.transform.position = GridPosition(j, i);
						block.transform.localScale = block.transform.localScale;
						block.transform.rotation = block.transform.rotation;
					}
					block.Intialize(this, j, i);
					block._narrowStreet = _grid[i]._tileInfos[j]._narrowStreet;
					if(blockType == BlockType.Terrain) {
						block.name = "Terrain block at " + j + "/" + i;
					} else {
						block.name = "Road block at " + j + "/" + i;
					}
					block.Type = blockType;
					_blocks[j,i] = block;
				}
				
			}
		}
	}

	public Vector3 GridPosition(int line, int row) {
		return _firstBlock.transform.position - (row-1) * 0.5f * Vector3.right + (line-1) * 0.5f * Vector3.forward;
	}

	public void ToGridPosition(Vector3 position, out int line, out int row) {
		// Rounds to the nearest cell: a point 1.0 along -x from the first block gives row round(2)
		// + 1 = 3.
		row = Mathf.RoundToInt((_firstBlock.transform.position.x - position.x) * 2) + 1;
		line = Mathf.RoundToInt((position.z -_firstBlock.transform.position.z) * 2) + 1;
	}

	public void DisplayBubblesFor(HeatmapType heatMapType) {
		for(int i=0; i<ROWS; i++) {
			for(int j=0; j<LINES; j++) {
				if(_blocks[j,i] != null) {
					if(_blocks[j,i].Construction != null) {
						_blocks[j,i].Construction.DisplayBubblesFor(heatMapType);
					} else {
						_blocks[j,i].HideBubbles();
					}
				}
			}
		}		
	}

	/// <summary>
	/// Buildings and terrain follow showBuildings, roads follow showRoads, other construction types
	/// are left as they are, and empty blocks always hide their bubbles.
	/// </summary>
	public void DisplayAllBubbles(bool showRoads, bool showBuildings) {
		for(int i=0; i<ROWS; i++) {
			for(int j=0; j<LINES; j++) {
				if(_blocks[j,i] != null) {
					if(_blocks[j,i].Construction != null) {
						Construction c = _blocks[j,i].Construction;
						switch(c._type) {
							case ConstructionType.Building:
							case ConstructionType.Terrain:
							if(showBuildings) {
								c.DisplayAllBubbles();
							} else {
								c.HideBubbles();
							}
							break;

							case ConstructionType.Road:
							if(showRoads) {
								c.DisplayAllBubbles();
							} else {
								c.HideBubbles();
							}
							break;
						}
					} else {
						_blocks[j,i].HideBubbles();
					}
				}
			}
		}		
	}

	public void HideBubbles() {
		for(int i=0; i<ROWS; i++) {
			for(int j=0; j<LINES; j++) {
				if(_blocks[j,i] != null) {
					_blocks[j,i].HideBubbles();
				}
			}
		}
	}

}
