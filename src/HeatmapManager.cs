/*
 * Builds per-type heatmaps over the District grid and pushes them to each Block for display. Start
 * loads per-type parameters (factor, durability weights) from a tab-separated settings file in
 * streaming assets. GetHeatmap is the dispatcher: each type is assembled from grids read out of
 * the blocks' modules (summed direct values, multiplied factors, matching counts, bed and
 * workplace counts, Pathfinder access values) and scaled by its loaded factor. Many types request
 * other types recursively, and every result stored in the cache is reused until ClearHeatmaps
 * drops them all, so a changed district needs that call before new maps are read. The display
 * methods also switch road signs, bubbles, network overlays and the camera Grayscale effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/*
class used to manage the heatmaps
*/
public class HeatmapManager : SwissArmyKnife.Singleton<HeatmapManager>
{
    // the in-game maps are kept in memory to avoid recalculation and frequent access to the interface data
    private Dictionary<HeatmapType, Heatmap> _heatmapsByType;
    /// <summary>
    /// Filled by LoadParameters with one entry per recognised row; it stays null until that
    /// coroutine has read the file, and GetFactor and GetParametersForType index it without a null
    /// check.
    /// </summary>
    private Dictionary<HeatmapType, HeatmapParameters> _heatmapParametersByType;

    /// <summary>
    /// Shown only for the four pathfinding map types; ShowHeatmaps(false) hides it again.
    /// </summary>
    public GameObject _roadSigns;

    public void Start()
    {
        // With a local file path the coroutine never yields, so Unity runs it to the end inside
        // this call; with a URL-style path it waits for the WWW download, and the parameters are
        // missing until that finishes.
        StartCoroutine(LoadParameters());
    }

