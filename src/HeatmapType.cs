/// <summary>
/// Heatmap kinds with explicit numbers grouped by category: populations below 100, services from
/// 100, nuisances, consumption and ecology from 200, ways from 300, accommodation and mixity from
/// 400, durability from 500, and further counts from 1000. No member has the value 0, so
/// default(HeatmapType) names none of them.
/// </summary>
public enum HeatmapType {
    // ----- Populations -----
    Youngsters = 1,
    Families = 2,
    Elderly = 3,
    Enterprises = 4,
    Tourists = 5,

    // ----- Services -----
    Shop = 100,
    Sport = 101,
    Playground = 102,
    Culture = 103,
    School = 104,
    Parking = 105,
    Health = 106,

    // nature
    Nature = 107,

    // ----- Nuisances et Risques -----
    Noise = 200,
    AirPollution = 201,
    Garbage = 202,
    Danger = 203,
    WasteWater = 204,

    // ----- Consumption -----
    WaterConsumption = 205,
    EnergyConsumption = 206,
    
    // ----- Ecology -----
    Biodiversity = 207,
    WaterConsumptionFactor = 208,
    EnergyConsumptionFactor = 209,
    NoiseEmissionFactor = 210,
    NoiseReceptionFactor = 211,
    Esthetics = 212,
    WasteProductionFactor = 213,
    RainInWasteWater = 214,

    // ----- Ways -----
    Cars = 300,
    Bikes = 301,
    PublicTransport = 302,
    Pedestrians = 303,
    Carsharing = 304,
    Bikesharing = 305,
    Handicapped = 306,
    PublicTransportBonus = 307,

    // ----- Accomodation rates -----
    Capacity = 401,
    Occupation = 402,
    Costs = 403,
    Standing = 404,

    // ----- Mixity -----
    MixityAge = 407,
    MixitySocial = 408,
    Mixity = 409,

    // ----- Interface -----
    Jobs = 410,
    SocialHousing = 411,

    // ----- Durability -----
    Ecology = 500,
    Economy = 501,
    Social = 502,

    /// <summary>
    /// Values from 1000 up continue past the durability group without a section header of their
    /// own.
    /// </summary>
    GeneralAdvantages = 1000,
    GeneralInconvenients = 1001,

    Beds = 1002,

    /// <summary>
    /// These three are numbered 1003 to 1005, just before the combined PotentialTenants at 1006.
    /// </summary>
    PotentialTenantsLowStanding = 1003,
    PotentialTenantsMediumStanding = 1004,
    PotentialTenantsHighStanding = 1005,

    PotentialTenants = 1006,
    Tenants = 1007,
    OccupationTenants = 1008,

    // Work
    Desks = 1010,

    PotentialEmployees = 1011,
    Employees = 1012,
    OccupationEmployees = 1013,
}
