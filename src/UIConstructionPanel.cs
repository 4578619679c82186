/*
 * Builds one UIConstructionButton per road or building prefab from Tileshop. It reuses the scene's
 * first button and clones it for the rest, placing each clone under a parent chosen by
 * construction type. A chosen road prefab gets an instance from ConstructionInterface and opens
 * the module subpanel for it, while a building prefab just starts building mode. Delete and close
 * also go through ConstructionInterface, and the optional modules subpanel is hidden when they do.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConstructionPanel : UIModuleDisplay
{

    public UIConstructionButton _firstBuildingButton;
    public bool _isRoadPanel;
    public GameObject _modulesSubpanel;
    public Transform _parentBuildings;
    public Transform _parentTerrains;
    public Transform _parentRoads;

    void Start()
    {
        Construction[] prefabs = _isRoadPanel ? Tileshop.Instance._roadPrefabs : Tileshop.Instance._buildingPrefabs;
        for (int i = 0; i < prefabs.Length; i++)
        {
            UIConstructionButton button = _firstBuildingButton;
            // The first prefab reuses the existing button where it already sits, whatever its
            // type.
            if (i > 0)
            {
                button = Instantiate(_firstBuildingButton);
                switch (prefabs[i]._type)
                {
                    case ConstructionType.Building:
                        button.transform.SetParent(_parentBuildings);
                        break;
                    case ConstructionType.Terrain:
                        button.transform.SetParent(_parentTerrains);
                        break;
                    case ConstructionType.Road:
                        button.transform.SetParent(_parentRoads);
                        break;
                }
                // SetParent keeps the world transform, which can change the local scale, so the
                // scale is reset.
                button.transform.localScale = Vector3.one;
            }

            button.Initialize(this, prefabs[i]);
            button.GetComponent<Toggle>().isOn = false;
        }
        if (_modulesSubpanel != null)
        {
            _modulesSubpanel.SetActive(false);
        }
    }

    public void OnConstructionSelected(Construction constructionPrefab)
    {
        if (_isRoadPanel)
        {
            _construction = ConstructionInterface.Instance.InitRoadMode(constructionPrefab);
            // The road instance must be in _construction before OpenModuleSubpanel runs, since the
            // subpanel populates from it.
            _construction.ReplaceReferencesToPrefabsByReferencesToInstances();
            OpenModuleSubpanel(_construction);
        }
        else
        {
            _construction = ConstructionInterface.Instance.InitBuildingMode(constructionPrefab);
        }
    }

    public void OnDeletePressed(bool on)
    {
        IngameInterface.Instance.OnEquipmentModeSelected(false);
        if (on)
        {
            if (_modulesSubpanel != null)
            {
                _modulesSubpanel.SetActive(false);
            }
            ConstructionInterface.Instance.InitDeleteRoadMode();
        }
    }

    public void OpenModuleSubpanel(Construction construction)
    {
        // Fills the slots from _construction in Modifying mode, so the modules can be edited.
        _modulesSubpanel.SetActive(true);
        _moduleSelectionBox.SetActive(false);
        base.Populate(BubbleMode.Modifying);
    }

    public void OnPanelClosed()
    {
        // Clears every toggle and returns the construction interface to its default mode.
        GetComponent<ToggleGroup>().SetAllTogglesOff();
        ConstructionInterface.Instance.InitDefaultMode();
        if (_modulesSubpanel != null)
        {
            _modulesSubpanel.SetActive(false);
            _moduleSelectionBox.SetActive(false);
        }
    }
}