    /// <summary>
    /// Reads the settings table and keys each row by the enum value whose name equals its first
    /// field; the whole row of fields is handed to HeatmapParameters.
    /// </summary>
    private System.Collections.IEnumerator LoadParameters()
    {
        Debug.Log("---LoadParameters");
        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "SettingsIndicators.txt");
        string data = string.Empty;
        // streamingAssetsPath can be a URL on some platforms, where File.ReadAllText cannot reach
        // it, so those paths go through WWW instead.
        if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);
            yield return www;
            data = www.text;
        }
        else
        {
            data = System.IO.File.ReadAllText(filePath);
        }

        _heatmapParametersByType = new Dictionary<HeatmapType, HeatmapParameters>();
        // Lines are split on '\n' only, so a '\r' left by CRLF endings stays at the end of the
        // last field; the first field is trimmed, so name matching is unaffected.
        string[] lines = data.Split('\n');
        string[] enumNames = System.Enum.GetNames(typeof(HeatmapType));
        // GetNames and GetValues return the members in the same order, so the index found for a
        // name in enumNames selects its value in enumValues.
        HeatmapType[] enumValues = System.Enum.GetValues(typeof(HeatmapType)) as HeatmapType[];

        // Starts at 1 so the first line, treated as a header row, is never parsed.
        for (int i = 1; i < lines.Length; i++)
        {
            string[] fields = lines[i].Split('\t');
            // Rows with fewer than five tab-separated fields, such as blank lines, are skipped
            // without a warning.
            if (fields.Length >= 5)
            {
                // Array.IndexOf uses ordinal string equality, so the name must match the enum
                // member exactly, including case.
                int index = System.Array.IndexOf(enumNames, fields[0].Trim());
                if (index == -1)
                {
                    Debug.LogWarning("Unknown heatmap name " + fields[0]);
                }
                else
                {
                    // A type listed twice keeps the values of its last row.
                    _heatmapParametersByType[enumValues[index]] = new HeatmapParameters(fields);
                }
            }
        }
    }

    // TEST

    public void DisplayRandomHeatmap()
    {
        // Paints a plane wave across the grid with a random direction and phase: d = sin(a)*y +
        // cos(a)*x + phi, and the displayed value (1 + sin d) / 2 always lies in 0..1. With a = 0,
        // d = x + phi, so values repeat along x roughly every 6.28 blocks and are constant along
        // y.
        float ang0 = Random.Range(0.0f, Mathf.PI * 2.0f);
        float c0 = Mathf.Sin(ang0);
        float c1 = Mathf.Cos(ang0);

        float phi = Random.Range(0.0f, Mathf.PI * 2.0f);

        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                float d = (c0 * y + c1 * x) * 1.0f + phi;
                Block block = District.Instance._blocks[y, x];

                if (block != null)
                {
                    // Never flags a block invalid, so every non-null block shows a value.
                    block.DisplayValue01((1.0f + Mathf.Sin(d)) * 0.5f, false);
                }
            }
        }
    }

    /// <summary>
    /// Colours only blocks whose x and y are both odd (each % 2 is 1, summing to 2), e.g. (1,1),
    /// (3,1), (1,3): connected ones get the network's colour, the others black. All remaining
    /// blocks are left as they were.
    /// </summary>
    public void DisplayNetworkMap(UndergroundNetwork network)
    {
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                // Cross pattern
                if ((y % 2 + x % 2) == 2)
                {
                    Block block = District.Instance._blocks[y, x];
                    if (network.IsBlockConnected(x, y))
                    {
                        block.DisplayColor(network._color);
                    }
                    else
                    {
                        block.DisplayColor(Color.black);
                    }
                }
            }
        }

    }

    public void DisplayHeatmap(HeatmapType type)
    {
        // Overlays from any earlier map are removed first, so only the ones chosen for this type
        // remain visible.
        IngameInterface.Instance.HideALlNetworks();

        switch (type)
        {
            case HeatmapType.WasteWater:
                IngameInterface.Instance.ShowNetwork(UndergroundNetworkType.Rainwater, false, 0.3f);
                IngameInterface.Instance.ShowNetwork(UndergroundNetworkType.UsedWater, false, 0.5f);
                break;
        }

        // Costs is answered before GetHeatmap, so it never reaches the dispatcher's default case;
        // it also returns before the road signs, bubbles and grayscale are set here.
        if (type == HeatmapType.Costs)
        {
            DisplayCostMap();
            return;
        }
        // Clears cash labels a previous Costs display may have left on the blocks.
        HideCostMap();

        // May compute and cache this type together with every type it depends on, or return the
        // cached map unchanged.
        Heatmap map = GetHeatmap(type);

        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    // Each block gets its value and its invalid flag; blocks flagged invalid, such
                    // as those in the social housing map, are shown by Block's own rule.
                    block.DisplayValue01(map.Value(y, x), map.IsInvalid(y, x));
                }
            }
        }

        _roadSigns.SetActive(IsPathfindingMap(type));

        District.Instance.DisplayBubblesFor(type);

        // Grayscale stays on until ShowHeatmaps(false) or DisplayCostMap turns it off.
        Camera.main.GetComponent<Grayscale>().enabled = true;
    }

    private void DisplayCostMap()
    {
        // Must come before DisplayCash: ShowHeatmaps(false) also calls HideCostMap, so the reverse
        // order would hide the labels just shown. It also hides road signs and bubbles and
        // disables grayscale.
        ShowHeatmaps(false);
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    block.DisplayCash();
                }
            }
        }
    }

    /// <summary>
    /// Counterpart of DisplayCostMap: removes cash labels from every non-null block.
    /// </summary>
    private void HideCostMap()
    {
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    block.HideCash();
                }
            }
        }
    }

    /// <summary>
    /// Smear radii used for module effects: Neighbourhood range spreads with 3.5, District range
    /// with 6.0, and several derived maps reuse the neighbourhood radius.
    /// </summary>
    private const float NEIGHBOURHOOD_SMEAR_RADIUS = 3.5f;
    private const float DISTRICT_SMEAR_RADIUS = 6.0f;

    public void ToggleColorblindMode(bool on)
    {
        // The static flag is set before Block is notified, so the callback already sees the new
        // mode.
        IngameInterface.ColorBlindMode = on;
        Block.OnColorblindModChanged();
    }

#region HEATMAPS COMPUTING
    /// <summary>
    /// Dictionary indexing throws KeyNotFoundException when the type has no row in the settings
    /// table.
    /// </summary>
    public float GetFactor(HeatmapType type)
    {
        return _heatmapParametersByType[type]._factor;
    }
#endregion

