/*
 * A serializable named layout holding one module per slot, bonus modules and a variant model.
 */
using System.Collections.Generic;


using UnityEngine;
[System.Serializable]
public class ConstructionVariant {
	public string _name;
	public Module[] _modulesPerSlot;
	public List<Module> _boni;
	public VariantModel _variantModel;
}
