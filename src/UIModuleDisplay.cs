/*
 * Base panel that shows a construction's module slots and boni and lets the player replace them.
 * Populate fills slot buttons from ModulesPerSlot and bonus buttons from Boni. Clicking a slot
 * selects it, or its whole triplet, and opens a box of the non-bonus modules from _allowedModules;
 * choosing one writes it into every selected slot. The bonus box lists bonus modules as toggles
 * that add or remove entries in Boni. Each edit calls OnModulesOrBoniChanged and redraws through
 * Repopulate. Subclasses must set _construction before any of this runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIModuleDisplay : MonoBehaviour
{

    protected Construction _construction;

    //Module selection
    public Image[] _moduleButtons;
    public Sprite _questionMarkSprite;
    /// <summary>
    /// First and last slot of the current selection, both inclusive. A value of -1 in the first
    /// means nothing is selected.
    /// </summary>
    protected int _firstSelectedModuleIndex = -1;
    protected int _lastSelectedModuleIndex = -1;
    public GameObject _moduleSelectionBox;
    public Button[] _moduleSelectionButtons;

    //Bonus selection
    public GameObject _bonusSection;
    public Image _noBonusButton;
    public Image[] _bonusButtons;
    public GameObject _bonusSelectionBox;
    public UIBonusToggle[] _bonusToggles;
    /// <summary>
    /// Set while PopulateBonusToggles writes toggle states, so that OnBonusToggled ignores the
    /// events those writes raise.
    /// </summary>
    bool _ignoreToggleEvents = false;

    public Text _priceDisplay;

    public virtual void Populate(BubbleMode bubbleMode)
    {
        // Slot buttons past the length of ModulesPerSlot are hidden, and all of them are hidden
        // when _hideModules is set. Shown buttons get the slot module's sprite and tooltip.
        for (int i = 0; i < _moduleButtons.Length; i++)
        {
            if (i < _construction.ModulesPerSlot.Length && !_construction._hideModules)
            {
                _moduleButtons[i].gameObject.SetActive(true);
                Module module = _construction.ModulesPerSlot[i];
                _moduleButtons[i].GetComponent<Image>().sprite = module._sprite;
                _moduleButtons[i].GetComponent<SwissArmyKnife.TooltipObject>()._tooltip = Localized.Text("#" + module._id, "blue");
            }
            else
            {
                _moduleButtons[i].gameObject.SetActive(false);
            }
        }
        // Every redraw closes any open module selection box.
        _moduleSelectionBox.SetActive(false);

        // The bonus section is optional and is shown only for buildings.
        if (_bonusSection != null)
        {
            if (_construction._type == ConstructionType.Building)
            {
                for (int i = 0; i < _bonusButtons.Length; i++)
                {
                    if (i < _construction.Boni.Count)
                    {
                        _bonusButtons[i].gameObject.SetActive(true);
                        Module module = _construction.Boni[i];
                        _bonusButtons[i].GetComponent<Image>().sprite = module._sprite;
                        _bonusButtons[i].GetComponent<SwissArmyKnife.TooltipObject>()._tooltip = Localized.Text("#" + module._id, "blue");
                    }
                    else
                    {
                        _bonusButtons[i].gameObject.SetActive(false);
                    }
                }
                // The no-bonus button shows only when there are no boni and the mode is not
                // Locked.
                _noBonusButton.gameObject.SetActive(_construction.Boni.Count == 0 && bubbleMode != BubbleMode.Locked);
                _bonusSelectionBox.SetActive(false);
                _bonusSection.SetActive(true);
            }
            else
            {
                _bonusSection.SetActive(false);
            }
        }

        if (_priceDisplay != null)
        {
            // Shows the construction cost, not the modification cost, whatever the mode.
            _priceDisplay.text = string.Empty + _construction.ComputeConstructionCost();
        }

    }

    /// <summary>
    /// Passing None lets subclasses redraw without changing their mode.
    /// </summary>
    public void Repopulate()
    {
        Populate(BubbleMode.None);
    }

    public void OnModuleButtonClicked(int index)
    {
        // Restores the sprites of the previous selection's slots before marking the new one.
        if (this._firstSelectedModuleIndex != -1)
        {
            for (int i = _firstSelectedModuleIndex; i <= _lastSelectedModuleIndex; i++)
            {
                _moduleButtons[i].GetComponent<Image>().sprite = _construction.ModulesPerSlot[i]._sprite;
            }
        }
        // The first 3 * _triplets slots form groups of three that are selected together. With
        // _triplets 2, index 4 gives 4 / 3 * 3 = 3, so slots 3 to 5 are selected. Index 7 lies
        // past slot 5 and selects only itself.
        if (index < 3 * _construction._triplets)
        {
            _firstSelectedModuleIndex = index / 3 * 3;
            _lastSelectedModuleIndex = _firstSelectedModuleIndex + 2;
        }
        else
        {
            _firstSelectedModuleIndex = index;
            _lastSelectedModuleIndex = index;
        }
        // Selected slots show the question mark until a choice is made.
        for (int i = _firstSelectedModuleIndex; i <= _lastSelectedModuleIndex; i++)
        {
            _moduleButtons[i].GetComponent<Image>().sprite = _questionMarkSprite;
        }
        _moduleSelectionBox.SetActive(true);
        if (_bonusSection != null)
        {
            _bonusSelectionBox.SetActive(false);
        }

        // The options are the non-bonus allowed modules in _allowedModules order.
        // OnModuleSelectionButtonClicked rebuilds the same list, so button indices match.
        List<Module> moduleOptions = new List<Module>();
        foreach (ModuleInfo module in _construction._allowedModules)
        {
            if (!module._module._isBonus)
            {
                moduleOptions.Add(module._module);
            }
        }
        for (int i = 0; i < _moduleSelectionButtons.Length; i++)
        {
            if (i < moduleOptions.Count)
            {
                // The module in the first selected slot stands for the whole selection.
                Module current = _construction.ModulesPerSlot[_firstSelectedModuleIndex];
                Module next = moduleOptions[i];
                _moduleSelectionButtons[i].gameObject.SetActive(true);
                _moduleSelectionButtons[i].GetComponent<Image>().sprite = next._sprite;
                _moduleSelectionButtons[i].GetComponent<SwissArmyKnife.TooltipObject>()._tooltip = Localized.Text("#" + next._id, "blue");
                // Keeping the current module is free. Switching requires that the construction can
                // remove the current module and add the new one, and the tooltip shows the new
                // module's price. Otherwise the option is disabled.
                if (current == next)
                {
                    _moduleSelectionButtons[i].interactable = true;
                    _moduleSelectionButtons[i].GetComponent<SwissArmyKnife.TooltipObject>()._coins = 0;
                }
                else if (_construction.CanRemoveModule(current) && _construction.CanAddModule(next))
                {
                    _moduleSelectionButtons[i].interactable = true;
                    _moduleSelectionButtons[i].GetComponent<SwissArmyKnife.TooltipObject>()._coins = next._price;
                }
                else
                {
                    _moduleSelectionButtons[i].interactable = false;
                    _moduleSelectionButtons[i].GetComponent<SwissArmyKnife.TooltipObject>()._coins = 0;
                }
            }
            else
            {
                _moduleSelectionButtons[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnModuleSelectionButtonClicked(int index)
    {
        List<Module> moduleOptions = new List<Module>();
        foreach (ModuleInfo module in _construction._allowedModules)
        {
            if (!module._module._isBonus)
            {
                moduleOptions.Add(module._module);
            }
        }

        // Picking the module that is already there only redraws and leaves the customized flag
        // alone.
        if (_construction.ModulesPerSlot[_firstSelectedModuleIndex] == moduleOptions[index])
        {
            Repopulate();
            return;
        }

        _construction.IsCustomized = true;

        // The chosen module is written into every slot of the selection, so a triplet holds one
        // module throughout.
        for (int i = _firstSelectedModuleIndex; i <= _lastSelectedModuleIndex; i++)
        {
            _construction.ModulesPerSlot[i] = moduleOptions[index];
        }

        Repopulate();
        // Clearing the selection makes the next slot click skip restoring sprites that Repopulate
        // has already refreshed.
        _firstSelectedModuleIndex = -1;

        _construction.OnModulesOrBoniChanged();
    }

    /// <summary>
    /// Builds the toggles before showing the bonus box, and only one of the two selection boxes is
    /// open at a time.
    /// </summary>
    public void OnBonusButtonClicked()
    {
        PopulateBonusToggles();
        _moduleSelectionBox.SetActive(false);
        _bonusSelectionBox.SetActive(true);
    }

    public void OnBonusToggled(Module bonus, bool on)
    {
        if (_ignoreToggleEvents)
        {
            return;
        }

        if (on)
        {
            // A bonus with a type replaces any bonus of that type already present, so each type
            // holds at most one. Boni of type None are simply added.
            if (bonus._bonusType != BonusType.None)
            {
                _construction.RemoveAnyBonusOfType(bonus._bonusType);
            }

            _construction.Boni.Add(bonus);
        }
        else
        {
            _construction.Boni.Remove(bonus);
            // Removing a Wall bonus brings back the construction's initial wall malus when one is
            // set.
            if (bonus._bonusType == BonusType.Wall && _construction._initialWallMalus != null)
            {
                _construction.Boni.Add(_construction._initialWallMalus);
            }
        }
        
        // Repopulate closes the bonus box, so the box is reopened afterwards to keep the list in
        // view.
        PopulateBonusToggles();
        Repopulate();
        _bonusSelectionBox.SetActive(true);
        _construction.OnModulesOrBoniChanged();
    }

    /// <summary>
    /// Puts the bonus modules from _allowedModules onto the toggles in order and hides any spare
    /// toggles. Boni the construction already holds show as on with zero coins, and the others show
    /// as off with their price.
    /// </summary>
    private void PopulateBonusToggles()
    {
        _ignoreToggleEvents = true;
        List<Module> bonusOptions = new List<Module>();
        foreach (ModuleInfo bonus in _construction._allowedModules)
        {
            if (bonus._module._isBonus)
            {
                bonusOptions.Add(bonus._module);
            }
        }
        for (int i = 0; i < _bonusToggles.Length; i++)
        {
            if (i < bonusOptions.Count)
            {
                _bonusToggles[i].gameObject.SetActive(true);
                _bonusToggles[i]._moduleDisplay = this;
                _bonusToggles[i]._bonus = bonusOptions[i];
                _bonusToggles[i]._image.sprite = bonusOptions[i]._sprite;
                _bonusToggles[i].GetComponent<SwissArmyKnife.TooltipObject>()._tooltip = Localized.Text("#" + bonusOptions[i]._id, "blue");

                if (this._construction.Boni.Contains(bonusOptions[i]))
                {
                    _bonusToggles[i].GetComponent<SwissArmyKnife.TooltipObject>()._coins = 0;
                    _bonusToggles[i].GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    _bonusToggles[i].GetComponent<SwissArmyKnife.TooltipObject>()._coins = bonusOptions[i]._price;
                    _bonusToggles[i].GetComponent<Toggle>().isOn = false;
                }
            }
            else
            {
                _bonusToggles[i].gameObject.SetActive(false);
            }
        }
        _ignoreToggleEvents = false;
    }
}
