/*
 * Writes the current district to a DistrictSave and restores one over several frames. Save walks
 * the tile grid. It stores one string per underground network and a BlockSave for each non-empty,
 * non-crossroad cell with its construction, variant, rotation, modules and boni, then starts the
 * save feedback. LoadDistrict starts AsyncLoading as a coroutine on the singleton. That routine
 * clears every block, reapplies the stored blocks, restores the networks, rebuilds the crossroads,
 * and then updates the cost, interface and panel. _isWorking keeps loads from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class Saves : Saves<DistrictSave, Saves>
{
		/// <summary>
		/// The pause test fires when the counter exceeds 3, so work is spread at roughly one frame
		/// per 4 processed items.
		/// </summary>
		const int IterationPerFrame = 3;
		#region Save
		static bool _isWorking = false;

		internal static void Save ()
		{
				District district = District.Instance;
				TileRow[] grid = district._grid;
				DistrictSave districtSave = new DistrictSave ();
    
				UndergroundNetwork[] networks = district._undergroundnetworksbyType;
				int networkCount = networks.Length;
				districtSave.Undergrounds = new string[networkCount];
				for (int n=0; n < networkCount; n++) {
						UndergroundNetwork network = networks [n];
						districtSave.Undergrounds [n] = network.ConnectionsToString ();
				}
				// The grid's outer index is stored as X and its inner index as Y, while blocks are
				// read as _blocks[inner, outer]; AsyncLoading reads X and Y back with the same
				// pairing.
				for (int line=0; line< grid.Length; line++) { 
						TileInfo[] infos = grid [line]._tileInfos; 
						for (int row=0; row<infos.Length; row++) {
								TileInfo info = infos [row];  
								BlockSave blockSave = new BlockSave ();
								Tile tilePrefab = info._prefab;
								Tile tileInstance = info._instance;
								if (tilePrefab && tilePrefab._type == TileType.Crossroad) { 
										continue;//crossover are created by system check
								}
								if (row < District.LINES && line < District.ROWS) {
										Block block = district._blocks [row, line];
										if (block) { //TileInfo row == 0 || row == LINES || line ==0 || line == ROWS are not Block
												blockSave.SpentCash = block.SpentCash;

												Construction construction = block.Construction;
												blockSave.Rotation = info._rotation;
												if (construction) { 
														blockSave.ConstructionId = construction._id;  
														blockSave.Customized = construction.IsCustomized;
														blockSave.Variant = construction.CurrentVariantIndex;
														//save data only
														int modulesCount = construction.ModulesPerSlot.Length; 
														blockSave.ModulesIds = new List<string> (modulesCount);
														for (int m=0; m<modulesCount; m++) {
																Module module = construction.ModulesPerSlot [m];    
																if (module) {
																		blockSave.ModulesIds.Add (module._id);
																} 
														}
														modulesCount = construction.Boni.Count; 
														blockSave.BoniIds = new List<string> (modulesCount);
														for (int m = 0; m < modulesCount; m++) {
																blockSave.BoniIds.Add (construction.Boni [m]._id);
														}
												}
										}
								}
								// Cells for which IsEmpty holds are not written, so loading leaves
								// them in the state set by its clearing pass.
								if (!blockSave.IsEmpty)   {
										blockSave.X = line;
										blockSave.Y = row;
										districtSave.AddBlock (blockSave); 
								}
						}
				}
				districtSave.Name = DateTime.Now.ToString ("yyyy-MM-dd à HH\\hmm.ss");
				districtSave.Save ();
				// Hosting the coroutine on the Saves instance lets it run regardless of whether
				// the panel object is active.
				Instance.StartCoroutine (SavePanel.Instance.DisplayFeedback ());
		}

		#endregion
		#region Load DistricSave
		internal static void LoadDistrict (string id)
		{
				// A second load request is ignored while one is running. A save that cannot be read
				// starts no loading, so the district stays and later requests still load.
				if (!_isWorking) {
						DistrictSave districtSave = Load (id);
						if (districtSave != null) {
								_isWorking = true;
								Instance.StartCoroutine (AsyncLoading (districtSave));
						}
				}
		}

		static IEnumerator AsyncLoading (DistrictSave save)
		{
				//Clean up
				IngameInterface.Instance.Reset ();
				District district = District.Instance;
				Tileshop tileshop = Tileshop.Instance;
				Block[,] blocks = district._blocks;

				int iterationCounter = 0;
				for (int line = 0; line < District.LINES; line++) {
						for (int row = 0; row < District.ROWS; row++) {
								Block block = blocks [line, row];
								// Null blocks are skipped before the counter, so only existing
								// blocks count towards a pause.
								if (!block)
										continue;
								Construction construction = block.Construction;  
								block.SpentCash = 0;
								// Building plots are reset to empty terrain and road cells to no
								// road before the save is applied.
								if (line % 2 == 1 && row % 2 == 1) {
										block.PlaceEmptyTerrain ();
								} else {
										district.SetPrefab (row, line, null);
								}
								if (construction) { 
										Destroy (construction.gameObject);
								}
								// The counter starts at 0 and the test comes before the increment,
								// so the first pause falls before the 5th block and later ones
								// after every 4; the counter carries over into the following
								// loops.
								if (iterationCounter > IterationPerFrame) {
										yield return new WaitForEndOfFrame ();
										iterationCounter = 0;
								}
								iterationCounter++;
						}
				}
				int spentCash = 0;
				for (int i = 0; i < save.Blocks.Count; i++) {
						BlockSave blockSave = save.Blocks [i];
						int row = blockSave.X;
						int line = blockSave.Y;
						Tile tile = tileshop.GetTile (blockSave.ConstructionId);
						// A stored building plot whose construction id finds no tile falls back to
						// empty terrain; other cells without a tile keep their cleared state.
						if (!tile && row % 2 == 1 && line % 2 == 1) {
								tile = tileshop._emptyTerrainPrefabTile;
						}
						if (tile) {
								district.SetPrefab (row, line, tile);
						}
						Block block = blocks [line, row];

						if (block) {
								if (block.Construction) {
										Destroy (block.Construction.gameObject);
								} 
								// Spent cash is summed over all stored blocks and becomes the
								// bookkeeper's total cost at the end.
								block.SpentCash += blockSave.SpentCash;
								spentCash += blockSave.SpentCash;
						}
						TileInfo info = TileInfo.Get (row, line);
						info._rotation = blockSave.Rotation;
						info._variant = blockSave.Variant;
						// Replace the instance if possible with it's variant and or rotation.
						// The prefab cannot create connection
						Construction construction = info.Update (row, line); //this will create the full tileinfo.instance
						if (construction != null) {
								// Modules and boni are restored only for customized saves; an id
								// the tileshop cannot resolve is logged, leaving a null slot for a
								// module and no entry for a bonus.
								if (blockSave.Customized) {
										int moduleCount = blockSave.ModulesIds.Count;
										construction.ModulesPerSlot = new Module[moduleCount];
										for (int m = 0; m < moduleCount; m++) {
												Module module = Tileshop.Instance.GetModule (blockSave.ModulesIds [m]);
												if (module) {
														construction.ModulesPerSlot [m] = module;
												} else {
														Debug.LogError ("Module not found: " + blockSave.ModulesIds [m]);
												}
										}
										//override list
										moduleCount = blockSave.BoniIds.Count;
										construction.Boni.Clear ();
										for (int m = 0; m < moduleCount; m++) {
												Module bonus = Tileshop.Instance.GetModule (blockSave.BoniIds [m]);
												if (bonus) {
														construction.Boni.Add (bonus);
												} else {
														Debug.LogError ("Bonus not found: " + blockSave.BoniIds [m]);
												}
										} 
										construction.IsCustomized = true;
								}  
								construction.Block = block;
								construction.Visibility = Visibility.Real;
						} else {
								//empty block : bonus come from street or block, no need for reapplying
						}

						if (iterationCounter > IterationPerFrame) {
								yield return new WaitForEndOfFrame ();
								iterationCounter = 0;
						}
						iterationCounter++;
				}
				yield return new WaitForEndOfFrame ();
				// Only as many networks as exist in both the district and the save are restored;
				// extra entries on either side are left untouched.
				int networkCount = Mathf.Min (district._undergroundnetworksbyType.Length, save.Undergrounds.Length);
				for (int m=0; m<networkCount; m++) {
						UndergroundNetwork network = district._undergroundnetworksbyType [m];
						network.ConnectionsFromString (save.Undergrounds [m]);
				}

				yield return new WaitForEndOfFrame ();
				//Crossroad
				for (int row = 0; row < District.ROWS; row+=2) {
						for (int line = 0; line < District.LINES; line+=2) {
								district.ComputeCrossroads (row, line);
								if (iterationCounter > IterationPerFrame) {
										yield return new WaitForEndOfFrame ();
										iterationCounter = 0;
								}
								iterationCounter++;
						}
				}
				Bookkeeper.Instance.TotalCost = spentCash;
				//Finalize
				IngameInterface.Instance.OnCityChanged ();
				SavePanel.Instance.Close ();
				// The flag is cleared only after every step, so a load requested partway through
				// is ignored.
				_isWorking = false;
		}
		#endregion

}
