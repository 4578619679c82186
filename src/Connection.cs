/// <summary>
/// A one-way link of the pathfinder's graph, taking _travelTime to reach _targetNode.
/// </summary>
public class Connection
{
    public Node _targetNode;
    public float _travelTime;

    public Connection(Node targetNode, float travelTime)
    {
        _targetNode = targetNode;
        _travelTime = travelTime;
    }
}
