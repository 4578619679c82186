/*
 * Drives the popup bubble for one Construction. AttachTo binds and parents it, Populate fills it,
 * and the button handlers act on the construction, the Bookkeeper and the interface singletons.
 * The Mode setter switches which groups are shown and whether the module and bonus buttons
 * respond: Constructing and Modifying allow editing, while Locked and Warning do not. Populate
 * computes _cost in Constructing and Modifying, and OnConstructClicked or OnValidateClicked later
 * charges that same stored value. A modification starts with MemorizeStateBeforeModification in
 * OnModifyClicked and is undone by RestoreStateBeforeModification in OnAbandonModificationClicked
 * or Close.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Bubble))]
public class UIBuildingBubble : UIModuleDisplay
{

    public Text _title;

    public Text _variantName;
    public GameObject _variantGroup;

    public GameObject _constructGroup;
    public GameObject _lockedGroup;
    public GameObject _unlockedGroup;
    public GameObject _warningGroup;

    public GameObject _lock;

    public Text _constructionCostText;
    public Text _modificationCostText;
    /// <summary>
    /// Last cost computed by Populate. The construct and validate handlers charge this stored value
    /// instead of recomputing it.
    /// </summary>
    int _cost;

    /// <summary>
    /// Variant arrows. The Mode setter uses indices 0 and 1, so at least two entries must be
    /// assigned.
    /// </summary>
    public GameObject[] _arrows;

    public GameObject _modulesBoniSeparator;

    public Button _constructButton;
    public Button _validateButton;
    public GameObject _modifyButton;
    public GameObject _deleteButtons;
    public GameObject _dontDestroy;
    public GameObject _dontDestroyOrModify;

    /// <summary>
    /// Indexed by the integer value of UndergroundNetworkType, in the same order as District's
    /// networks by type.
    /// </summary>
    public GameObject[] _networkWarningsPerType;
    public GameObject[] _tripletMarkers;

    public Button[] _copyButtons;
    public Button[] _pasteButtons;

    BubbleMode _bubbleMode;
    /// <summary>
    /// Setting Mode does not refresh modules or costs, so callers pair it with Populate or
    /// Repopulate when those must change too.
    /// </summary>
    BubbleMode Mode
    {
        get { return this._bubbleMode; }
        set
        {
            this._bubbleMode = value;
            switch (this._bubbleMode)
            {
                case BubbleMode.Constructing:
                    // The variant row shows only when the construction has more than one variant
                    // to step through.
                    _variantGroup.SetActive(_construction._variants.Length > 1);
                    _modulesBoniSeparator.SetActive(!_construction._hideModules);
                    _constructGroup.SetActive(true);
                    _lockedGroup.SetActive(false);
                    _unlockedGroup.SetActive(false);
                    _warningGroup.SetActive(false);
                    _noBonusButton.gameObject.SetActive(_construction.Boni.Count == 0);
                    _lock.SetActive(false);
                    SetButtonsInteractable(true);
                    _arrows[0].SetActive(true);
                    _arrows[1].SetActive(true);
                    break;

                case BubbleMode.Locked:
                    _variantGroup.SetActive(_construction._variants.Length > 1);
                    _modulesBoniSeparator.SetActive(!_construction._hideModules);
                    _constructGroup.SetActive(false);
                    _lockedGroup.SetActive(true);
                    _unlockedGroup.SetActive(false);
                    _warningGroup.SetActive(false);
                    _noBonusButton.gameObject.SetActive(false);
                    _lock.SetActive(true);
                    SetButtonsInteractable(false);
                    _arrows[0].SetActive(false);
                    _arrows[1].SetActive(false);
                    // The legal status decides which of modify, delete and the two notice objects
                    // are shown. Delete is offered only for Normal and DontModify.
                    switch (_construction._legalStatus)
                    {
                        case LegalStatus.Normal:
                            _modifyButton.SetActive(true);
                            _deleteButtons.SetActive(true);
                            // Delete stays visible but can't be clicked while the destruction cost
                            // can't be paid.
                            _deleteButtons.GetComponent<CanvasGroup>().interactable = Bookkeeper.Instance.CanPay(_construction.DestructionCost);
                            _dontDestroy.SetActive(false);
                            _dontDestroyOrModify.SetActive(false);
                            break;
                        case LegalStatus.DontDestroy:
                            _modifyButton.SetActive(true);
                            _deleteButtons.SetActive(false);
                            _dontDestroy.SetActive(true);
                            _dontDestroyOrModify.SetActive(false);
                            break;
                        case LegalStatus.DontDestroyOrModify:
                            _modifyButton.SetActive(false);
                            _deleteButtons.SetActive(false);
                            _dontDestroy.SetActive(false);
                            _dontDestroyOrModify.SetActive(true);
                            break;
                        case LegalStatus.DontModify:
                            _modifyButton.SetActive(false);
                            _deleteButtons.SetActive(true);
                            _deleteButtons.GetComponent<CanvasGroup>().interactable = Bookkeeper.Instance.CanPay(_construction.DestructionCost);
                            _dontDestroy.SetActive(false);
                            _dontDestroyOrModify.SetActive(false);
                            break;
                    }
                    break;

                case BubbleMode.Modifying:
                    _variantGroup.SetActive(_construction._variants.Length > 1);
                    _modulesBoniSeparator.SetActive(!_construction._hideModules);
                    _constructGroup.SetActive(false);
                    _lockedGroup.SetActive(false);
                    _unlockedGroup.SetActive(true);
                    _warningGroup.SetActive(false);
                    _noBonusButton.gameObject.SetActive(_construction.Boni.Count == 0);
                    _lock.SetActive(false);
                    SetButtonsInteractable(true);
                    _arrows[0].SetActive(true);
                    _arrows[1].SetActive(true);
                    break;
                // Warning shows the confirmation group with editing locked. It is entered from
                // OnDestroyClicked and left through OnWarningOKClicked.
                case BubbleMode.Warning:
                    _variantGroup.SetActive(_construction._variants.Length > 1);
                    _modulesBoniSeparator.SetActive(!_construction._hideModules);
                    _constructGroup.SetActive(false);
                    _lockedGroup.SetActive(false);
                    _unlockedGroup.SetActive(false);
                    _warningGroup.SetActive(true);
                    _noBonusButton.gameObject.SetActive(false);
                    _lock.SetActive(true);
                    SetButtonsInteractable(false);
                    _arrows[0].SetActive(false);
                    _arrows[1].SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Sets interactable on the Selectable of each module and bonus button Image, so every one of
    /// them must carry a Selectable component.
    /// </summary>
    void SetButtonsInteractable(bool yes)
    {
        foreach (Image image in _moduleButtons)
        {
            image.GetComponent<Selectable>().interactable = yes;
        }
        foreach (Image image in _bonusButtons)
        {
            image.GetComponent<Selectable>().interactable = yes;
        }
    }

    /// <summary>
    /// Must run before Populate, which reads _construction. Parenting to the construction keeps the
    /// bubble at its popup anchor as the construction moves or rotates, and the bubble is destroyed
    /// together with it.
    /// </summary>
    public void AttachTo(Construction construction)
    {
        transform.position = construction._popupAnchor.transform.position;
        transform.SetParent(construction.transform);
        this._construction = construction;
    }
    public override void Populate(BubbleMode bubbleMode)
    {
        base.Populate(bubbleMode);

        bool isANonValidatedBuilding = (_construction.Visibility == Visibility.AlmostReal);

        // BubbleMode.None, as passed by Repopulate, keeps the current mode and only refreshes the
        // content.
        if (bubbleMode != BubbleMode.None)
        {
            Mode = bubbleMode;
        }

        _title.text = Localized.Text("#" + _construction._id, "blue");

        // Once modules are customized, a fixed label replaces the variant number.
        if (_construction.IsCustomized)
        {
            _variantName.text = Localized.Text("#UI_PERSONALIZED_VARIANT", "blue");
        }
        else
        {
            // The stored index is zero-based, so index 0 is displayed as variant 1.
            _variantName.text = Localized.Text("#UI_VARIANT", "blue") + (_construction.CurrentVariantIndex + 1);
        }

        _moduleSelectionBox.SetActive(false);

        bool canConnect = true;
        // A network type gets a warning only when the block at the construction's row and line is
        // not connected to it and the construction needs it. Any such warning clears canConnect.
        for (int i = 0; i < _networkWarningsPerType.Length; i++)
        {
            UndergroundNetworkType ntype = (UndergroundNetworkType)i;

            if (!District.Instance._undergroundnetworksbyType[i].IsBlockConnected(_construction._block.Row, _construction._block.Line) && _construction.NeedsNetwork(ntype))
            {
                this._networkWarningsPerType[i].SetActive(true);
                canConnect = false;
            }
            else
            {
                this._networkWarningsPerType[i].SetActive(false);
            }
        }

        // Locked and Warning skip this step, so _cost keeps whatever value was computed last.
        switch (Mode)
        {
            case BubbleMode.Constructing:
                UpdateConstructionCost();
                // Building needs an affordable cost and every needed network connected. A single
                // disconnected network disables the button regardless of funds.
                this._constructButton.interactable = Bookkeeper.Instance.CanPay(_cost) && canConnect;
                break;

            case BubbleMode.Modifying:
                UpdatModificationCost();
                this._validateButton.interactable = Bookkeeper.Instance.CanPay(_cost) && canConnect;
                break;
        }

        for (int i = 0; i < _tripletMarkers.Length; i++)
        {
            // Only the first _triplets markers are shown. With _triplets 2 and four markers,
            // markers 0 and 1 show and 2 and 3 hide, and all of them take the triplet color.
            _tripletMarkers[i].SetActive(i < _construction._triplets);
            _tripletMarkers[i].GetComponent<Image>().color = _construction._tripletsColor;
        }
        foreach (Button copyButton in _copyButtons)
        {
            copyButton.interactable = true;
        }
        // Paste depends on the construction, while copy is always enabled.
        bool canPaste = CopyPasteButton.CanPasteTo(_construction);
        foreach (Button pasteButton in this._pasteButtons)
        {
            pasteButton.interactable = canPaste;
        }
    }

    void UpdateConstructionCost()
    {
        _cost = _construction.ComputeConstructionCost();
        _constructionCostText.text = string.Empty + _cost;
    }
    void UpdatModificationCost()
    {
        _cost = _construction.ComputeModificationCost();
        _modificationCostText.text = string.Empty + _cost;
    }

    public void OnCloseClicked()
    {
        // A construction that is still AlmostReal, meaning construct has not been paid, is
        // abandoned outright. A real one is deselected and locked.
        if (this._construction.Visibility == Visibility.AlmostReal)
        {

            _construction.AbandonConstruction();
        }
        else
        {
            _construction.Unselect();
            Mode = BubbleMode.Locked;
        }
    }

    /// <summary>
    /// Steps to the next variant and copies that variant's modules into the slots. It clears the
    /// customized flag so the variant number shows again. Repopulate keeps the current mode.
    /// </summary>
    public void OnRightArrowClicked()
    {
        _construction.CurrentVariantIndex += 1;
        _construction.CopyModulesFromCurrentVariant();
        _construction.IsCustomized = false;

        Repopulate();
    }

    /// <summary>
    /// Mirror of OnRightArrowClicked, stepping one variant back.
    /// </summary>
    public void OnLeftArrowClicked()
    {
        _construction.CurrentVariantIndex -= 1;
        _construction.CopyModulesFromCurrentVariant();
        _construction.IsCustomized = false;

        Repopulate();
    }

    public void OnConstructClicked()
    {
        // Pay reports success, and only then is the construction made Real, locked, deselected and
        // its cost added to the block's spent cash. The city-changed notification runs either way.
        if (Bookkeeper.Instance.Pay(_cost))
        {
            _construction.Visibility = Visibility.Real;
            Mode = BubbleMode.Locked;
            _construction.Unselect();

            _construction.Block.SpentCash += _cost;

            ConstructionInterface.Instance.ValidateConstruction();
        }
        IngameInterface.Instance.OnCityChanged();
    }

    public void OnAbandonClicked()
    {
        _construction.AbandonConstruction();
    }

    public void OnModifyClicked()
    {
        // The state is saved before entering Modifying so that abandoning or closing can restore
        // it. Repopulate then computes the modification cost and the validate button.
        _construction.MemorizeStateBeforeModification();
        Mode = BubbleMode.Modifying;
        Repopulate();
        IngameInterface.Instance.OnCityChanged();
    }

    /// <summary>
    /// Asks for confirmation instead of deleting. The actual deletion happens in
    /// OnDeconstructClicked.
    /// </summary>
    public void OnDestroyClicked()
    {
        Mode = BubbleMode.Warning;
    }
    public void OnWarningOKClicked()
    {
        Mode = BubbleMode.Locked;
    }

    public void OnDeconstructClicked()
    {
        int deconstructionCost = _construction.DestructionCost;
        // Affordability is checked before Pay. The block gets empty terrain, and then the
        // construction's object is destroyed; this bubble, parented to it by AttachTo, goes with
        // it.
        if (Bookkeeper.Instance.CanPay(deconstructionCost))
        {
            Bookkeeper.Instance.Pay(deconstructionCost);
            _construction.Block.SpentCash += deconstructionCost;
            _construction.Block.PlaceEmptyTerrain();

            Destroy(_construction.gameObject);
        }
        IngameInterface.Instance.OnCityChanged();
    }

    public void OnValidateClicked()
    {
        // If payment fails, the selection boxes and mode stay as they were, but the construction
        // is still deselected.
        if (Bookkeeper.Instance.Pay(_cost))
        {
            _moduleSelectionBox.SetActive(false);
            this._bonusSelectionBox.SetActive(false);
            Mode = BubbleMode.Locked;

            _construction.Block.SpentCash += _cost;
        }
        _construction.Unselect();
        IngameInterface.Instance.OnCityChanged();
    }

    public void OnAbandonModificationClicked()
    {
        // Restores the saved state, then Populate with Locked redraws modules and boni from it.
        _construction.RestoreStateBeforeModification();
        Populate(BubbleMode.Locked);
    }

    public void OnRotateClickedClicked(float angle)
    {
        // Rotating the construction by angle degrees around world up would also turn this child
        // bubble, so the bubble's world rotation is saved and put back.
        Quaternion rotation = transform.rotation;
        _construction.transform.RotateAround(_construction.transform.position, Vector3.up, angle);
        transform.rotation = rotation;
    }

    public void Open()
    {
        GetComponent<Bubble>().Open();
    }

    public void Close()
    {
        // Unvalidated modifications are discarded on close, and the mode itself is left unchanged.
        if (Mode == BubbleMode.Modifying)
        {
            _construction.RestoreStateBeforeModification();
        }

        GetComponent<Bubble>().Close();
    }
}
