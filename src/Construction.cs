/*
 * Runs one placed construction (building, terrain, road and so on) on a district block. It keeps a
 * set of variants, each with a model and default modules per slot, plus the modules and bonuses
 * actually applied, and it shows either one variant model or the custom model at the
 * construction's visibility. Awake picks the starting variant, copies its modules and hides every
 * variant model. Start finds the Block when the object exists at level load, creates the bubble,
 * then swaps module references for Tileshop prototypes. Edits follow
 * MemorizeStateBeforeModification, then TryToApplyModules, then ComputeModificationCost, and
 * RestoreStateBeforeModification reverts to the memorized state. A static field ensures only one
 * construction is selected at a time.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Tile))]
public class Construction : MonoBehaviour {
	public string _id ;
	public ConstructionType _type ;

	public GameObject _model ;

	public GameObject _ghost ;
	public GameObject _phantom ;
	public Material _ghostMaterial;
	public Material _phantomMaterial;
	
	public GameObject _popupAnchor; // where we attach the construction popup

	// when the construction is customized,  CustomVariantModel is visible and the default mesh is hidden
	// when not customized, the CustomVariantModel is hidden and the model is displayed
	public VariantModel _customVariantModel;

	/// <summary>
	/// The attribute names the AutoPopulate method by string, so renaming that method means
	/// updating this text.
	/// </summary>
	[InspectorButton ("AutoPopulate")]
	public bool _autoPopulate;

	/// <summary>
	/// Clone uses this to size a fresh slot array before filling it.
	/// </summary>
	public int _slots = 6;

	/// <summary>
	/// ComputeConstructionCost starts from this value and adds module, bonus and demolition prices.
	/// </summary>
	public int _basePrice = 20;
	
	public Visibility _visibility;

	public Block _block;

	public ConstructionVariant[] _variants ;

	// default variant specified in prefab
	public int _initialVariantIndex = -1;

	// store which variant is visible in case the user selects another one
	private int _currentVariantIndex ;
	/// <summary>
	/// Follows _currentVariantIndex only while Visibility is not Real, so a Real construction keeps
	/// showing its variant even when the current index changes.
	/// </summary>
	private int _visibleVariantIndex;

	// Unity editor will declare the values null even when they are assigned in prefabs
	// need to always check for null and reset to variant default
	private Module[] _modulesPerSlot;
	public int _triplets;
	public Color _tripletsColor = Color.green;
	/// <summary>
	/// Bonus modules applied on top of the slots; TryToApplyModules keeps at most one per non-None
	/// bonus type.
	/// </summary>
	public List<Module> _boni;

	/// <summary>
	/// Cache of slots followed by bonuses; null means stale, and the ModulesAndBoni getter rebuilds
	/// it.
	/// </summary>
	public Module[] _modulesAndBoni;
	/// <summary>
	/// Each entry pairs a module with min and max counts; it serves both as the whitelist for
	/// TryToApplyModules and as the limits for CanAddModule and CanRemoveModule.
	/// </summary>
	public ModuleInfo[] _allowedModules;
		
	public UIBuildingBubble _bubblePrefab;
	private UIBuildingBubble _bubble;
	
	/// <summary>
	/// Base capacities that GetSegmentTravelTime adds to module capacities for walking and biking.
	/// </summary>
	public float _sidewalksCapacity;
	public float _bikingCapacity;
	
	private bool _isCustomized;

	// memories after a modification, in case user cancels
	private Module[] _oldModulesPerSlot;
	/// <summary>
	/// The fields from here to _wasCustomized hold the snapshot taken by
	/// MemorizeStateBeforeModification.
	/// </summary>
	private int _oldVariantIndex;
	public List<Module> _oldBoni;
	private bool _wasCustomized;

	public LegalStatus _legalStatus;

	/// <summary>
	/// Set during prototype replacement when a Wall bonus is present within half a second of level
	/// load.
	/// </summary>
	public Module _initialWallMalus;

	/// <summary>
	/// Keeps the prototype replacement from running more than once per instance.
	/// </summary>
	private bool _referencesReplaced = false; 

	public bool _hideModules = false;
	
	/// <summary>
	/// Shared across all instances; Select and Unselect keep it pointing to at most one
	/// construction.
	/// </summary>
	private static Construction _selectedConstruction;

	/// <summary>
	/// The construction this one was cloned from; Awake and Clone set it to itself when it has
	/// none.
	/// </summary>
	public Construction Prefab {
		get; private set;
	}
	
	public void Awake() 
	{
		// A negative or out-of-range initial index falls back to 0, for example 5 with three
		// variants gives 0.
		CurrentVariantIndex = _initialVariantIndex >= 0 && _initialVariantIndex < _variants.Length ? _initialVariantIndex : 0;
		
		// unity editor will declare the values as null even when they are assigned in prefabs ...
		if(ModulesPerSlot == null) 
		{
			// The getter has already tried to refill from the current variant; this call repeats
			// that when the array is still null.
			CopyModulesFromCurrentVariant ();
		}
		
		IsCustomized = false;
		if(Prefab == null) Prefab = this;
		
		// Every variant model is activated but hidden, so that later visibility changes only
		// toggle Visibility.
		for(int i=0; i<_variants.Length; i++) 
		{
			_variants[i]._variantModel.gameObject.SetActive(true);
			_variants[i]._variantModel.Visibility = Visibility.Hidden;
		}
		if(_customVariantModel != null) 
		{
			_customVariantModel.gameObject.SetActive(true);
			_customVariantModel.Visibility = Visibility.Hidden;
		}

		foreach(ConstructionVariant variant in _variants) {

			var meshRenderers = variant._variantModel._model.transform.GetComponentsInChildren<MeshRenderer>();
			foreach(var meshRenderer in meshRenderers) {
				// Ground pieces named sol_ or terrain_ keep their layer, and road constructions
				// are not moved at all.
				if (!meshRenderer.name.StartsWith("sol_") && !meshRenderer.name.StartsWith("terrain_") && _type != ConstructionType.Road)
				{
					meshRenderer.gameObject.layer = LayerMask.NameToLayer("Buildings_to_hide");
				}
			}
			
		}
	}

	public void Start() {

		
		// block injection should happen before Start (or Switches won't be initialized)
		if(Time.timeSinceLevelLoad < 0.1f) {
			
			if (transform.parent == null) {
				print("Construction " + name + " is not in district.");
			}
			District district = transform.parent.GetComponent<District>();

			Vector3 posInDistrictSpace = transform.position - district._firstBlock.transform.position;
			var line = Mathf.RoundToInt(posInDistrictSpace.z * 2 + 1);
			var row = Mathf.RoundToInt(-posInDistrictSpace.x * 2 + 1);

			// The Block setter also points the block back to this construction.
			Block = district._blocks[line,row];
			
			Visibility = Visibility.Real;
		}


		// Only Building and Terrain construction types get a bubble.
		switch(_type) 
		{
			case ConstructionType.Building: 
			case ConstructionType.Terrain: 
				_bubble = Instantiate(_bubblePrefab);
				_bubble.AttachTo(this);
			break;
		}
		
		if (Time.timeSinceLevelLoad < 0.1f) {
			HideBubbles();
		}

		// This runs after the bubble is created; the method returns at once if it has already run.
		ReplaceReferencesToPrefabsByReferencesToInstances();
	}
	
	/// <summary>
	/// Replaces every module reference held here, in the allowed list, slots, bonuses, cache and
	/// each variant, with Tileshop's prototype, so that the equality checks in CountModules and
	/// Contains compare the same objects as other constructions.
	/// </summary>
	public void ReplaceReferencesToPrefabsByReferencesToInstances() {
		
		// this is needed to preserve the references between varias objects in Prefabs (because theu are cloned, refrences are lost)
		if(_referencesReplaced) {
			return;
		}
		
		// replace allowed modules
		for(var i=0; i<_allowedModules.Length; i++) {
			_allowedModules[i]._module = Tileshop.Instance.ModulePrototypeFor(_allowedModules[i]._module);
		}
		// replace "current" modules
		for(var i=0; i<_modulesPerSlot.Length; i++) {
			_modulesPerSlot[i] = Tileshop.Instance.ModulePrototypeFor(_modulesPerSlot[i]);
		}
		
		for(var i=0; i<_boni.Count; i++) {
			_boni[i] = Tileshop.Instance.ModulePrototypeFor(_boni[i]);
			// The half-second window limits this capture to bonuses present when the level loads.
			if(_boni[i]._bonusType == BonusType.Wall && Time.timeSinceLevelLoad < 0.5f) {
				_initialWallMalus = _boni[i];
			}
		}
		
		if(_modulesAndBoni != null) 
		{
			// replace module + boni array
			for(var i=0; i<_modulesAndBoni.Length; i++) {
				_modulesAndBoni[i] = Tileshop.Instance.ModulePrototypeFor(_modulesAndBoni[i]);
			}
		}

		// replace variant modules
		for(var i=0; i<_variants.Length; i++) {
			var variant = _variants[i];
			
			for(var j=0; j<variant._modulesPerSlot.Length; j++) {
				variant._modulesPerSlot[j] = Tileshop.Instance.ModulePrototypeFor(variant._modulesPerSlot[j]);
			}
			for(var j=0; j<variant._boni.Count; j++) {
				variant._boni[j] = Tileshop.Instance.ModulePrototypeFor(variant._boni[j]);
			}
			
             
		}
		
		_referencesReplaced = true;
	}

	/// <summary>
	/// Any change refreshes which model is shown.
	/// </summary>
	public bool IsCustomized {
		get { return _isCustomized; }
		set { 
			_isCustomized = value;
			UpdateModelVisibility();
		}
	}

	/// <summary>
	/// Resets to the initial variant, recopies its modules, and makes that variant's own model the
	/// custom model, shown as Real.
	/// </summary>
	public void UpdateVariants()
	{
	
		CurrentVariantIndex = _initialVariantIndex >= 0 && _initialVariantIndex < _variants.Length ? _initialVariantIndex : 0;
		CopyModulesFromCurrentVariant();
		
		_customVariantModel = _variants[CurrentVariantIndex]._variantModel;
		
		for(int i=0; i<_variants.Length; i++) 
		{
			_variants[i]._variantModel.gameObject.SetActive(true);
			_variants[i]._variantModel.Visibility = Visibility.Hidden;
		}
		if(_customVariantModel != null) 
		{
			_customVariantModel.gameObject.SetActive(true);
			_customVariantModel.Visibility = Visibility.Real;
		}
	}
	
	public Block Block {
		get { return _block; }
		set { 
			_block = value;
			// The value must not be null, since the setter writes back into it.
			_block.Construction = this;
		} 
	}
	
	public Visibility Visibility {
		get { return _visibility; }
		set { 
			_visibility = value; 
			UpdateModelVisibility();
			
						
		}
	}

	/// <summary>
	/// When _customVariantModel is also a variant model, the order decides the result: in each
	/// branch the model that should show is set last, so it wins.
	/// </summary>
	private void UpdateModelVisibility()
	{
		// only one (custum or default) variant visible at a time
		if(_isCustomized) 
		{
			if(_variants != null && _variants.Length > 0) 
			{
				_variants[_visibleVariantIndex]._variantModel.Visibility = Visibility.Hidden;
			}
			if(_customVariantModel != null) 
			{
				_customVariantModel.Visibility = _visibility;
			}
		} 
		else 
		{
			if(_customVariantModel != null) 
			{
				_customVariantModel.Visibility = Visibility.Hidden;
			}
			
			if(_variants != null && _variants.Length > 0) 
			{
				_variants[_visibleVariantIndex]._variantModel.Visibility = _visibility;
			}
		}
	}

	public static Construction SelectedConstruction {
		get { return _selectedConstruction; }
	}
	
	public void Select() {
		if(this == _selectedConstruction) {
			return;
		}
		// The previous selection is unselected after scrolling, which may abandon it if it was
		// still a preview.
		CameraControl.Instance.AutoScrollTo(_popupAnchor.transform.position);
		if(_selectedConstruction != null) {
			_selectedConstruction.Unselect();
		}
		_selectedConstruction = this;
		// A construction that is still a preview opens the bubble in construction mode. Any other
		// state opens it locked.
		_bubble.Populate(_visibility == Visibility.AlmostReal ? BubbleMode.Constructing : BubbleMode.Locked);
		_bubble.Open();
	}
	
	/// <summary>
	/// Unselecting a preview (AlmostReal) abandons it, so closing the bubble cancels an unconfirmed
	/// construction.
	/// </summary>
	public void Unselect() {
		if(this != _selectedConstruction) {
			return;
		}
		_bubble.Close();
		_selectedConstruction = null;
		
		if(Visibility == Visibility.AlmostReal) {
			
			// if construction is canceled, re-active the old construction if there is one
			AbandonConstruction();
		}
	}

	public Construction OldConstructionOnSameBlock {
		get; set;
	}
	
	/// <summary>
	/// Reactivates the construction this one replaced and hands the block back through the Block
	/// setter, which relinks it. Unity's Destroy waits until the end of the frame, so the
	/// notification below still runs.
	/// </summary>
	public void AbandonConstruction() {
		if(OldConstructionOnSameBlock != null) {
			OldConstructionOnSameBlock.gameObject.SetActive(true);
			OldConstructionOnSameBlock.Block = Block;
		}
		Destroy(gameObject);
		IngameInterface.Instance.OnCityChanged();
	}

	/// <summary>
	/// Editor helper that turns each child of the "Model" child into a "Variant i" object with a
	/// VariantModel, its model, a ghost and a phantom; only the first is active. It needs a Model
	/// child with at least one child, because the count is used as a divisor and as the last index.
	/// </summary>
	public void AutoPopulate() {
		var modelLayer = transform.FindChild("Model").gameObject;
		Transform[] modelChildren = new Transform[modelLayer.transform.childCount];
		
		VariantModel[] constructVariants = new VariantModel[modelLayer.transform.childCount];
		for(int i=0; i<modelLayer.transform.childCount; i++) {
			modelChildren[i] = modelLayer.transform.GetChild(i);
		}
		for(int i=0; i<modelChildren.Length; i++) 
		{
			
			var variant = new GameObject("Variant " + i);
			variant.transform.SetParent(transform);
			variant.transform.localPosition = Vector3.zero;
			variant.transform.localEulerAngles = new Vector3(0,-90,0); // not sure why 90° is needed here
			variant.transform.localScale = Vector3.one;
			
			var varModel = variant.AddComponent<VariantModel>();
			constructVariants[i] = varModel;
			
			variant.SetActive(i == 0);
			
			varModel._model = modelChildren[i].gameObject;
			varModel._model.name = "Model";
			varModel._model.transform.SetParent(variant.transform);
			varModel._model.transform.localPosition = Vector3.zero;
			varModel._model.transform.localEulerAngles = Vector3.zero;
			varModel._model.transform.localScale = Vector3.one;
			
			//Destroy Tile that haven't a transform on top of them 
			if(varModel._model.GetComponent<Tile>() != null)
				DestroyImmediate (varModel._model.GetComponent<Tile>());      
            
            // The ghost gets the ghost material on ground pieces too, while the phantom passes
            // null so its ground keeps its own material.
            CreateSpecter (varModel._model, ref varModel._ghost, "Ghost", "Ghosts", _ghostMaterial,true,_ghostMaterial);
            

			varModel._ghost.transform.SetParent(variant.transform);
			varModel._ghost.transform.localPosition = Vector3.zero;
			varModel._ghost.transform.localEulerAngles = Vector3.zero;
			varModel._ghost.transform.localScale = Vector3.one;
			
			
			CreateSpecter (varModel._model, ref varModel._phantom, "Phantom", "Phantoms",_phantomMaterial,true,null);
			varModel._phantom.transform.SetParent(variant.transform);
			varModel._phantom.transform.localPosition = Vector3.zero;
			varModel._phantom.transform.localEulerAngles = Vector3.zero;
			varModel._phantom.transform.localScale = Vector3.one;
			
			
		}
		
		for(int i=0; i<_variants.Length; i++) 
		{
			// Models are assigned cyclically; with four variants and three models, the variants
			// get models 0, 1, 2, 0.
			_variants[i]._variantModel = constructVariants[i % constructVariants.Length];
		}
		
		// The last generated model also serves as the custom model.
		_customVariantModel = constructVariants[constructVariants.Length-1];
		
		// destroy former model layer
		DestroyImmediate(modelLayer);
	}
	
	/// <summary>
	/// Replaces the specter the caller passed by ref with a copy of the model at the model's world
	/// pose, moves every renderer to layerName, and swaps materials. Ground pieces are hidden or
	/// recoloured, renderers named Tree_ are disabled, and all others get buildingMaterial. The
	/// copy is left inactive.
	/// </summary>
	private void CreateSpecter(GameObject model, ref GameObject specter, string name, string layerName, Material buildingMaterial, bool showGround, Material groundMaterial) {
		if(specter != null) 
        { 
            DestroyImmediate(specter);
        }
		
		specter = Instantiate(model);
		specter.transform.SetParent(transform);
		specter.transform.position = model.transform.position;
		specter.transform.rotation = model.transform.rotation;
		specter.transform.localScale = model.transform.localScale;
		specter.name = name;
		
		
		var renderers = specter.transform.GetComponentsInChildren<MeshRenderer>();
		foreach(var renderer in renderers) 
		{
			renderer.gameObject.layer = LayerMask.NameToLayer(layerName);
			if(renderer.name.StartsWith("sol_") || renderer.name.StartsWith("terrain_")) 
			{
				if(showGround == false) 
				{
					renderer.enabled = false;
				} 
				else if(groundMaterial != null) 
				{
					renderer.material = groundMaterial;
				}
			} 
			else if(renderer.name.StartsWith("Tree_")) 
			{
				renderer.enabled = false;
			}
			else 
			{
				renderer.material = buildingMaterial;
			}
		}
		
		specter.SetActive(false);
		
	}

	public int CurrentVariantIndex {
		get { return _currentVariantIndex; }
		set {
			if(_variants.Length > 0) {
				if(Visibility != Visibility.Real) {
					_variants[_visibleVariantIndex]._variantModel.Visibility = Visibility.Hidden;
				}
				// Wraps the value into range from -Length upward; with three variants, -1 gives 2
				// and 3 gives 0.
				_currentVariantIndex = (value + _variants.Length) % _variants.Length;
				
				if(Visibility != Visibility.Real) {
					_visibleVariantIndex = _currentVariantIndex;
				}
				
				if(Visibility != Visibility.Real) {
					_variants[_visibleVariantIndex]._variantModel.Visibility = Visibility;
				}
				
			} else {
				// With no variants the raw value is stored unchecked.
				_currentVariantIndex = value;
				if(Visibility != Visibility.Real) {
					_visibleVariantIndex = _currentVariantIndex;
				}
				
			}
		}
	}
	
	public Module[] ModulesPerSlot {
		get {
			// A slot array that is null, empty or has a null first entry counts as unset and is
			// refilled from the current variant.
			if(_modulesPerSlot == null || _modulesPerSlot.Length == 0 || _modulesPerSlot[0] == null) {
				CopyModulesFromCurrentVariant();
			}
			return _modulesPerSlot;
		}
		// Does not clear the cache, so callers that change slots must call OnModulesOrBoniChanged.
		set {
			_modulesPerSlot = value;
			
		}
	}
	
	public List<Module> Boni {
		get { return _boni; }
		set {
			_boni = value;
		}
	}

	/// <summary>
	/// Call after any change to slots or bonuses so the next ModulesAndBoni read rebuilds.
	/// </summary>
	public void OnModulesOrBoniChanged() {
		_modulesAndBoni = null;
	}
	
	public Module[] ModulesAndBoni {
		get {
			if (_modulesAndBoni == null)
			{
				var list = new List<Module>();
				// Reads the fields directly, so both must be filled before the first read.
				list.AddRange( _modulesPerSlot );
				list.AddRange( _boni );
				_modulesAndBoni = list.ToArray();
			}
			return _modulesAndBoni;
		}
	}
	
	public void CopyModulesFromCurrentVariant() {
		if(_variants.Length == 0) {
			return;
		}
		// Clones the array and builds a new list so later edits don't alter the variant's
		// defaults; the modules themselves stay shared.
		ModulesPerSlot = (Module[]) _variants[_currentVariantIndex]._modulesPerSlot.Clone();
		Boni = new List<Module>(_variants[_currentVariantIndex]._boni);
		OnModulesOrBoniChanged();
	}
	
	/// <summary>
	/// A construction that is its own prefab gives the copy its current variant's defaults; any
	/// other construction passes on its own slots and bonuses. The copy's Prefab points to the
	/// original prefab.
	/// </summary>
	public Construction Clone() {
		var constructionClone = Instantiate(this);
        constructionClone.ModulesPerSlot = new Module[_slots];
        if (Prefab == this)
        {
            constructionClone.CopyModulesFromCurrentVariant();
        }
        else
        {
            constructionClone.ModulesPerSlot = (Module[])ModulesPerSlot.Clone();
            constructionClone.Boni = new List<Module>(Boni);
        }

		if (Prefab == null) {
			Prefab = this;
		}
		constructionClone.Prefab = Prefab;
		
		return constructionClone;
	}
	
	public ConstructionVariant CurrentVariant {
		get { 
			print("_currentVariantIndex = " + _currentVariantIndex);
			return _variants[_currentVariantIndex]; }
	}
	
	/// <summary>
	/// Counts the slots that hold exactly this module; bonuses are not counted.
	/// </summary>
	private int CountModules(Module module) {
		var count = 0;
		for(var i=0; i<ModulesPerSlot.Length; i++) {
			if(module == ModulesPerSlot[i]) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Modules not in the allowed list are never removable; for example, with a count of 2 and a
	/// min of 2, this returns false.
	/// </summary>
	public bool CanRemoveModule(Module module) {
		
		var count = CountModules(module);
		
		foreach(var allowedModule in _allowedModules) {
			if(allowedModule._module == module) {
				return count - 1 >= allowedModule._min;
			}
		}
		return false;
	}

	/// <summary>
	/// Modules not in the allowed list are never addable; for example, with a count of 2 and a max
	/// of 3, this returns true.
	/// </summary>
	public bool CanAddModule(Module module) {
		var count = CountModules(module);
		foreach(var allowedModule in _allowedModules) {
			if(allowedModule._module == module) {
				return count + 1 <= allowedModule._max;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Builds parallel sprite and label lists for the modules relevant to the heatmap. Modules with
	/// beds add the tenant occupation of this block as a rounded percentage, so 0.756 shows 76.
	/// </summary>
	public void DisplayBubblesFor(HeatmapType heatMapType) {
		var sprites = new List<Sprite>();
		var counters = new List<string>();
		var modules = ModulesAndBoni;
		foreach(var module in modules) {
			if(module.IsRelevantFor(heatMapType)) {
				sprites.Add(module._sprite);
				
				if(module._beds > 0) {
					var heatmap = HeatmapManager.Instance.GetHeatmap(HeatmapType.OccupationTenants);
					var value = heatmap.Value(Block.Line, Block.Row);
					var occupation = Mathf.RoundToInt(value * 100);
					counters.Add(Localized.Text("#" + module._id, "blue") + "\nOccupé à " + occupation + "%");
				} else {
					counters.Add(Localized.Text("#" + module._id, "blue"));
				}
			}
		}
		
		Block.DisplayBubbles(sprites, counters);
	}
	
	/// <summary>
	/// Shows every slot module and bonus, with no heatmap filter and no occupation line.
	/// </summary>
	public void DisplayAllBubbles() {
		var sprites = new List<Sprite>();
		var counters = new List<string>();
		var modules = ModulesAndBoni;
		foreach(var module in modules) {
				sprites.Add(module._sprite);
				counters.Add(Localized.Text("#" + module._id, "blue"));
		}
		
		Block.DisplayBubbles(sprites, counters);
		
	}
	
	public void HideBubbles() {
		Block.HideBubbles();
	}
	
	/// <summary>
	/// Checks slots only; a parking value on a bonus is ignored.
	/// </summary>
	public bool HasParking() {
		foreach(var module in ModulesPerSlot) {
			if(module._serviceParking != 0) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// For example, a base of 20, slots costing 5 and 5, and a bonus of 10 give 40, plus the old
	/// construction's demolition cost for buildings and terrain.
	/// </summary>
	public int ComputeConstructionCost() {
		var constructCost = _basePrice;
		foreach(var module in _modulesPerSlot) {
			constructCost += module._price;
		}
		foreach(var module in _boni) {
			constructCost += module._price;
		}
			
		switch(_type) 
		{
			case ConstructionType.Building: 
			case ConstructionType.Terrain: 	
				if(OldConstructionOnSameBlock != null) {
					constructCost += OldConstructionOnSameBlock.DestructionCost;
				}
				break; 
		}
		return constructCost;
	}
	
	/// <summary>
	/// Roads and other types cost nothing to demolish, and so does terrain whose id is T_EMPTY.
	/// </summary>
	public int DestructionCost {
		get {
			switch(_type) {
				case ConstructionType.Building:		return Bookkeeper.Instance._buildingDestructionCost;
				case ConstructionType.Terrain: 
					if(_id == "T_EMPTY") {
						return 0;
					} else {
						return Bookkeeper.Instance._terrainDestructionCost; 
					}
				default: return 0;
			}
		}
	}
	
	/// <summary>
	/// Must run before ComputeModificationCost or RestoreStateBeforeModification, which both read
	/// this snapshot.
	/// </summary>
	public void MemorizeStateBeforeModification() {
		_oldModulesPerSlot = _modulesPerSlot.Clone() as Module[];
		_oldBoni = new List<Module>(_boni);
		_wasCustomized = _isCustomized;
			
		_oldVariantIndex = CurrentVariantIndex;
	    
	}
	
	/// <summary>
	/// Charges the new price for each slot that differs from the snapshot and for each bonus the
	/// snapshot lacks; removals are free. Changing a slot from a 5 module to an 8 module costs 8.
	/// </summary>
	public int ComputeModificationCost() {
		var price = 0;
			
		// exchanged modules
		for(var i=0; i<_modulesPerSlot.Length; i++) {
			if(_modulesPerSlot[i] != _oldModulesPerSlot[i]) {
				price += _modulesPerSlot[i]._price;
			}
		}
		
		// added boni
		foreach(var bonus in _boni) {
			if(!_oldBoni.Contains(bonus)) {
				price += bonus._price;
			}
		}
		
		return price;
	}
	
	public void RestoreStateBeforeModification() {
		// Copies the snapshot rather than sharing it, so it can be restored again.
		_modulesPerSlot = _oldModulesPerSlot.Clone() as Module[];		
		_boni = new List<Module>(_oldBoni);		
		
		IsCustomized = _wasCustomized;
		CurrentVariantIndex = _oldVariantIndex;
		OnModulesOrBoniChanged();
		
	}
	
	/// <summary>
	/// Travel time is (1 / style speed) / total capacity; with a speed of 2 and a capacity of 4 it
	/// is 0.125, and a capacity of 0 makes the segment impassable.
	/// </summary>
	public float GetSegmentTravelTime(MotionStyle style) {
		float capacity = 0;
			
		switch(style) 
		{
			case MotionStyle.Walking: capacity += _sidewalksCapacity; 	break;
			case MotionStyle.Biking: capacity += _bikingCapacity; 		break;
		}

		foreach(var module in ModulesPerSlot) {
			capacity += module.GetCapacity(style);
		}

		var defaultTime = 1f / Pathfinder.TRAVEL_SPEEDS_BY_STYLE[(int) style];
		if(capacity == 0) {
			return float.PositiveInfinity;
		}
		return defaultTime / capacity;
	}
	
	/// <summary>
	/// True if any slot module or bonus needs the network.
	/// </summary>
	public bool NeedsNetwork(UndergroundNetworkType networkType) {
		foreach(var module in ModulesPerSlot) {
			if(module.NeedsNetwork (networkType)) {
				return true;
			}
		}
		foreach(var module in Boni) {
			if(module.NeedsNetwork (networkType)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Applies a requested module list: modules outside the allowed list are skipped, slot modules
	/// are placed as described below, and a bonus not yet present is added after removing one bonus
	/// of the same type. The cache is cleared once at the end.
	/// </summary>
	public void TryToApplyModules(List<Module> modules) {

		var toggledModuleIndex = 0;
		
		// List with the construction allowed modules
		var allowedPrefabs = new List<Module>();
		
		foreach(var moduleInfo in _allowedModules) {
			allowedPrefabs.Add(moduleInfo._module);
		}
		
		foreach(var module in modules) {
			
			if(!allowedPrefabs.Contains(module)) {
				// module not allowed, skipping
				continue;
		    }
			
			if(module._isBonus == false) 
			{
				// Non-bonus modules fill slots in the order they appear in the list. The pointer
				// only moves past a slot that already matches or was swapped. A swap that breaks
				// the min or max rules leaves the slot alone, and the next module tries that same
				// slot. Modules left over once every slot is passed are skipped.
				if(toggledModuleIndex == _modulesPerSlot.Length) {
					continue;
				}
				var oldPrefab = _modulesPerSlot[toggledModuleIndex];
				if(oldPrefab == module) {
					// nothing to do, increment pointer
					toggledModuleIndex++;
				
				} else if(CanRemoveModule(oldPrefab) && CanAddModule(module)) {
					_modulesPerSlot[toggledModuleIndex++] = module;
				}
			} 
			else 
			{
				// A bonus that is already present is left as is and does not displace others.
				if(!Boni.Contains(module)) {
					if(module._bonusType != BonusType.None) {
						RemoveAnyBonusOfType(module._bonusType);
					}
					Boni.Add(module);
				}
			}      
		}
		OnModulesOrBoniChanged();
	}
	
	/// <summary>
	/// Removes only the first matching bonus; the break also avoids indexing past the shifted list
	/// after RemoveAt.
	/// </summary>
	public void RemoveAnyBonusOfType(BonusType type) {
		for(var i=0; i<Boni.Count; i++) {
			if(Boni[i]._bonusType == type) {
				Boni.RemoveAt(i);
				break;
			}
		}
	}
	
}
