/*
 * Copies the selected construction's modules and boni into a static clipboard and applies it to
 * the selected construction.
 */
using UnityEngine;
using System.Collections.Generic;

public class CopyPasteButton : MonoBehaviour {

	static List<Module> _clipboard = new List<Module>();
	static ConstructionType _typeInClipboard = ConstructionType.Bulldozer;

	public void OnCopyClicked() {
		Construction c = Construction.SelectedConstruction;
		_clipboard = new List<Module>();
		foreach(Module m in c.ModulesAndBoni) {
			_clipboard.Add(m);
		}
		_typeInClipboard = c._type;
	}
	
	public void OnPasteClicked() {
		Construction c = Construction.SelectedConstruction;
		c.TryToApplyModules(_clipboard);
	}

	public static bool CanPasteTo(Construction construction) {
		// Pasting needs a non-empty clipboard copied from the same construction type.
		return _clipboard.Count > 0 && _typeInClipboard == construction._type;
	}
}
