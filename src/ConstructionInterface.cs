/*
 * Turns mouse input into construction. In Building, Road, DeleteRoad and Underground modes, each
 * frame casts a ray against that mode's layer. The block it hits drives a ghost construction
 * through the TargettedBlock setter, and a left click places a building, buys a road, deletes a
 * road or pays to toggle an underground connection. The Init methods set Mode before choosing a
 * ghost, because leaving Building or Road mode destroys the current ghost.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstructionInterface : SwissArmyKnife.Singleton<ConstructionInterface> {

	ConstructionMode _mode;
	
	// Building
	Construction _constructionImCurrentlyPlacing;
	/// <summary>
	/// Building placed by PlaceBuilding that is still selected; Reset abandons it unless
	/// ValidateConstruction has cleared it first.
	/// </summary>
	Construction _constructionWaitingCompletion;
	Block _targettedBlock;

	public ToggleGroup _constructionToggleGroup;

	/// <summary>
	/// Shared ghost for DeleteRoad mode, reused rather than cloned; OnConstructionPrefabSelected
	/// skips it when destroying the old ghost.
	/// </summary>
	public Construction _bulldozer;

	public GameObject _buttons;
	public GameObject[] _panels;

	/// <summary>
	/// Collider of the connection just toggled. Hits on it are ignored until the ray misses, hits
	/// another collider in Underground mode, or the pointer goes over UI.
	/// </summary>
	Collider _colliderToIgnore;

	/// <summary>
	/// Shown over a narrow street when an avenue ghost targets it; while it is active, PlaceRoad is
	/// not called.
	/// </summary>
	public GameObject _forbiddenSign;

	public void Start() {
		_bulldozer.Visibility = Visibility.Hidden;
		
		_buttons.SetActive(true);
		foreach(GameObject panel in _panels) {
			panel.SetActive(false);
		}
		_forbiddenSign.SetActive(false);
	}

	public ConstructionMode Mode {
		get {
			return _mode;
		}
		set {
			if(_mode == value) {
				return;
			}

			// Leaving Building or Road mode destroys the unplaced ghost; the bulldozer is shared and
			// only hidden elsewhere, never destroyed here.
			ConstructionMode oldMode = _mode;
			switch(oldMode) {
				case ConstructionMode.Building:
				case ConstructionMode.Road:
				if(_constructionImCurrentlyPlacing != null) {
					Destroy(_constructionImCurrentlyPlacing.gameObject);
				}
				break;

				case ConstructionMode.Underground:
				break;

				case ConstructionMode.DeleteRoad:
				break;

				case ConstructionMode.Default:
				break;
			}

			_mode = value;
		}
	}
	/// <summary>
	/// All ghost and marker updates happen in this setter, and only when the targeted block
	/// changes; after a placement the ghost stays hidden until the cursor reaches another block.
	/// </summary>
	Block TargettedBlock {
		get {
			return _targettedBlock;
		}
		set {
			if(_targettedBlock == value) {
				return;
			}

			// The forbidden sign and the illegal highlight are cleared first, so they only mark
			// the block now targeted.
			_forbiddenSign.SetActive(false);
			
			if(_targettedBlock != null) {
				_targettedBlock.OnIllegallyTargeted(false);
			}

			_targettedBlock = value;
		
			if(_constructionImCurrentlyPlacing == null) {
				return;
			}

			// In DeleteRoad mode the bulldozer only shows over blocks that hold a construction.
			if(_targettedBlock == null || (Mode == ConstructionMode.DeleteRoad && _targettedBlock.Construction == null)) {
				_constructionImCurrentlyPlacing.Visibility = Visibility.Hidden;
				return;
			}

			if(!_targettedBlock.IsItLegalToBuildHere()) {
				_targettedBlock.OnIllegallyTargeted(true);
				_constructionImCurrentlyPlacing.Visibility = Visibility.Hidden;
				return;
			}

			// The ghost snaps to the block. Roads and the bulldozer also take the block's
			// rotation, while buildings keep their own, which Space turns.
			_constructionImCurrentlyPlacing.Visibility = Visibility.Ghost;
			_constructionImCurrentlyPlacing.transform.position = _targettedBlock.transform.position;
			
			switch(_constructionImCurrentlyPlacing._type) {
				case ConstructionType.Building:
				break;

				case ConstructionType.Road:
				_constructionImCurrentlyPlacing.transform.rotation = _targettedBlock.transform.rotation;
				// An avenue tile may not go on a narrow street, so the ghost is hidden and the
				// sign is placed on the block instead.
				if(_targettedBlock._narrowStreet && _constructionImCurrentlyPlacing.GetComponent<Tile>()._roadType == RoadType.Avenue) {
					_forbiddenSign.SetActive(true);
					_forbiddenSign.transform.position = _targettedBlock.transform.position;
					_constructionImCurrentlyPlacing.Visibility = Visibility.Hidden;
				}
				break;

				case ConstructionType.Bulldozer:
				_constructionImCurrentlyPlacing.transform.rotation = _targettedBlock.transform.rotation;
				break;

				case ConstructionType.Terrain:
				break;
			}
		}
	}

	/// <summary>
	/// Mode is set before cloning: when coming from Road, the setter destroys the old ghost,
	/// whereas setting it afterwards would destroy the new clone.
	/// </summary>
	public Construction InitBuildingMode (Construction prefab) {
		Mode = ConstructionMode.Building;
		OnConstructionPrefabSelected(prefab);
		_bulldozer.Visibility = Visibility.Hidden;
		return _constructionImCurrentlyPlacing;
	}

	public Construction InitRoadMode (Construction prefab) {
		Mode = ConstructionMode.Road;
		OnConstructionPrefabSelected(prefab);
		_bulldozer.Visibility = Visibility.Hidden;
		return _constructionImCurrentlyPlacing;
	}

	/// <summary>
	/// Abandons and unselects a building still waiting for completion, then returns to Default,
	/// which destroys any Building or Road ghost.
	/// </summary>
	public void Reset() {
		if(_constructionWaitingCompletion != null) {
			_constructionWaitingCompletion.AbandonConstruction();
			_constructionWaitingCompletion.Unselect();
		}
		Mode = ConstructionMode.Default;
	}

	/// <summary>
	/// The bulldozer becomes the ghost but stays hidden until the TargettedBlock setter sees a
	/// block that holds a construction.
	/// </summary>
	public void InitDeleteRoadMode() {
		Mode = ConstructionMode.DeleteRoad;
		_constructionImCurrentlyPlacing = _bulldozer;
		_bulldozer.Visibility = Visibility.Hidden;
	}

	public void InitUndergroundMode() {
		Mode = ConstructionMode.Underground;
		UndergroundConnection.TargettedConnection = null;
	}
	public void InitDefaultMode() {
		Mode = ConstructionMode.Default;
		_bulldozer.Visibility = Visibility.Hidden;
	}

	public void OnConstructionPrefabSelected (Construction prefab) {
		if(_constructionImCurrentlyPlacing != null && _constructionImCurrentlyPlacing != _bulldozer) {
			Destroy(_constructionImCurrentlyPlacing.gameObject);
		}
		_constructionImCurrentlyPlacing = prefab.Clone();
		_constructionImCurrentlyPlacing.Visibility = Visibility.Hidden;
	}

	public void Update() {

		// Over UI, all targets are cleared and no raycast is done. The exception is when the
		// tooltip's current object is tagged Bubble, so hovering a bubble still targets the world
		// behind it.
		if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
			if(!SwissArmyKnife.TooltipCanvas.Instance.CurrentObject || SwissArmyKnife.TooltipCanvas.Instance.CurrentObject.tag != "Bubble") {
				TargettedBlock = null;
				UndergroundConnection.TargettedConnection = null;
				_colliderToIgnore = null;
				
				Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
				Debug.DrawLine(r.origin, r.GetPoint(1000), Color.grey);
				return;
			}
		}

		switch(_mode) {
			case ConstructionMode.Building:
			case ConstructionMode.Road:
			case ConstructionMode.DeleteRoad:
			case ConstructionMode.Underground:
			UpdateBuildingMode();
			break;
		}

	}

	public void UpdateBuildingMode() {
		Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit h;
		// Blocks for buildings, Roads for placing and deleting roads, Underground for connections.
		int mask = 0;
		switch(Mode) {
			case ConstructionMode.Building:
			mask = LayerMask.GetMask("Blocks");
			break;		

			case ConstructionMode.Road:
			case ConstructionMode.DeleteRoad:
			mask = LayerMask.GetMask("Roads");
			break;

			case ConstructionMode.Underground:
			mask = LayerMask.GetMask("Underground");
			break;
		}
		if(Physics.Raycast(r, out h, Mathf.Infinity, mask)) {
			if(h.collider != _colliderToIgnore) {
				
				Debug.DrawLine(r.origin, r.GetPoint(1000), Color.green);
				if(Mode == ConstructionMode.Underground) {
					UndergroundConnection c = h.collider.GetComponent<UndergroundConnection>();
					UndergroundConnection.TargettedConnection = c;
					_colliderToIgnore = null;
					
					if(Input.GetKeyDown(KeyCode.Mouse0)) {
						ToggleConnection(c);
					}

				} else {
					TargettedBlock = h.collider.GetComponent<Block>();
				
					// Clicks act only on blocks where building is legal.
					if(TargettedBlock.IsItLegalToBuildHere()) {
						if(Input.GetKeyDown(KeyCode.Mouse0)) {
							switch(Mode) {
								case ConstructionMode.Building:
								PlaceBuilding();
								break;
								case ConstructionMode.Road:
								if(!_forbiddenSign.activeSelf) {
									PlaceRoad();
								}
								break;
								case ConstructionMode.DeleteRoad:
								DeleteRoadifAny();
								break;
								case ConstructionMode.Underground:
								break;
							}
						}
					}

					// Space turns the building ghost 90 degrees about its own position, whether or
					// not the block is legal.
					if(Input.GetKeyDown(KeyCode.Space) && Mode == ConstructionMode.Building) {
						_constructionImCurrentlyPlacing.transform.RotateAround(_constructionImCurrentlyPlacing.transform.position, Vector3.up, 90);
					}
				}
			}
		} else {
			// A miss clears all targets, which also hides the ghost, and forgets the ignored
			// collider.
			TargettedBlock = null;
			UndergroundConnection.TargettedConnection = null;
			_colliderToIgnore = null;
			Debug.DrawLine(r.origin, r.GetPoint(1000), Color.red);
		}
	}

	/// <summary>
	/// Nothing is paid here. An existing construction is deactivated and kept as
	/// OldConstructionOnSameBlock. The ghost field is nulled before Mode becomes Default, since the
	/// setter would otherwise destroy the waiting building.
	/// </summary>
	void PlaceBuilding() {
		if(TargettedBlock.Construction != null) {
			_constructionImCurrentlyPlacing.OldConstructionOnSameBlock = TargettedBlock.Construction;
			_constructionImCurrentlyPlacing.OldConstructionOnSameBlock.gameObject.SetActive(false);
		}
		
		_constructionImCurrentlyPlacing.Visibility = Visibility.AlmostReal;
		_constructionImCurrentlyPlacing.Block = TargettedBlock;
		_constructionImCurrentlyPlacing.Select();
		
		_constructionWaitingCompletion = _constructionImCurrentlyPlacing;
		_constructionImCurrentlyPlacing = null;

		Mode = ConstructionMode.Default;
		_constructionToggleGroup.SetAllTogglesOff();
		IngameInterface.Instance.OnCityChanged();
	}

	void PlaceRoad() {
		// Payment comes first, and if Bookkeeper refuses nothing changes. For example, a cost of
		// 40 is paid and then added to the block's SpentCash.
		int cost = _constructionImCurrentlyPlacing.ComputeConstructionCost();
		if(!Bookkeeper.Instance.Pay(cost)) {
			return;
		}

		TargettedBlock.SpentCash += cost;

		if(TargettedBlock.Construction != null) {
			Destroy(TargettedBlock.Construction.gameObject);
		}
		
		// The ghost itself stays in Road mode for further placements, and a clone at its pose
		// becomes the real road.
		Construction copy = _constructionImCurrentlyPlacing.Clone();
		copy.transform.position = _constructionImCurrentlyPlacing.transform.position;
		copy.transform.rotation = _constructionImCurrentlyPlacing.transform.rotation;
		copy.Visibility = Visibility.Real;
		copy.Block = TargettedBlock;
		TargettedBlock.Construction = copy;
		// The grid stores the ghost's prefab tile, and then the crossroads at both ends of the
		// road are rebuilt.
		District.Instance.SetPrefab(TargettedBlock.Row, TargettedBlock.Line, _constructionImCurrentlyPlacing.Prefab.GetComponent<Tile>());
		District.Instance.ComputeAdjacentCrossroads(TargettedBlock.Row, TargettedBlock.Line);

		_constructionImCurrentlyPlacing.Visibility = Visibility.Hidden;
		IngameInterface.Instance.OnCityChanged();
		
		copy.DisplayAllBubbles();
	}

	/// <summary>
	/// Clears the pending building so that a later Reset no longer abandons it.
	/// </summary>
	internal void ValidateConstruction() {
		_constructionWaitingCompletion = null;
	}

	void DeleteRoadifAny() {
		if(TargettedBlock.Construction != null) {
			Destroy(TargettedBlock.Construction.gameObject);
			_bulldozer.Visibility = Visibility.Hidden;
			// Clearing the grid cell makes the neighbouring crossroads read this road as None when
			// they are rebuilt.
			District.Instance.SetPrefab(TargettedBlock.Row, TargettedBlock.Line, null);
			District.Instance.ComputeAdjacentCrossroads(TargettedBlock.Row, TargettedBlock.Line);

			IngameInterface.Instance.OnCityChanged();
			TargettedBlock.HideBubbles();
		}
	}

	void ToggleConnection(UndergroundConnection connection) {
		// The connection flips only if the network's per-segment cost is paid; then its collider
		// is ignored and the network's blocks and heatmap are refreshed.
		if( Bookkeeper.Instance.Pay(connection.Network._modificationCostPerSegment)) {
			connection.IsActive = !connection.IsActive;
			_colliderToIgnore = connection.GetComponent<Collider>();
			UndergroundConnection.TargettedConnection = null;
			connection.Network.UpdateConnectedBlocks();
			HeatmapManager.Instance.DisplayNetworkMap(connection.Network);

			IngameInterface.Instance.OnCityChanged();
		}
	}
}
