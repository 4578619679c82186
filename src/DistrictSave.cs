/*
 * Serializable save records: one BlockSave per block, gathered in a DistrictSave that is saved or
 * removed through Saves under its Name.
 */
using System.Collections.Generic;

[System.Serializable]
public struct BlockSave {
	public string ConstructionId;
	public int Rotation;
	public int Variant;
	public bool Customized;
	public int X;
	public int Y;
	public List<string> ModulesIds;
	public List<string> BoniIds;
	public int SpentCash;

	public bool IsEmpty {
		get {
			// Modules, boni, Customized and the coordinates are not considered here.
			return SpentCash == 0 && Variant == 0 && Rotation == 0 && string.IsNullOrEmpty(ConstructionId);
		}
	}
}

[System.Serializable]
public class DistrictSave {

	public string Name;
	public string[] Undergrounds;
	public List<BlockSave> Blocks = new List<BlockSave>();

	public void AddBlock(BlockSave block) {
		Blocks.Add(block);
	}

	public bool Save() {
		return Saves<DistrictSave, Saves>.Save(this, Name);
	}

	public bool Remove() {
		return Saves<DistrictSave, Saves>.Remove(Name);
	}

}
