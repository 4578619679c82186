/*
 * Refreshes the info panel from HeatmapManager's cached maps: tenant and bed totals, employee and
 * desk totals, the share of standing-1 apartments, and one smiley per durability. Each durability
 * value is kept so the next refresh can trigger an up or down arrow.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanel : SwissArmyKnife.Singleton<InfoPanel>
{
    public Image[] _durabilitySmileys;
    public Sprite[] _smileySprites;
    public Animator[] _arrowAnimators;

    public Text _tenantsText;
    public Text _employeesText;
    public Text _lowRentText;

    /// <summary>
    /// -1 marks "no earlier refresh", so the first call sets smileys without triggering any arrow.
    /// </summary>
    private float[] _values = new float[] { -1.0f, -1.0f, -1.0f };

    public void RefreshDisplay()
    {
        // Tenant and bed totals are scaled by the population factor and floored; employee and desk
        // totals are not scaled.
        int totalTenants = Mathf.FloorToInt(HeatmapManager.Instance.GetHeatmap(HeatmapType.Tenants).Total * Bookkeeper.Instance._populationFactor);
        int totalBeds = Mathf.FloorToInt(HeatmapManager.Instance.GetHeatmap(HeatmapType.Beds).Total * Bookkeeper.Instance._populationFactor);
        int totalEmployees = Mathf.FloorToInt(HeatmapManager.Instance.GetHeatmap(HeatmapType.Employees).Total);
        int totalDesks = Mathf.FloorToInt(HeatmapManager.Instance.GetHeatmap(HeatmapType.Desks).Total);

        _tenantsText.text = Localized.Text("#UI_TENANTS", "blue").Replace("[1]", "" + totalTenants).Replace("[2]", "" + totalBeds);
        _employeesText.text = Localized.Text("#UI_EMPLOYEES", "blue").Replace("[1]", "" + totalEmployees).Replace("[2]", "" + totalDesks);

        float totalBuildings = CountAppartments(null);
        float publicHousingBuildings = CountAppartments(1);
        // Percentage of apartment modules with standing 1, 0 when none exist: 3 of 10 gives 30;
        // below 25 the text turns red.
        int publicHousingpercent = totalBuildings > 0.0f ? Mathf.RoundToInt(100.0f * publicHousingBuildings / totalBuildings) : 0;
        _lowRentText.text = Localized.Text("#UI_PUBLIC_HOUSING", "blue").Replace("[1]", "" + publicHousingpercent);
        _lowRentText.color = publicHousingpercent < 25 ? Color.red : Color.black;

        for (int d = 0; d < 3; ++d)
        {
            HeatmapType type = d == 0 ? HeatmapType.Ecology : d == 1 ? HeatmapType.Economy : HeatmapType.Social;
            float previousValue = _values[d];
            float value = HeatmapManager.Instance.GetHeatmap(type).AverageValue;
            value *= Bookkeeper.Instance._smileyFactors[d];

            if (previousValue != -1)
            {
                if (previousValue < value) // indicator is going UP
                {
                    _arrowAnimators[d].SetTrigger("Up");
                }
                else if (previousValue > value) // indicator is going DOWN
                {
                    _arrowAnimators[d].SetTrigger("Down");
                }
            }

            // Clamping to 4.99 keeps the index 0 to 4: a value of 0.63 gives 3.15, so sprite 3.
            int smileyId = Mathf.FloorToInt(Mathf.Clamp(value * 5, 0.0f, 4.99f)); // We multiply by 5 because there are 5 smilies
            _durabilitySmileys[d].sprite = _smileySprites[smileyId];
            // Tooltip shows the scaled value as a percentage, held to 0 to 101.
            int tooltip = Mathf.Clamp(Mathf.RoundToInt(value * 100), 0, 101);
            _durabilitySmileys[d].GetComponent<SwissArmyKnife.TooltipObject>()._tooltip = tooltip +"%";
            _values[d] = value;
        }
    }

     /// <summary>
     /// Counts slot modules with at least one bed, optionally only those of the given standing.
     /// </summary>
     private int CountAppartments(int? standing)
    {
        int count = 0;
        for (int y = 0; y < District.HEIGHT; y++)
        {
            for (int x = 0; x < District.WIDTH; x++)
            {
                Block block = District.Instance._blocks[y, x];
                if (block != null && block.Construction != null)
                {
                    foreach (Module module in block.Construction.ModulesPerSlot)
                    {
                        if (module._beds > 0)
                        {
                            if (standing == null || module._standing == standing)
                            {
                                count++;
                            }
                        }
                    }
                }
            }
        }
        return count;
    }

}
