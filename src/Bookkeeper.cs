/*
 * Loads the starting budget, destruction costs, population factor and three smiley factors from
 * Settings.txt in the streaming assets folder during Awake, then tracks money spent against that
 * budget. Each settings line has the form "KEY: value". Unknown keys, lines without a colon and
 * values that fail to parse leave the field's default in place. Pay and CanPay apply the same
 * budget test, but only Pay changes the total. The TotalCost setter keeps the cost label in step
 * with the total, so Awake needs both text fields assigned before it runs.
 */
using UnityEngine;
using SwissArmyKnife;
using UnityEngine.UI;
using System.IO;

public class Bookkeeper : Singleton<Bookkeeper>
{
    private int _budget = 500;
    private int _totalCost;
    public int _buildingDestructionCost = 666;
    public int _terrainDestructionCost = 666;
    public float _populationFactor = 2f;
    /// <summary>
    /// Indexes follow the keys read in Awake: 0 is ecology, 1 economy and 2 social.
    /// </summary>
    public float[] _smileyFactors = new float[] { 1f, 1f, 1f };

    public Text _budgetText;
    public Text _costText;

    public void Awake()
    {
        // Get the settings from the configuration file
        string[] lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Settings.txt"));
        foreach (string line in lines)
        {
            // Only the first two pieces are used, so a value with a second colon is cut at it. For
            // example, "START_BUDGET: 800" gives "START_BUDGET" and " 800", and the budget becomes
            // 800.
            string[] tokens = line.Split(':');
            if (tokens.Length >= 2)
            {
                switch (tokens[0].Trim())
                {
                    case "START_BUDGET":
                        SetValue(ref _budget, tokens[1]);
                        break;
                    case "BUILDING_DESTRUCTION_COST":
                        SetValue(ref _buildingDestructionCost, tokens[1]);
                        break;
                    case "TERRAIN_DESTRUCTION_COST":
                        SetValue(ref _terrainDestructionCost, tokens[1]);
                        break;
                    case "POPULATION_FACTOR":
                        SetValue(ref _populationFactor, tokens[1]);
                        break;
                    case "SMILEY_FACTOR_ECOLOGY":
                        SetValue(ref _smileyFactors[0], tokens[1]);
                        break;
                    case "SMILEY_FACTOR_ECONOMY":
                        SetValue(ref _smileyFactors[1], tokens[1]);
                        break;
                    case "SMILEY_FACTOR_SOCIAL":
                        SetValue(ref _smileyFactors[2], tokens[1]);
                        break;
                }
            }
        }

        _budgetText.text = "" + _budget;
        // Set through the property rather than the field, so the cost label shows 0 from the
        // start.
        TotalCost = 0;
    }



    // Set the value of a variable from a string that represents an integer
    private void SetValue(ref int variable, string valueAsString)
    {
        int value;
        // If parsing fails, the variable is not touched and keeps its default.
        if (int.TryParse(valueAsString.Trim(), out value))
        {
            variable = value;
        }
    }



    // Set the value of a variable from a string that represents a real number
    private void SetValue(ref float variable, string valueAsString)
    {
        float value;
        // Parsed with the invariant culture, so the decimal separator is a dot on every machine.
        if (float.TryParse(valueAsString.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
        {
            variable = value;
        }
    }



    public int TotalCost
    {
        get { return _totalCost; }
        set { _totalCost = value; _costText.text = "" + _totalCost; }
    }

    public int RemainingBudget
    {
        get { return _budget - _totalCost; }
    }

    /// <summary>
    /// Adds the cost only when the whole total still fits in the budget. With a budget of 500 and a
    /// total of 450, Pay(60) needs 510 and returns false with nothing changed, while Pay(50)
    /// succeeds and leaves RemainingBudget at 0. A negative amount always passes the test and
    /// lowers the total.
    /// </summary>
    public bool Pay(int coins)
    {
        if (_budget >= _totalCost + coins) {
            TotalCost += coins;
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Same check as Pay, without spending anything.
    /// </summary>
    public bool CanPay(int coins)
    {
        return _budget >= _totalCost + coins;
    }
}
