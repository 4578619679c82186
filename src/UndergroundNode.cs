/*
 * A grid node that holds its reached flag and the connections attached to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UndergroundNode : MonoBehaviour {
    public bool _connected;
    public List<UndergroundConnection> _connections = new List<UndergroundConnection>();
}
