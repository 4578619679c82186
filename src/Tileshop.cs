/*
 * Builds lookup tables of modules, constructions and tiles when the singleton awakes. It then
 * loads per-module tuning values from a tab-separated file in streaming assets into the modules'
 * public fields by reflection. Modules are keyed by their id, constructions by object name and
 * tiles by their Construction id. The getters return null for unknown keys. GetSolutionFor picks a
 * crossroads tile and rotation from the road types on four sides.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using SwissArmyKnife;
using UnityEngine;

public class Tileshop : Singleton<Tileshop>
{
    public Tile[] _tilePrefabs;
    public CrossroadsSolution[] _crossroadsSolutions;
    public Construction[] _buildingPrefabs;
    public Construction _emptyTerrainPrefab;
    public Tile _emptyTerrainPrefabTile;

    public Construction[] _roadPrefabs;

    Dictionary<string, Module> _modulesByID;
    Dictionary<string, Construction> _constructionsByID;
    Dictionary<string, Tile> _tilesByID;

    public override void AwakeSingleton()
    {
        Debug.Log("Initializing modules");
        _modulesByID = new Dictionary<string, Module>();
        foreach (Module module in this.transform.GetComponentsInChildren<Module>())
        {
            // A duplicate id keeps the first module found and only logs a warning.
            if (_modulesByID.ContainsKey(module._id))
                Debug.LogWarning("Double ID " + module._id);
            else
                _modulesByID.Add(module._id, module);
        }

        _constructionsByID = new Dictionary<string, Construction>();
        _tilesByID = new Dictionary<string, Tile>();

        for (int i = 0; i < _tilePrefabs.Length; ++i)
        {
            Tile tile = _tilePrefabs[i];
            // The indexer overwrites, so a later prefab with the same Construction id replaces an
            // earlier one; each tile prefab needs a Construction component.
            _tilesByID[tile.GetComponent<Construction>()._id] = tile;
        }
        for (int i = 0; i < _buildingPrefabs.Length; ++i)
        {
            Construction construction = _buildingPrefabs[i];
            // Add throws on a repeated key, so names must differ across all building and road
            // prefabs; the building's tile goes under its _id instead.
            _constructionsByID.Add(construction.name, construction);
            _tilesByID[construction._id] = construction.GetComponent<Tile>();
        }

        for (int i = 0; i < _roadPrefabs.Length; ++i)
        {
            Construction construction = _roadPrefabs[i];
            _constructionsByID.Add(construction.name, construction);
        }

        _emptyTerrainPrefabTile = _emptyTerrainPrefab.GetComponent<Tile>();

        // This runs after the module table is filled, which LoadParameters needs; on a plain file
        // path the coroutine never yields, so the values are set before AwakeSingleton returns.
        StartCoroutine(LoadParameters());
    }

    public Module GetModule(string key)
    {
        Module module = null;
        _modulesByID.TryGetValue(key, out module);
        return module;
    }

    public Construction GetConstruction(string key)
    {
        Construction construction = null;
        _constructionsByID.TryGetValue(key, out construction);
        return construction;
    }

    public Tile GetTile(string key)
    {
        Tile tile = null;
        _tilesByID.TryGetValue(key, out tile);
        return tile;
    }

    IEnumerator LoadParameters()
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, "SettingsModules.txt");

        string data = string.Empty;

        // A path with a URL scheme is fetched through WWW over one or more frames; a plain path is
        // read from disk at once.
        if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);
            yield return www;
            data = www.text;
        }
        else
            data = File.ReadAllText(filePath);

        // Split data in lines and fields
        string[] lines = data.Split('\n');

        // The second line holds the variable names; a Windows line end is dropped from the last.
        string[] variableNames = lines[1].TrimEnd('\r').Split('\t');

        // Skip the first two lines, start at the 3rd one
        for (int i = 2; i < lines.Length; ++i)
        {
            string[] fields = lines[i].Split('\t');
            if (fields.Length < variableNames.Length) continue;

            string id = fields[1];
            if (id == string.Empty) continue; // Test for an empty line in the file

            if (!_modulesByID.ContainsKey(id))
            {
                Debug.LogWarning("Unknown ID " + id);
                continue;
            }

            Module module = _modulesByID[id];

            // Third field and more
            for (int j = 2; j < variableNames.Length; ++j)
            {
                string variableName = variableNames[j];
                string content = fields[j].Replace(',', '.');

                // If a field is left empty, we fill it automatically
                if (content == string.Empty)
                    content = variableName.Contains("Factor") ? "1" : "0"; // No multiplier applied

                // Decimal commas were turned into points, so "1,5" parses as 1.5. An empty cell
                // becomes 1 for columns whose name contains Factor and 0 otherwise. Text that
                // fails to parse leaves the field unchanged, and NumberStyles.Float accepts
                // trailing whitespace such as a leftover carriage return.
                float number;
                if (float.TryParse(content, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    // The column header must match a public field of Module exactly; an unknown
                    // name skips only that column.
                    FieldInfo fi = typeof(Module).GetField(variableName);

                    if (fi == null)
                    {
                        Debug.LogWarning("Couldn't get info for field " + variableName);
                        continue;
                    }

                    // The number is converted to the field's type: int truncates toward zero, so
                    // 2.7 gives 2; EffectRange takes the truncated integer as its enum value; bool
                    // is true for any nonzero value.
                    if (fi.FieldType == typeof(int)) fi.SetValue(module, (int)number);
                    else if (fi.FieldType == typeof(float)) fi.SetValue(module, number);
                    else if (fi.FieldType == typeof(EffectRange)) fi.SetValue(module, (EffectRange)(int)number);
                    else if (fi.FieldType == typeof(bool)) fi.SetValue(module, number != 0);
                    else
                        Debug.LogWarning("Field " + variableName + " has unhandled type " + fi.FieldType);
                }
            }
        }
    }

    public Module ModulePrototypeFor(Module modulePrefab)
    {
        // Unlike GetModule, the indexer throws KeyNotFoundException when the id is not registered.
        return _modulesByID[modulePrefab._id];
    }

    public bool GetSolutionFor(RoadType typeEast, RoadType typeWest, RoadType typeNorth, RoadType typeSouth, out Tile prototype, out int rotation)
    {
        // We evaluate the bitmask to retrieve the crossroads config
        int bitmask = 0; 
        RoadType parent = RoadType.None;
        // Each present side adds its bit: east 1, north 2, west 4, south 8, so east plus south
        // gives 9. parent keeps the largest integer value among None and the present road types.
        if (typeEast != RoadType.None) { bitmask += 1;  parent = (RoadType)Mathf.Max((int)parent, (int)typeEast); }
        if (typeNorth != RoadType.None) { bitmask += 2; parent = (RoadType)Mathf.Max((int)parent, (int)typeNorth);  }
        if (typeWest != RoadType.None) { bitmask += 4; parent = (RoadType)Mathf.Max((int)parent, (int)typeWest); }
        if (typeSouth != RoadType.None) { bitmask += 8; parent = (RoadType)Mathf.Max((int)parent, (int)typeSouth); }

        if (parent == RoadType.None)
        {
            prototype = null;
            rotation = 0;
            return false;
        }

        // The solutions are indexed by bitmask and their tiles by road type value; a null tile
        // slot makes the method return false.
        CrossroadsSolution solution = _crossroadsSolutions[bitmask];
        prototype = solution._tilePrefabsPerRoadType[(int)parent];
        rotation = solution._rotation;

        return prototype != null;
    }
}
