using UnityEngine;
using UnityEngine.UI;
using SwissArmyKnife;

/// <summary>
/// Scene-wide entry point of the interface: refreshes what depends on the city after a change and
/// switches the underground networks on and off.
/// </summary>
public class IngameInterface : Singleton<IngameInterface>
{
    public static bool ColorBlindMode;

    public UndergroundNetworkType SelectedNetworkType { get; set; }

    public Toggle _equipmentToggle;
    public Toggle[] _networkToggles;

    /// <summary>
    /// Runs once the constructions of the district have taken their blocks, so the info panel shows
    /// the figures of the district as it loads.
    /// </summary>
    void Start()
    {
        OnCityChanged();
    }

    /// <summary>
    /// Cached heatmaps are dropped, so the info panel reads maps of the city as it is now.
    /// </summary>
    public void OnCityChanged()
    {
        HeatmapManager.Instance.ClearHeatmaps();
        InfoPanel.Instance.RefreshDisplay();
    }

    public void Reset()
    {
        ConstructionInterface.Instance.Reset();
    }

    public void HideALlNetworks()
    {
        foreach (UndergroundNetwork network in District.Instance._undergroundnetworksbyType)
        {
            network.gameObject.SetActive(false);
        }
    }

    public void ShowNetwork(UndergroundNetworkType type, bool interactive, float alpha)
    {
        UndergroundNetwork network = District.Instance._undergroundnetworksbyType[(int)type];
        network.gameObject.SetActive(true);
        network.SetInteractive(interactive);
        network.SetAlpha(alpha);
    }

    public void OnUndergroundModeSelected()
    {
        ConstructionInterface.Instance.InitUndergroundMode();
        HideALlNetworks();
        ShowNetwork(SelectedNetworkType, true, 1f);
        HeatmapManager.Instance.DisplayNetworkMap(District.Instance._undergroundnetworksbyType[(int)SelectedNetworkType]);
    }

    /// <summary>
    /// Entering equipment mode turns on the toggle of the network shown. Leaving it turns the
    /// equipment toggle off, which closes its panel, and only leaves the underground mode; a
    /// building or road mode stays.
    /// </summary>
    public void OnEquipmentModeSelected(bool on)
    {
        if (on)
        {
            _networkToggles[(int)SelectedNetworkType].isOn = true;
            OnUndergroundModeSelected();
            return;
        }
        _equipmentToggle.isOn = false;
        HideALlNetworks();
        if (ConstructionInterface.Instance.Mode == ConstructionMode.Underground)
        {
            ConstructionInterface.Instance.InitDefaultMode();
        }
    }
}
