/*
 * Builds and tracks one underground network laid over a district grid of District.LINES by
 * District.ROWS cells. The cells are stored flat at index line + row * LINES. A cell with both
 * coordinates even holds a node, a cell with exactly one odd coordinate holds a connection, and a
 * cell with both odd is a block. The arrays are created lazily by
 * InitializeConnectionsIfNecessary, which each public query and edit calls first. Every edit that
 * changes connections ends in UpdateConnectedBlocks. That method floods outward from the node
 * under the entry arrow through active connections, then marks the blocks beside every connection
 * it reached.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UndergroundNetwork : MonoBehaviour {
    public UndergroundNetworkType _type;
    /// <summary>
    /// Sized LINES * ROWS but filled only at connection cells; node and block slots stay null,
    /// which is why the lookups check for null.
    /// </summary>
    public UndergroundConnection [] _connections;
    public UndergroundNode [] _nodes;
    /// <summary>
    /// Indexed like the other arrays; only UpdateConnectedBlocks sets these flags, so they reflect
    /// the state at its last run.
    /// </summary>
    public bool [] _connectedBlocks;
    public UndergroundConnection _connectionPrefab;
    public UndergroundNode _nodePrefab;
    public Color _color = Color.green;
    public int _modificationCostPerSegment = 3;
    /// <summary>
    /// The district converts its local position to grid coordinates, which pick the node the
    /// connectivity flood starts from; it must sit on a node cell.
    /// </summary>
    public GameObject _entryOrExitArrow;

    /// <summary>
    /// Allocates all three arrays afresh, creates a node at every even-even cell, then a connection
    /// at every mixed cell. Nodes come first because each connection links to its two neighbouring
    /// nodes as soon as it is made.
    /// </summary>
    private void InitializeConnections() {
        District district = GetComponentInParent<District>();

        _connections = new UndergroundConnection [District.LINES * District.ROWS];
        _connectedBlocks = new bool [District.LINES * District.ROWS];
        _nodes = new UndergroundNode [District.LINES * District.ROWS];

        for(int row = 0; row < District.ROWS; row++)
            for(int line = 0; line < District.LINES; line++)
                if((line % 2) + (row % 2) == 0) { // Interpretation : it's a node
                    var node = Instantiate<UndergroundNode>(_nodePrefab);
                    node.transform.SetParent(transform);
                    node.transform.position = district.GridPosition(line, row);
                    node.name = "Node [" + line + ", " + row + "]";
                    _nodes[line + (row * District.LINES)] = node;
                }

        for(int row = 0; row < District.ROWS; row++)
            for(int line = 0; line < District.LINES; line++)
                if((line % 2) + (row % 2) == 1) { // Interpretation : it's a connection
                    var connection = Instantiate<UndergroundConnection>(_connectionPrefab);
                    connection.transform.SetParent(transform);
                    connection.transform.position = district.GridPosition(line, row);
                    // Connections in odd rows keep zero rotation and link the nodes above and
                    // below; those in even rows turn 90 degrees about the vertical axis and link
                    // the nodes left and right.
                    connection.transform.localEulerAngles = row % 2 == 1 ? Vector3.zero : new Vector3(0f, 90f, 0f);
                    connection.name = "Connection [" + line + ", " + row + "]";
                    // New connections start inactive, so a freshly built network has no active
                    // links.
                    connection.IsActive = false;
                    connection._line.color = _color;

                    if(line % 2 == 1) {
                        connection.ConnectToNode(Node(line - 1, row));
                        connection.ConnectToNode(Node(line + 1, row));
                    } else {
                        connection.ConnectToNode(Node(line, row - 1));
                        connection.ConnectToNode(Node(line, row + 1));
                    }

                    _connections[line + (row * District.LINES)] = connection;
            }
    }

    /// <summary>
    /// Recreates only the node objects and relinks the existing connections to them, so each
    /// connection keeps its active state; it relies on _connections already being filled. By the
    /// time it calls UpdateConnectedBlocks, _nodes has the expected length, so the lazy check there
    /// does not call back into this method.
    /// </summary>
    private void UpdateOnlyNodes() {
        District district = GetComponentInParent<District>();
        _nodes = new UndergroundNode [District.LINES * District.ROWS];

        for (int row = 0; row < District.ROWS; row++)
            for (int line = 0; line < District.LINES; line++)
                if ((line % 2) + (row % 2) == 0) { // Interpretation : it's a node
                    var node = Instantiate<UndergroundNode>(_nodePrefab);
                    node.transform.SetParent(transform);
                    node.transform.position = district.GridPosition(line, row);
                    node.name = "Node [" + line + ", " + row + "]";
                    _nodes[line + (row * District.LINES)] = node;
                }

        for (int row = 0; row < District.ROWS; row++)
            for (int line = 0; line < District.LINES; line++)
                if ((line % 2) + (row % 2) == 1) { // Interpretation : it's a connection
                    var connection = Connection(line, row);
                    if (line % 2 == 1) {
                        connection.ConnectToNode(Node(line - 1, row));
                        connection.ConnectToNode(Node(line + 1, row));
                    } else {
                        connection.ConnectToNode(Node(line, row - 1));
                        connection.ConnectToNode(Node(line, row + 1));
                    }
                }

        UpdateConnectedBlocks();
    }

    /// <summary>
    /// Logs a warning for a bad index or an empty slot but still indexes the array afterwards: a
    /// null slot is returned as null, and an out-of-range index raises the usual array exception.
    /// </summary>
    private UndergroundNode Node(int line, int row) {
        if (line + (row * District.LINES) < 0 || line + (row * District.LINES) >= _nodes.Length)
            Debug.LogWarning("Node indices " + line + ", " + row + " out of bounds");
        else if (_nodes[line + (row * District.LINES)] == null)
            Debug.LogWarning("Node at " + line + ", " + row + " is null");

        return _nodes[line + (row * District.LINES)];
    }

    /// <summary>
    /// Same checks as Node, applied to the connection array.
    /// </summary>
    private UndergroundConnection Connection(int line, int row) {
        if (line + (row * District.LINES) < 0 || line + (row * District.LINES) >= _connections.Length)
            Debug.LogWarning("Connection indices " + line + ", " + row + " out of bounds");
        else if (_connections[line + (row * District.LINES)] == null)
            Debug.LogWarning("Connection at " + line + ", " + row + " is null");
        return _connections[line + (row * District.LINES)];
    }

    /// <summary>
    /// Runs in three passes: clear every node, connection and block flag, flood from the entry
    /// node, then mark the blocks beside reached connections.
    /// </summary>
    public void UpdateConnectedBlocks() {
        InitializeConnectionsIfNecessary();

        var unconnectedNodes = new List<UndergroundNode>();

        for(int row = 0; row < District.ROWS; row++)
            for (int line = 0; line < District.LINES; line++)
                switch ((line % 2) + (row % 2)) {
                    case 0:
                        Node(line, row)._connected = false;
                        // Every node starts in this list, and the flood removes each one as it is
                        // processed, so a node is expanded at most once.
                        unconnectedNodes.Add(_nodes[line + (row * District.LINES)]);
                        break;
                    case 1:
                        Connection(line, row)._connected = false;
                        break;
                    default: // case 2
                        _connectedBlocks[line + (row * District.LINES)] = false;
                        break;
                }

        int entryLine, entryRow;
        District district = GetComponentInParent<District>();
        // The arrow must map onto a node cell; any other cell has a null node slot, which the next
        // line dereferences.
        district.ToGridPosition(_entryOrExitArrow.transform.localPosition, out entryLine, out entryRow);
        _nodes[entryLine + (entryRow * District.LINES)]._connected = true;
        UndergroundNode focus = _nodes[entryLine + (entryRow * District.LINES)];

        int iterations = 0;
        // The next focus is any still-listed node already marked connected. Processed nodes leave
        // the list, so the loop ends after at most one pass per node; the 10000 cap is a further
        // bound.
        while (focus != null && iterations++ < 10000) { 
            foreach (var connection in focus._connections) {
                // An inactive connection stops the flood, so its far node is reached only if
                // another path leads there.
                if (connection.IsActive) {
                    connection._connected = true;
                    connection.NodeOppositeTo(focus)._connected = true;
                }
            }

            unconnectedNodes.Remove(focus);
            focus = null;
            foreach (var unconnectedNode in unconnectedNodes) {
                if (unconnectedNode._connected) {
                    focus = unconnectedNode;
                    break;
                }
            }
        }

        // Skipping the first and last rows keeps row - 1 and row + 1 inside the grid. Example: a
        // reached connection at (1, 2) lies between nodes (0, 2) and (2, 2) and marks blocks (1,
        // 1) and (1, 3); a reached connection at (2, 1) marks blocks (1, 1) and (3, 1).
        for (int row = 1; row < District.ROWS - 1; row++)
            for (int line = 0; line < District.LINES; line++)
                if ((line % 2) + (row % 2) == 1 && Connection(line, row)._connected) {
                    if(line % 2 == 1) {
                        _connectedBlocks[line + ((row - 1) * District.LINES)] = true;
                        _connectedBlocks[line + ((row + 1) * District.LINES)] = true;
                    } else {
                        _connectedBlocks[(line - 1) + (row * District.LINES)] = true;
                        _connectedBlocks[(line + 1) + (row * District.LINES)] = true;
                    }
                }
    }

    /// <summary>
    /// The public methods take row before line, the reverse of the private helpers, but index the
    /// same way. Cells without a connection hold null and report false.
    /// </summary>
    public bool IsConnectionActive(int row, int line) {
        InitializeConnectionsIfNecessary();
        var connection = _connections[line + (row * District.LINES)];
        return connection != null ? connection.IsActive : false;
    }

    /// <summary>
    /// Returns the flag from the last UpdateConnectedBlocks run without recomputing it.
    /// </summary>
    public bool IsBlockConnected(int row, int line) {
        InitializeConnectionsIfNecessary();
        return _connectedBlocks[line + (row * District.LINES)];
    }

    /// <summary>
    /// A null slot is ignored, but connectivity is recomputed either way.
    /// </summary>
    public void SetConnectionActive(int row, int line, bool on) {
        InitializeConnectionsIfNecessary();
        var connection = _connections[line + (row * District.LINES)];
        if (connection != null) {
            connection.IsActive = on;
        }

        UpdateConnectedBlocks();
    }

    public void ToggleConnection(int row, int line) {
        InitializeConnectionsIfNecessary();
        var connection = _connections[line + (row * District.LINES)];
        if (connection != null) {
            connection.IsActive = !connection.IsActive;
        }

        UpdateConnectedBlocks();
    }

    public void Clear() {
        InitializeConnectionsIfNecessary();

        // Only connections and not the border ones
        for (int row = 1; row < District.ROWS - 1; row++)
            for (int line = 1; line < District.LINES - 1; line++) {
                var connection = _connections[line + (row * District.LINES)];
                if (connection != null) {
                    connection.IsActive = false;
                }
            }

        // Recomputing connectivity here makes any block fed only through the cleared links
        // unconnected.
        UpdateConnectedBlocks();
    }

    /// <summary>
    /// Removes every connection and node child, including inactive ones, before creating a fresh
    /// grid.
    /// </summary>
    public void Rebuild() {
        var oldConnections = gameObject.GetComponentsInChildren<UndergroundConnection>(true);
        foreach (var oldConnection in oldConnections) {
            DestroyImmediate(oldConnection.gameObject);
        }
        foreach (var oldNode in gameObject.GetComponentsInChildren<UndergroundNode>(true)) {
            DestroyImmediate(oldNode.gameObject);
        }

        // InitializeConnections starts every connection inactive and leaves all block flags false;
        // they stay false until the next UpdateConnectedBlocks call.
        InitializeConnections();
    }
    
    /// <summary>
    /// Destroys connection children that _connections does not reference; node children are left
    /// alone.
    /// </summary>
    public void CleanUp() {
        var objectsInChildren = gameObject.GetComponentsInChildren<UndergroundConnection>(true);
        foreach (var connectionInObject in objectsInChildren) {
            if (System.Array.IndexOf(_connections, connectionInObject) == -1) { // If not found
                DestroyImmediate(connectionInObject.gameObject);
            }
        }
    }

    /// <summary>
    /// The connection check compares against the current LINES * ROWS, so a changed grid size
    /// triggers a full rebuild, which also replaces the node array. Nodes are recreated on their
    /// own only when the connections are valid and just the node array is missing or the wrong
    /// size.
    /// </summary>
    private void InitializeConnectionsIfNecessary() {
        if (_connections == null || _connections.Length != District.LINES * District.ROWS || _connectedBlocks == null || _connectedBlocks.Length != District.LINES * District.ROWS) {
            InitializeConnections();
        }
        if (_nodes == null || _nodes.Length != District.LINES * District.ROWS) {
            UpdateOnlyNodes();
        }
    }

    /// <summary>
    /// Applies the network colour with the given alpha to the connection lines only and leaves
    /// nodes untouched. No lazy initialization runs here, so _connections must already exist.
    /// </summary>
    public void SetAlpha(float value) {
        Color color = _color;
        color.a = value;

        foreach(var connection in _connections) {
            if(connection != null)
                connection._line.color = color;
        }
    }

    public void SetInteractive(bool value) {
        foreach(var connection in _connections) {
            if (connection != null)
                connection.GetComponent<BoxCollider>().enabled = value;
        }
    }


    /// <summary>
    /// Produces one character per grid cell: ' ' for a cell without a connection, '1' for an active
    /// one and '0' for an inactive one. Example: with a 3 by 3 grid and all links off, the result
    /// is " 0 0 0 0 ", nine characters long.
    /// </summary>
    internal string ConnectionsToString() {
        int length = _connections.Length;
        char [] conns = new char [length];

        for(int i = 0; i < length; i++) {
            var connection = _connections [i];
            conns [i] = connection == null ? ' ' : connection.IsActive ? '1' : '0';
        }

        return new string(conns);
    }

    /// <summary>
    /// A shorter string only updates its prefix; extra characters are ignored. Any character other
    /// than '1' turns the connection off.
    /// </summary>
    internal void ConnectionsFromString(string from) {
        // Node and block slots are null, so their characters are skipped, and a string from
        // ConnectionsToString reads back to the same states.
        int length = System.Math.Min(_connections.Length, from.Length);
        char [] connsarr = from.ToCharArray();

        for(int i = 0; i < length; i++) {
            var connection = _connections [i];
            if (connection != null)
                connection.IsActive = connsarr [i] == '1';
        }

        UpdateConnectedBlocks();
    }
}
