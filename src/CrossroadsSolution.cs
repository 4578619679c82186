/*
 * Serializable data that pairs four direction flags with per-road-type tile prefabs and a
 * rotation.
 */
using System;
using UnityEngine;

[Serializable]
public struct CrossroadsSolution {
    public string _name;
    public bool _east, _north, _west, _south;
    public Tile[] _tilePrefabsPerRoadType;
    public int _rotation;
}
