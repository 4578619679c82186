/*
 * Toggle entry for one construction prefab. Initialize sets its label and owning panel, and
 * switching it on forwards the prefab to that panel. In equipment mode it also calls
 * OnEquipmentModeSelected with false. Switching it off does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConstructionButton : MonoBehaviour
{

    public Text _label;

    Construction _construction = null;

    UIConstructionPanel _panel = null;

    public bool _equipmentMode = false;

    public void Initialize(UIConstructionPanel panel, Construction construction)
    {
        _construction = construction;
        _label.text = Localized.Text("#" + construction._id, "blue");
        _panel = panel;
    }

    public void OnSelected(bool isOn)
    {
        if (isOn)
        {
            this._panel.OnConstructionSelected(this._construction);
            if (_equipmentMode)
            {
                IngameInterface.Instance.OnEquipmentModeSelected(false);
            }
        }
        
    }

}