#region HEATMAP MANAGING
    public void ClearHeatmaps()
    {
        // Drops every cached map at once; the next GetHeatmap rebuilds the dictionary and
        // recomputes the requested type and all types it depends on.
        _heatmapsByType = null;
    }

    /// <summary>
    /// Turns the heatmap layer of every block on or off; turning it off also clears road signs,
    /// cash labels and bubbles, and grayscale always follows the flag.
    /// </summary>
    public void ShowHeatmaps(bool show)
    {
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    block.ShowHeatmap(show);
                }
            }
        }

        if (!show)
        {
            _roadSigns.SetActive(false);
            HideCostMap();
            District.Instance.HideBubbles();
        }

        Camera.main.GetComponent<Grayscale>().enabled = show;
    }

    /// <summary>
    /// Types whose maps come from GetAccessMap; DisplayHeatmap shows road signs only for these.
    /// </summary>
    public bool IsPathfindingMap(HeatmapType type)
    {
        switch (type)
        {
            case HeatmapType.Cars:
            case HeatmapType.Bikes:
            case HeatmapType.PublicTransport:
            case HeatmapType.Pedestrians:
                return true;
        }

        return false;
    } 

    public HeatmapParameters GetParametersForType(HeatmapType type)
    {
        // Only logs; the indexer below still throws for a missing type, so the warning names the
        // type just before that exception.
        if (!_heatmapParametersByType.ContainsKey(type))
        {
            Debug.LogWarning("Type " + type + " missing in table.");
        }

        return _heatmapParametersByType[type];
    }

    /// <summary>
    /// Returns the cached map or computes it through the switch below; recursive requests for
    /// dependencies cache those too, so one call can fill many entries. Maps are clamped unless the
    /// case turns clamp off; the count-based tenant, bed, desk and employee maps keep their raw
    /// totals so sums and minimums stay in real units.
    /// </summary>
    public Heatmap GetHeatmap(HeatmapType type)
    {
        if (_heatmapsByType == null)
        {
            _heatmapsByType = new Dictionary<HeatmapType, Heatmap>();
        }

        if (_heatmapsByType.ContainsKey(type))
        {
            return _heatmapsByType[type];
        }

        Heatmap result = null;
        Heatmap a = null;
        Heatmap b = null;
        Heatmap c = null;

        // Cleared by the cases that hold counts or sums rather than scores.
        bool clamp = true;
        
        switch (type)
        {
            // Actors
            case HeatmapType.Youngsters:
            case HeatmapType.Families:
            case HeatmapType.Enterprises:
            case HeatmapType.Tourists:
                // Actor maps combine modules' effects at all three service ranges, then scale by
                // the loaded factor.
                result = GetAreaMap_ServiceRange(type) * GetFactor(type);
                break;
            //  for elderly handicapped have a lighter weight to not discourage them
            case HeatmapType.Elderly:
                // The Handicapped map is added to a map of ones, so the elderly map is raised
                // where that map is high: a block with Handicapped 0.5 multiplies the elderly area
                // map by 1.5 there.
                a = Heatmap.One + GetHeatmap(HeatmapType.Handicapped);
                result = a * GetAreaMap_ServiceRange(type) * GetFactor(type);
                break;
            //  Wealth
            case HeatmapType.Esthetics:
            case HeatmapType.Sport:
            case HeatmapType.Playground:
            case HeatmapType.Culture:
            case HeatmapType.Parking:
            case HeatmapType.Nature:
            case HeatmapType.Carsharing:
            case HeatmapType.Bikesharing:
                result = GetAreaMap_ServiceRange(type) * GetFactor(type);
                break;
            case HeatmapType.WasteProductionFactor:
                // This factor type is built multiplicatively, and Garbage uses the cached result
                // as a per-block multiplier.
                result = GetMultiplicatorMap_ServiceRange(type) * GetFactor(type);
                break;
            // Needs
            case HeatmapType.Shop:
            case HeatmapType.School:
            case HeatmapType.Health:
                result = GetAreaMap_ServiceRange(type) * GetFactor(type);
                break;
            case HeatmapType.Handicapped:
                result = GetSignatureMap(type) * GetFactor(type);
                break;
            //  Matching
            // noise is reduced by presence of building, increased by missing floor 
            case HeatmapType.Noise:
                result = GetSignatureMap(type) * GetFactor(type);
                // Emission factors are applied before smearing so they change how far noise
                // spreads, while reception factors are applied after smearing at the receiving
                // block.
                result *= GetMultiplicatorMap(HeatmapType.NoiseEmissionFactor);
                result.Smear(NEIGHBOURHOOD_SMEAR_RADIUS);
                result *= GetMultiplicatorMap(HeatmapType.NoiseReceptionFactor);

                // Inverted like the other nuisance maps here (AirPollution, Danger, WasteWater,
                // Garbage, the consumption maps), so these maps are read the other way round from
                // the raw nuisance.
                result = result.Inverted();
                break;
            case HeatmapType.AirPollution:
            case HeatmapType.Danger:

                // All modules regardless of service range, smeared at neighbourhood radius,
                // scaled, then inverted.
                result = GetFactor(type) * GetAreaMap_StandardRange(type);
                result = result.Inverted();
                break;

            case HeatmapType.RainInWasteWater:
                // GetNetworkConnectionMap gives 1 for blocks connected to the Rainwater network
                // and 0 for the rest; the inverted map is scaled by the factor.
                result = GetFactor(type) * GetNetworkConnectionMap(UndergroundNetworkType.Rainwater).Inverted();
                break;
            case HeatmapType.WasteWater:
                a = GetFactor(type) * GetSignatureMap(type);
                // Recursion computes and caches RainInWasteWater first, so it is clamped before
                // being added here.
                b = GetHeatmap(HeatmapType.RainInWasteWater);
                result = (a + b).Inverted();
                break;
            case HeatmapType.Garbage:
                result = (GetFactor(type) * GetSignatureMap(type) * GetHeatmap(HeatmapType.WasteProductionFactor)).Inverted();
                break;
            case HeatmapType.Jobs:
                result = GetSignatureMap(type);
                result.Smear(NEIGHBOURHOOD_SMEAR_RADIUS);
                return GetFactor(type) * result;
            case HeatmapType.Capacity:
                result = (GetSignatureMap(type) * GetFactor(type));
                break;
            case HeatmapType.WaterConsumption:
                // The consumption factor map comes from GetHeatmap, so it is already scaled by its
                // own factor and clamped before the multiplication.
                result = (GetSignatureMap(type) * GetHeatmap(HeatmapType.WaterConsumptionFactor) * GetFactor(type)).Inverted();
                break;
            case HeatmapType.EnergyConsumption:
                result = (GetSignatureMap(type) * GetHeatmap(HeatmapType.EnergyConsumptionFactor) * GetFactor(type)).Inverted();

                break;
            case HeatmapType.Biodiversity:
                result = GetFactor(type) * GetAreaMap_StandardRange(type);
                break;
            case HeatmapType.WaterConsumptionFactor:
            case HeatmapType.EnergyConsumptionFactor:
            case HeatmapType.NoiseEmissionFactor:
            case HeatmapType.NoiseReceptionFactor:
                // Factor maps start from one per block and multiply in module values, so a block
                // without relevant modules keeps a neutral 1.
                result = GetMultiplicatorMap(type) * GetFactor(type);
                break;
            // Access
            case HeatmapType.PublicTransportBonus:
                result = GetAreaMap_ServiceRange(type) * GetFactor(type);
                break;
            case HeatmapType.Cars:
                // Each access case runs the pathfinder for its motion style whenever the map is
                // not cached.
                result = GetAccessMap(MotionStyle.Driving) * GetFactor(type);
                break;
            case HeatmapType.Bikes:
                result = GetAccessMap(MotionStyle.Biking) * GetFactor(type);
                break;
            case HeatmapType.PublicTransport:
                // The bonus map is computed through GetHeatmap, so it is clamped on its own before
                // being added, and the sum is clamped again.
                result = GetAccessMap(MotionStyle.PublicTransport) * GetFactor(type) + GetHeatmap(HeatmapType.PublicTransportBonus);
                break;
            case HeatmapType.Pedestrians:
                result = GetAccessMap(MotionStyle.Walking) * GetFactor(type) ;
                break;
            // Mixity
            case HeatmapType.MixityAge:
                 // Uses raw smeared signature maps of the actor types rather than their GetHeatmap
                 // results, so no actor factor is applied; each is clamped before
                 // Heatmap.Intermixture combines the three.
                 a = GetAreaMap_StandardRange(HeatmapType.Youngsters).Clamped();
                 b = GetAreaMap_StandardRange(HeatmapType.Families).Clamped();
                 c = GetAreaMap_StandardRange(HeatmapType.Elderly).Clamped();
                result = GetFactor(type) * Heatmap.Intermixture(new [] { a, b, c });
                break;
            //  Mixity Social: standing for 3 classes
            case HeatmapType.MixitySocial:
                // heatmap of tiles weighted by number of buildings with standing 1
                a = GetMatchValueMap(HeatmapType.Standing, 1).Smeared(NEIGHBOURHOOD_SMEAR_RADIUS).Clamped();
                // heatmap of tiles weighted by number of buildings with standing 2
                 b = GetMatchValueMap(HeatmapType.Standing, 2).Smeared(NEIGHBOURHOOD_SMEAR_RADIUS).Clamped();
                // heatmap of tiles weighted by number of buildings with standing 3
                 c = GetMatchValueMap(HeatmapType.Standing, 3).Smeared(NEIGHBOURHOOD_SMEAR_RADIUS).Clamped();
                // The three grids count, per block, modules whose Standing value is exactly 1, 2
                // or 3, spread to neighbours and clamped before mixing.
                result = GetFactor(type) * Heatmap.Intermixture(new [] { a, b, c });
                break;
            //  mixity is average of age and social mixes
            case HeatmapType.Mixity:
                // Both inputs are cached scores, so Mixity costs nothing extra once they exist.
                result = GetFactor(type) * Heatmap.Average(new [] { GetHeatmap(HeatmapType.MixityAge), GetHeatmap(HeatmapType.MixitySocial) });
                break;
            case HeatmapType.SocialHousing:
                result = GetFactor(type) * GetSocialHousingMap();
                break;
            // General Durabilities
            case HeatmapType.Ecology:
                // Each durability map requests the GetHeatmap result of every type with a nonzero
                // weight, so the first one fills most of the cache.
                result = GetFactor(type) * GetDurabilityMap(Durability.Ecology);
                break;
            case HeatmapType.Economy:
                result = GetFactor(type) * GetDurabilityMap(Durability.Economy);
                break;
            case HeatmapType.Social:
                result = GetFactor(type) * GetDurabilityMap(Durability.Social);
                break;
            // Tenants Occupation
            case HeatmapType.GeneralAdvantages:
                result = GetFactor(type) * Heatmap.Average(new[] { GetHeatmap(HeatmapType.Youngsters), GetHeatmap(HeatmapType.Families), GetHeatmap(HeatmapType.Elderly) } );
                break;
            case HeatmapType.GeneralInconvenients:
                result = GetFactor(type) * Heatmap.Average(new[] { GetHeatmap(HeatmapType.AirPollution), GetHeatmap(HeatmapType.Noise) } );
                break;
            case HeatmapType.Beds:
                // Raw bed counts over all standings, unclamped, so its Total is a real number of
                // beds.
                result = GetCapacityMap();
                clamp = false;
                break;
            case HeatmapType.PotentialTenantsLowStanding:
                // Low and medium standing use the same inputs and differ only by the factor loaded
                // for each type.
                result = GetFactor(type) * Heatmap.Average(new[] { GetHeatmap(HeatmapType.GeneralAdvantages), GetHeatmap(HeatmapType.GeneralInconvenients)});
                clamp = false;
                break;
            case HeatmapType.PotentialTenantsMediumStanding:
                result = GetFactor(type) * Heatmap.Average(new[] { GetHeatmap(HeatmapType.GeneralAdvantages), GetHeatmap(HeatmapType.GeneralInconvenients)});
                clamp = false;
                break;
            case HeatmapType.PotentialTenantsHighStanding:
                // High standing adds the Esthetics map to the average.
                result = GetFactor(type) * Heatmap.Average(new[] { GetHeatmap(HeatmapType.GeneralAdvantages), GetHeatmap(HeatmapType.GeneralInconvenients), GetHeatmap(HeatmapType.Esthetics)});
                clamp = false;
                break;
            case HeatmapType.PotentialTenants:
                // Sum of the three unclamped potential maps.
                result = GetHeatmap(HeatmapType.PotentialTenantsLowStanding) + GetHeatmap(HeatmapType.PotentialTenantsMediumStanding) + GetHeatmap(HeatmapType.PotentialTenantsHighStanding);
                clamp = false;
                break;
            case HeatmapType.Tenants:
                // Each standing is capped by beds of that standing: with 3 potential low-standing
                // tenants and 2 standing-1 beds on a block, low is 2 there.
                Heatmap low =       Heatmap.Min(GetHeatmap(HeatmapType.PotentialTenantsLowStanding),        GetCapacityMap(1));
                Heatmap medium =    Heatmap.Min(GetHeatmap(HeatmapType.PotentialTenantsMediumStanding),     GetCapacityMap(2));
                Heatmap high =      Heatmap.Min(GetHeatmap(HeatmapType.PotentialTenantsHighStanding),       GetCapacityMap(3));
                result = low + medium + high;
                clamp = false;
                break;
            case HeatmapType.Desks:
// should have desk specific heatmap but it is not relevant here
                result = GetWorkPlacesMap();
                clamp = false;
                break;
            case HeatmapType.PotentialEmployees:
                // Scaled from the Enterprises map alone.
                result= GetFactor(type) * Heatmap.Average(new [] { GetHeatmap(HeatmapType.Enterprises) });
                clamp = false;
                break;
            case HeatmapType.Employees:
                // Employees are capped by desks: 5 potential employees and 3 desks give 3.
                result = Heatmap.Min(GetHeatmap(HeatmapType.PotentialEmployees), GetHeatmap(HeatmapType.Desks));
                clamp = false;
                break;
            case HeatmapType.OccupationTenants:
                // Occupation maps divide cached counts by cached capacities and are clamped again.
                result = Heatmap.OccupationRatio(GetHeatmap(HeatmapType.Tenants), GetHeatmap(HeatmapType.Beds));
                break;
            case HeatmapType.OccupationEmployees:
                result = Heatmap.OccupationRatio(GetHeatmap(HeatmapType.PotentialEmployees), GetHeatmap(HeatmapType.Desks));
                break;
            case HeatmapType.Occupation:
                // Combines people and places before dividing, so a block's ratio weighs tenants
                // and employees by their counts.
                a = GetHeatmap(HeatmapType.Tenants) + GetHeatmap(HeatmapType.Employees);
                b = GetHeatmap(HeatmapType.Beds) + GetHeatmap(HeatmapType.Desks);
                result = Heatmap.OccupationRatio(a, b);
                break;
            default:
                // An unhandled type yields an empty map that is still cached, so the warning
                // repeats only after ClearHeatmaps.
                result = new Heatmap();
                Debug.LogWarning("Heatmap type " + type + " not managed");
                break;
        }
        if (clamp)
        {
            result.Clamp();
        }

        // Stored after clamping, so later requests get the clamped map.
        _heatmapsByType[type] = result;

        return result;
    }

    /// <summary>
    /// Splits module effects by service range: ThisBlock stays on its block, Neighbourhood spreads
    /// with radius 3.5 and District with 6.0, and the three grids are summed.
    /// </summary>
    private Heatmap GetAreaMap_ServiceRange(HeatmapType type)
    {
        Heatmap a = GetSignatureMap(type, EffectRange.ThisBlock);
        Heatmap b = GetSignatureMap(type, EffectRange.Neighbourhood);
        b.Smear(NEIGHBOURHOOD_SMEAR_RADIUS);
        Heatmap c = GetSignatureMap(type, EffectRange.District);
        c.Smear(DISTRICT_SMEAR_RADIUS);
        return a + b + c;
    }

    /// <summary>
    /// Same as GetAreaMap_ServiceRange except that each range grid is multiplied by weightMap
    /// before smearing, so weights act at the source blocks.
    /// </summary>
    private Heatmap GetAreaMap_ServiceRange_Weightmap(HeatmapType type, Heatmap weightMap)
    {
        Heatmap a = GetSignatureMap(type, EffectRange.ThisBlock) * weightMap;
        Heatmap b = GetSignatureMap(type, EffectRange.Neighbourhood) * weightMap;
        b.Smear(NEIGHBOURHOOD_SMEAR_RADIUS);
        Heatmap c = GetSignatureMap(type, EffectRange.District) * weightMap;
        c.Smear(DISTRICT_SMEAR_RADIUS);
        return a + b + c;
    }

    /// <summary>
    /// Multiplicative counterpart: range grids start at one, are spread with SmearDown, and are
    /// combined by product instead of sum.
    /// </summary>
    private Heatmap GetMultiplicatorMap_ServiceRange(HeatmapType type)
    {
        Heatmap a = GetMultiplicatorMap(type, EffectRange.ThisBlock);
        Heatmap b = GetMultiplicatorMap(type, EffectRange.Neighbourhood);
        b.SmearDown(NEIGHBOURHOOD_SMEAR_RADIUS);
        Heatmap c = GetMultiplicatorMap(type, EffectRange.District);
        c.SmearDown(DISTRICT_SMEAR_RADIUS);
        return a * b * c;
    }

    /// <summary>
    /// Each range grid is multiplied by filterMap before smearing, as in the weighted variant.
    /// </summary>
    private Heatmap GetAreaMap_ServiceRangeFiltered(HeatmapType type, Heatmap filterMap)
    {
        Heatmap a = GetSignatureMap(type, EffectRange.ThisBlock) * filterMap;
        Heatmap b = GetSignatureMap(type, EffectRange.Neighbourhood) * filterMap;
        b.Smear(NEIGHBOURHOOD_SMEAR_RADIUS);
        Heatmap c = GetSignatureMap(type, EffectRange.District) * filterMap;
        c.Smear(DISTRICT_SMEAR_RADIUS);
        return a + b + c;
    }

    /// <summary>
    /// Takes modules of every service range and smears them all at neighbourhood radius.
    /// </summary>
    private Heatmap GetAreaMap_StandardRange(HeatmapType type)
    {
        Heatmap a = GetSignatureMap(type);
        a.Smear(NEIGHBOURHOOD_SMEAR_RADIUS);
        return a;
    }

    /// <summary>
    /// Sums, per block, the direct value each module and bonus of the construction reports for the
    /// type; a null range takes every module, otherwise only modules with that service range. Null
    /// blocks and empty lots get nothing added.
    /// </summary>
    private Heatmap GetSignatureMap(HeatmapType type, EffectRange? range = null)
    {
        Heatmap result = new Heatmap();
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    if (block.Construction != null)
                    {
                        foreach (Module module in block.Construction.ModulesAndBoni)
                        {
                            if (range == null || range.Value == module._serviceRange)
                            {
                                float value = module.GetDirectValue(type);
                                if (value != 0.0f)
                                {
                                    result.AddValue(value, y, x);
                                }
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Counts, per block, the slot modules (bonuses excluded) whose value for the type equals
    /// valueToMatch exactly: modules with standings 1, 1 and 3 give 2 when matching 1.
    /// </summary>
    private Heatmap GetMatchValueMap(HeatmapType type, int valueToMatch)
    {
        Heatmap result = new Heatmap();
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    if (block.Construction != null)
                    {
                        foreach (Module module in block.Construction.ModulesPerSlot)
                        {
                            float value = module.GetDirectValue(type);
                            if (value == valueToMatch)
                            {
                                result.AddValue(1.0f, y, x);
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Multiplies module values into a map of ones; values of 1 and 0 are skipped, so a module
    /// reporting 0 leaves the block unchanged rather than zeroing it. Values 0.5 and 2 on one block
    /// give 1.0, and 0.5 alone gives 0.5.
    /// </summary>
    private Heatmap GetMultiplicatorMap(HeatmapType type, EffectRange? range = null)
    {
        Heatmap result = Heatmap.One;
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    if (block.Construction != null)
                    {
                        foreach (Module module in block.Construction.ModulesAndBoni)
                        {
                            if (range == null || range.Value == module._serviceRange)
                            {
                                float value = module.GetDirectValue(type);
                                if (value != 1.0f && value != 0.0f)
                                {
                                    result.MultiplyValue(value, y, x);
                                }
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    private Heatmap GetAccessMap(MotionStyle motionStyle)
    {
        // Must run first so every block's accessibility values are current for this motion style
        // before they are copied.
        Pathfinder.Instance.ComputeAccess(motionStyle);
        Heatmap result = Heatmap.One;
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    // Indexed by the motion style's integer value; null blocks keep the 1 from
                    // Heatmap.One.
                    result.SetValue(block.AccessibilityPerMostionStyle[(int)motionStyle], y, x);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Weighted mean of all other types' maps, weighted by this durability's column of the settings
    /// table. A negative weight adds the inverted map with weight |w|: weights 2 on A and -1 on B
    /// give (2A + inverted B) / 3. The three durability types are skipped so the map never requests
    /// itself.
    /// </summary>
    private Heatmap GetDurabilityMap(Durability durability)
    {
        Heatmap result = Heatmap.Zero;
        float weights = 0.0f;
        HeatmapType[] values = System.Enum.GetValues(typeof(HeatmapType)) as HeatmapType[];
        // for all heatmap types
        foreach (HeatmapType type in values)
        {
            // computing global durability don't mind about the global durability heatmaps
            if (type != HeatmapType.Ecology && type != HeatmapType.Economy && type != HeatmapType.Social)
            {
                // take into account the weights of the heatmap types for the durability indicator
                float weight = GetParametersForType(type)._weightsDurabilities[(int)durability];
                if (weight > 0.0f)
                {
                    weights += weight;
                    result += weight * GetHeatmap(type);
                }
                else if (weight < 0.0f)
                {
                    weights += (-weight);
                    result += (-weight) * GetHeatmap(type).Inverted();
                }
            }
        }

        // With no nonzero weights the result stays Heatmap.Zero rather than dividing by zero.
        if (weights != 0.0f)
        {
            result *= (1.0f / weights);
        }

        return result;
    }

    /// <summary>
    /// Sums _beds of slot modules per block; a standing limits the sum to modules of that standing,
    /// null counts all.
    /// </summary>
    private Heatmap GetCapacityMap(int? standing= null)
    {
        Heatmap result = Heatmap.Zero;
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    if (block.Construction != null)
                    {
                        foreach (Module module in block.Construction.ModulesPerSlot)
                        {
                            if (standing == null || module._standing == standing)
                            {
                                result.AddValue(module._beds,
                                                      y,
                                                      x);
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Sums _workingPlaces of every slot module per block, regardless of standing.
    /// </summary>
    private Heatmap GetWorkPlacesMap()
    {
        Heatmap result = Heatmap.Zero;
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    if (block.Construction != null)
                    {
                        foreach (Module module in block.Construction.ModulesPerSlot)
                        {
                            result.AddValue(  module._workingPlaces,
                                                    y,
                                                    x);
                        }
                    }
                }
            }
        }
        return result;

    }

    /// <summary>
    /// Per built block, the share of modules with standing 1 among those with standing 1 to 3:
    /// standings 1, 2, 3, 1 give 2/4 = 0.5. Built blocks with none of these are marked invalid;
    /// null blocks and empty lots keep 1.
    /// </summary>
    private Heatmap GetSocialHousingMap()
    {
        Heatmap result = Heatmap.One;
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null)
                {
                    if (block.Construction != null)
                    {
                        int total = 0;
                        int socialStanding = 0;
                        foreach (Module module in block.Construction.ModulesPerSlot)
                        {
                            switch (module._standing)
                            {
                                case 1:
                                    total++;
                                    socialStanding++;
                                    break;
                                case 2:
                                case 3:
                                    total++;
                                    break;
                            }
                        }

                        if (total > 0)
                        {
                            result.SetValue((float)socialStanding / total, y, x);
                        }
                        else
                        {
                            result.SetInvalid(y, x, true);
                        }
                    }
                }
            }
        }

        return result;
    }

    private Heatmap GetNetworkConnectionMap(UndergroundNetworkType networkType)
    {
        Heatmap result = Heatmap.One;
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                // Every cell is set, null blocks included; note IsBlockConnected takes (x, y)
                // while SetValue takes (y, x).
                bool isConnected = District.Instance._undergroundnetworksbyType[(int)networkType].IsBlockConnected(x, y);
                result.SetValue(isConnected ? 1.0f : 0.0f, y, x);
            }
        }
        return result;
    }
}
#endregion
