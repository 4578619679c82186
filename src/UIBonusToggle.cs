/*
 * Passes a UI toggle's new state, with its bonus module, to the module display.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBonusToggle : MonoBehaviour
{
    public Module _bonus;

    public UIModuleDisplay _moduleDisplay;
    public Image _image;

    public void OnToggled(bool on)
    {
        _moduleDisplay.OnBonusToggled(_bonus, on);
    }
}
