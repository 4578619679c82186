using UnityEngine;

/// <summary>
/// A module or bonus of a construction. Its values are set by name from SettingsModules.txt, and
/// HeatmapManager reads them per heatmap type through GetDirectValue.
/// </summary>
public class Module : MonoBehaviour
{
    public string _id;
    public Sprite _sprite;
    public int _price;
    public bool _isBonus;
    public BonusType _bonusType = BonusType.None;
    public EffectRange _serviceRange;

    // Accommodation and work
    public int _standing;
    public int _beds;
    public int _workingPlaces;

    // Populations
    public float _youngsters;
    public float _families;
    public float _elderly;
    public float _enterprises;
    public float _tourists;

    // Services
    public float _serviceShop;
    public float _serviceSport;
    public float _servicePlayground;
    public float _serviceCulture;
    public float _serviceSchool;
    public float _serviceParking;
    public float _serviceHealth;
    public float _nature;
    public float _esthetics;
    public float _carsharing;
    public float _bikesharing;
    public float _handicapped;
    public float _publicTransportBonus;

    // Nuisances, consumption and ecology
    public float _noise;
    public float _noiseEmissionFactor;
    public float _noiseReceptionFactor;
    public float _airPollution;
    public float _danger;
    public float _wasteWater;
    public float _garbage;
    public float _wasteProductionFactor;
    public float _waterConsumption;
    public float _waterConsumptionFactor;
    public float _energyConsumption;
    public float _energyConsumptionFactor;
    public float _biodiversity;

    // Capacity per motion style of a road module
    public float _walkingCapacity;
    public float _bikingCapacity;
    public float _drivingCapacity;
    public float _publicTransportCapacity;

    /// <summary>
    /// One bit per UndergroundNetworkType: 1 for water, 2 for electricity, 4 for heat, and so on.
    /// </summary>
    [EnumFlag]
    public int _neededNetworks;

    public float GetDirectValue(HeatmapType type)
    {
        switch (type)
        {
            case HeatmapType.Youngsters: return _youngsters;
            case HeatmapType.Families: return _families;
            case HeatmapType.Elderly: return _elderly;
            case HeatmapType.Enterprises: return _enterprises;
            case HeatmapType.Tourists: return _tourists;
            case HeatmapType.Shop: return _serviceShop;
            case HeatmapType.Sport: return _serviceSport;
            case HeatmapType.Playground: return _servicePlayground;
            case HeatmapType.Culture: return _serviceCulture;
            case HeatmapType.School: return _serviceSchool;
            case HeatmapType.Parking: return _serviceParking;
            case HeatmapType.Health: return _serviceHealth;
            case HeatmapType.Nature: return _nature;
            case HeatmapType.Esthetics: return _esthetics;
            case HeatmapType.Carsharing: return _carsharing;
            case HeatmapType.Bikesharing: return _bikesharing;
            case HeatmapType.Handicapped: return _handicapped;
            case HeatmapType.PublicTransportBonus: return _publicTransportBonus;
            case HeatmapType.Noise: return _noise;
            case HeatmapType.NoiseEmissionFactor: return _noiseEmissionFactor;
            case HeatmapType.NoiseReceptionFactor: return _noiseReceptionFactor;
            case HeatmapType.AirPollution: return _airPollution;
            case HeatmapType.Danger: return _danger;
            case HeatmapType.WasteWater: return _wasteWater;
            case HeatmapType.Garbage: return _garbage;
            case HeatmapType.WasteProductionFactor: return _wasteProductionFactor;
            case HeatmapType.WaterConsumption: return _waterConsumption;
            case HeatmapType.WaterConsumptionFactor: return _waterConsumptionFactor;
            case HeatmapType.EnergyConsumption: return _energyConsumption;
            case HeatmapType.EnergyConsumptionFactor: return _energyConsumptionFactor;
            case HeatmapType.Biodiversity: return _biodiversity;
            case HeatmapType.Jobs: return _workingPlaces;
            case HeatmapType.Capacity: return _beds;
            case HeatmapType.Standing: return _standing;
            default: return 0f;
        }
    }

    public bool IsRelevantFor(HeatmapType type)
    {
        return GetDirectValue(type) != 0f;
    }

    public float GetCapacity(MotionStyle style)
    {
        switch (style)
        {
            case MotionStyle.Walking: return _walkingCapacity;
            case MotionStyle.Biking: return _bikingCapacity;
            case MotionStyle.Driving: return _drivingCapacity;
            case MotionStyle.PublicTransport: return _publicTransportCapacity;
            default: return 0f;
        }
    }

    public bool NeedsNetwork(UndergroundNetworkType networkType)
    {
        return (_neededNetworks & (1 << (int)networkType)) != 0;
    }
}
