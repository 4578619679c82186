/*
 * One line of an underground network between two UndergroundNodes, drawn in the network's color.
 * The network comes from the parent transform, so each connection must sit under an
 * UndergroundNetwork object that exists by Awake. IsActive shows or hides the line, except for the
 * single static targeted connection, whose line the TargettedConnection setter keeps visible and
 * highlighted. Changing the target restores the previous connection's color and its active
 * visibility.
 */
using SwissArmyKnife;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UndergroundConnection : MonoBehaviour
{
    public Image _line;
    public bool _active = false;
    public bool _connected = false;


    public UndergroundNetwork Network
    {
        get
        {
            return this.transform.parent.GetComponent<UndergroundNetwork>();
        }
    }
    public List<UndergroundNode> _endNodes = new List<UndergroundNode>();

    static UndergroundConnection _targettedConnection;

    private void Awake()
    {
        _line.color = Network._color;
    }

    /// <summary>
    /// Links both ways: the node joins this connection's end list, and this connection joins the
    /// node's list.
    /// </summary>
    public void ConnectToNode(UndergroundNode node)
    {
        this._endNodes.Add(node);
        node._connections.Add(this);
    }

    /// <summary>
    /// Assumes two end nodes. Any node other than the first, including one not on this connection,
    /// returns the first.
    /// </summary>
    public UndergroundNode NodeOppositeTo(UndergroundNode node)
    {
        if (node == this._endNodes[0])
        {
            return this._endNodes[1];
        }
        else
        {
            return this._endNodes[0];
        }
    }

    public bool IsActive
    {
        get
        {
            return this._active;
        }

        set
        {
            this._active = value;
            // A targeted connection's line stays visible. Its stored flag still changes and is
            // applied once it stops being targeted.
            if (this != _targettedConnection)
            {
                _line.gameObject.SetActive(value);
            }
        }
    }

    public static UndergroundConnection TargettedConnection
    {
        get { return _targettedConnection; }
        set
        {
            if (_targettedConnection != null)
            {
                _targettedConnection._line.color = _targettedConnection.Network._color;
                _targettedConnection._line.gameObject.SetActive(_targettedConnection._active);
            }
            _targettedConnection = value;
            if (_targettedConnection != null)
            {
                _targettedConnection._line.gameObject.SetActive(true);
                // Red marks an active targeted connection. An inactive one is previewed in its
                // network color at half opacity.
                Color color = Color.red;
                if (!_targettedConnection.IsActive)
                {
                    color = _targettedConnection.Network._color;
                    color.a = 0.5f;
                }
                _targettedConnection._line.color = color;
            }
        }
    }
}
