using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of the pathfinder's graph: one per grid cell and motion style.
/// </summary>
public class Node
{
    public Vector3 _position;
    public float _tentativeDistance;
    public bool _isVisited;
    public bool _isValidForThisComputation;
    public List<Connection> _connections = new List<Connection>();

    public int Line { get; set; }
    public int Row { get; set; }
    public MotionStyle Style { get; set; }
    public Block Block { get; set; }

    public Node(Vector3 position)
    {
        _position = position;
    }

    public void ClearConnections()
    {
        _connections.Clear();
    }

    public void ConnectBothWays(Node other, MotionStyle style, float time)
    {
        _connections.Add(new Connection(other, time));
        other._connections.Add(new Connection(this, time));
    }
}
