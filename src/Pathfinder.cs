/*
 * Builds a grid graph over the district and scores how well each block can be reached from three
 * fixed city connection nodes. Each cell holds one node per motion style, and nodes are linked by
 * building exits, style changes and street segments. ComputeAccess runs the whole process: it
 * rebuilds the graph, sets each block's ideal times, runs one shortest-path search per connection,
 * and turns the summed times into a 0 to 1 score per block and style. Nodes carry search state
 * (_tentativeDistance, _isVisited, _isValidForThisComputation) between these steps, and
 * _nodesToVisit must be filled by InitializeAccessComputation before ComputeAccessFrom reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using SwissArmyKnife;

public class Pathfinder : Singleton<Pathfinder>
{
		/// <summary>
		/// Indexed [line, row, style]. The third dimension has one entry per motion style, Count
		/// left out.
		/// </summary>
		public Node[,,] _nodes;
		/// <summary>
		/// Entry points that every search starts from; their count sets the length of each block's
		/// per-connection arrays and the divisor of the final score.
		/// </summary>
		private Node[] _cityConnectionNodes;

		static float STANDARD_ENTER_BUILDING_TIME = 0.5f;
		static float STANDARD_ENTER_VEHICLE_TIME = 0.01f;
		static float STANDARD_FIND_ROGUE_PARKING_SLOT_TIME = 0.5f;
		public static float SIDESTRIP_WALK_SPEED = 3.0f;
		public static float[] TRAVEL_SPEEDS_BY_STYLE = new float[] {6.0f, 15.0f, 40.0f, 30.0f};
		/// <summary>
		/// The ratio of best to worst speed for a style scales an ideal time into the time at which
		/// the score reaches zero; the four entries give ratios of 3, 2, 3 and 4.
		/// </summary>
		public static float[] BEST_CASE_SPEEDS_BY_STYLE = new float[] {6.0f, 20.0f, 60.0f, 40};
		public static float[] WORST_CASE_SPEEDS_BY_STYLE = new float[] {2.0f, 10.0f, 20.0f, 10.0f};

		/// <summary>
		/// Nodes of the style being scored plus walking nodes, filled by
		/// InitializeAccessComputation and used as the candidate set of every search.
		/// </summary>
		private List<Node> _nodesToVisit;

		public void CreateNodes ()
		{
				_nodes = new Node[District.LINES, District.ROWS, (int)MotionStyle.Count];
				for (int row=0; row<District.ROWS; row++) {
						for (int line=0; line<District.LINES; line++) {
								Block block = District.Instance._blocks [line, row];
								for (int style=0; style<(int)MotionStyle.Count; style++) {
										Node node = new Node (District.Instance.GridPosition (line, row));
										node.Line = line;
										node.Row = row;
										node.Style = (MotionStyle)style;
										_nodes [line, row, style] = node;

										// Every cell gets a node for each style, placed at the
										// cell's grid position, but only the style 0 node of a
										// cell that has a block is tied to that block as its
										// pedestrian node.
										if (block != null && style == 0) {
												block.PedestrianNode = node;
												node.Block = block;
										}
								}
						}
				}

				// The outlets are fixed cells, so the grid needs more than 10 lines and more than
				// 12 rows for these lookups to stay in range.
				_cityConnectionNodes = new Node[3];
				//2 outlets starting from the sidestrip
				_cityConnectionNodes [0] = _nodes [0, 12, 0];
				_cityConnectionNodes [1] = _nodes [10, 12, 0];
				//an additional outlet bypassing the block
				_cityConnectionNodes [2] = _nodes [6, 0, 0];
		}

		/// <summary>
		/// Keeps the nodes and drops only their links, so the pedestrian nodes held by blocks stay
		/// the same objects across rebuilds; CreateNodes must have run first.
		/// </summary>
		public void ClearAllConnections ()
		{
				for (int row=0; row<District.ROWS; row++) {
						for (int line=0; line<District.LINES; line++) {
								for (int style=0; style<(int)MotionStyle.Count; style++) {
										_nodes [line, row, style].ClearConnections ();
								}
						}
				}
		}

		public void CreateBuildingExitLinks ()
		{
				// Only cells with an odd line and an odd row, border excluded, are building plots;
				// each is linked to its four neighbouring cells at the enter-building time, and
				// ConnectNodes drops neighbours outside the grid.
				for (int row=1; row<District.ROWS-1; row+=2) {
						for (int line=1; line<District.LINES-1; line+=2) {
								//pedestrian exit, the only one that relates only to the building (and not to global conditions)
								ConnectBlockToAdjacentRoads (line, row, MotionStyle.Walking);
								//parking exit, only if parking
								Construction construction = ConstructionAt (line, row);
								if (construction != null && construction.HasParking ()) {
										ConnectBlockToAdjacentRoads (line, row, MotionStyle.Driving);
								}
						}
				}
		}

		public void CreateChangeStyleLinks ()
		{
				for (int row=0; row<District.ROWS; row++) {
						for (int line=0; line<District.LINES; line++) {
								// At every cell the Walking-style node is the hub: it is linked
								// both ways to the nodes at style indices 1 and 3 and to the
								// Driving node, so a route changes style by passing through it.
								Node buildingNode = _nodes [line, row, (int)MotionStyle.Walking];
								Node walkingNode = _nodes [line, row, 1];
								Node drivingNode = _nodes [line, row, (int)MotionStyle.Driving];
								Node sidestripNode = _nodes [line, row, 3];
								//walk to building
								buildingNode.ConnectBothWays (walkingNode, MotionStyle.Walking, STANDARD_ENTER_VEHICLE_TIME);
								//building to and from sidestrips
								buildingNode.ConnectBothWays (sidestripNode, MotionStyle.Walking, STANDARD_ENTER_VEHICLE_TIME);
								//building to and from private parking
								Construction construction = ConstructionAt (line, row);
								if (construction != null && construction.HasParking ()) {
										buildingNode.ConnectBothWays (drivingNode, MotionStyle.Walking, STANDARD_ENTER_VEHICLE_TIME);
								}
								//park in street
								else {
										// Without parking, the switch to driving adds
										// STANDARD_FIND_ROGUE_PARKING_SLOT_TIME, costing 0.01 +
										// 0.5 = 0.51 instead of 0.01.
										buildingNode.ConnectBothWays (drivingNode, MotionStyle.Walking, STANDARD_ENTER_VEHICLE_TIME + STANDARD_FIND_ROGUE_PARKING_SLOT_TIME);
								}
						}
				}
		}

		public void CreateStreetLinks ()
		{
				for (int row=0; row<District.ROWS; row++) {
						for (int line=0; line<District.LINES; line++) {
								if ((row % 2 + line % 2) == 1) {
										Block block = District.Instance._blocks [line, row];
										if (block != null) {
												for (int style=0; style<(int)MotionStyle.Count; style++) {
														Node node = _nodes [line, row, style];
														float time = block.GetSegmentTravelTime ((MotionStyle)style);
														// An infinite segment time gives that style no link
														// on this segment, so the search cannot cross it in
														// that style.
														if (time < float.PositiveInfinity) {
																Node node1 = null;
																Node node2 = null;
																// On an even line the segment joins the cells at row
																// - 1 and row + 1, otherwise those at line - 1 and
																// line + 1; in both cases these end cells have an
																// even line and an even row.
																if (line % 2 == 0) {
																		node1 = _nodes [line, row - 1, style];
																		node2 = _nodes [line, row + 1, style];
																} else {
																		node1 = _nodes [line - 1, row, style];
																		node2 = _nodes [line + 1, row, style];
																}
								
																node.ConnectBothWays (node1, (MotionStyle)style, time);
																node.ConnectBothWays (node2, (MotionStyle)style, time);
														}
								
												}
										}
								}
						}
				}
		}

		public void ComputeGraph ()
		{
				// Nodes are created once and reused; later calls only clear links before the three
				// link passes rebuild the graph from the current blocks and constructions.
				if (_nodes == null)
						CreateNodes ();
				else
						ClearAllConnections ();

				CreateBuildingExitLinks ();
				CreateChangeStyleLinks ();
				CreateStreetLinks ();
		}

		/// <summary>
		/// Draws the graph with Debug.DrawLine. Each link is drawn as two halves colored by the
		/// style at each end, but only when both ends were valid in the last search. Block nodes
		/// also get their last tentative distance and a magenta span from the summed ideal times to
		/// that sum scaled by the best-to-worst speed ratio. It reads
		/// IdealAccessTimePerCityConnection, so an access computation must have run first.
		/// </summary>
		private void DebugDiplay ()
		{
				Color[] colorsByStle = new Color[] {Color.green, Color.blue, Color.red, Color.yellow};
				Vector3[] offsetsByStyle = new Vector3[] {
            new Vector3 (0.0f, 1f, 0.0f),
            new Vector3 (0.1f, 1.1f, 0.0f),
            new Vector3 (0.0f, 1.2f, 0.1f),
            new Vector3 (-0.1f, 1.3f, -0.1f),
        };
				Vector3 vertOffset = new Vector3 (0.1f, 1f, -0.1f);
				Vector3 horOffset = new Vector3 (0.05f, 0f, 0);
				for (int row=0; row<District.ROWS; row++) {
						for (int line=0; line<District.LINES; line++) {
								for (int style=0; style<(int)MotionStyle.Count; style++) {
										Node node = _nodes [line, row, style];
										Vector3 start = node._position + offsetsByStyle [style];
										if (node.Block != null && style == 0) {
												Debug.DrawLine (start, start + vertOffset * node._tentativeDistance, Color.cyan);
												float certainCumulatedTime = 0;
												for (int i=0; i<_cityConnectionNodes.Length; i++) {
														certainCumulatedTime += node.Block.IdealAccessTimePerCityConnection [i];
												}
												float upperBound = certainCumulatedTime * BEST_CASE_SPEEDS_BY_STYLE [style] / WORST_CASE_SPEEDS_BY_STYLE [style];
												Debug.DrawLine (start + horOffset + vertOffset * certainCumulatedTime, start + horOffset + vertOffset * upperBound, Color.magenta);
										}
										foreach (Connection connection in node._connections) {
												Node otherNode = connection._targetNode;
												if (node._isValidForThisComputation && otherNode._isValidForThisComputation) {
														Vector3 end = otherNode._position + offsetsByStyle [(int)otherNode.Style];
														Debug.DrawLine (start, (start + end) * 0.5f, colorsByStle [style]);
														Debug.DrawLine (end, (start + end) * 0.5f, colorsByStle [(int)otherNode.Style]);
												}
										}

								}
						}
				}
				foreach (Node cNode  in _cityConnectionNodes) {
						Vector3 start = cNode._position + offsetsByStyle [(int)cNode.Style];

						Debug.DrawLine (start, start - Vector3.up, Color.white);
				}
		}

		/// <summary>
		/// Each call rebuilds the graph, which picks up block and construction changes since the
		/// last call; scores are written only after the searches from all connections have
		/// finished.
		/// </summary>
		public void ComputeAccess (MotionStyle style)
		{
				ComputeGraph ();
				InitializeAccessComputation (style);
				for (int i=0; i<_cityConnectionNodes.Length; i++) {
						ComputeAccessFrom (i, style);

				}
				FinalizeAccessComputation (style);
		}

		private void InitializeAccessComputation (MotionStyle style)
		{
				//nodes
				_nodesToVisit = new List<Node> ();
				for (int row = 0; row<District.ROWS; row++) {
						for (int line=0; line<District.LINES; line++) {
								for (int s=0; s<(int)MotionStyle.Count; s++) {
										Node node = _nodes [line, row, s];
										// Only nodes of the requested style and walking nodes take
										// part, so a route can mix walking with that one style but
										// with no other.
										node._isValidForThisComputation = (node.Style == style) || (node.Style == MotionStyle.Walking);
										if (node._isValidForThisComputation)
												_nodesToVisit.Add (node);
								}
								//blocks
								Block block = District.Instance._blocks [line, row];
								if (block != null) {
										block.CumulatedAccessTimePerCityConnection = new float[_cityConnectionNodes.Length];
										block.IdealAccessTimePerCityConnection = new float[_cityConnectionNodes.Length];
										for (int i=0; i<_cityConnectionNodes.Length; i++) {
												block.CumulatedAccessTimePerCityConnection [i] = 0f;
												//ideal value = direct access
												Node cNode = _cityConnectionNodes [i];
												// The ideal time is the Manhattan distance on x and
												// z at the style's best speed plus one building
												// entry; for example, a distance of 120 at a best
												// speed of 60 gives 120 / 60 + 0.5 = 2.5.
												float dist = Mathf.Abs (block.transform.position.x - cNode._position.x) + Mathf.Abs (block.transform.position.z - cNode._position.z);
												block.IdealAccessTimePerCityConnection [i] = dist / BEST_CASE_SPEEDS_BY_STYLE [(int)style] + STANDARD_ENTER_BUILDING_TIME;
										}
								}
						}
				}
		}

		private void FinalizeAccessComputation (MotionStyle style)
		{
				for (int row=0; row< District.ROWS; row++) {
						for (int line=0; line<District.LINES; line++) {
								Block block = District.Instance._blocks [line, row];
								if (block != null) {
										// The score is the mean over city connections of a 0 to 1
										// value; a connection whose summed time is infinite,
										// because no route reached the block, adds 0.
										block.AccessibilityPerMostionStyle [(int)style] = 0;
										for (int i=0; i<_cityConnectionNodes.Length; i++) {
												if (block.CumulatedAccessTimePerCityConnection [i] != float.PositiveInfinity) {
														float idealAccess = block.IdealAccessTimePerCityConnection [i];
														// With an ideal of 2.5 and best and worst speeds of
														// 60 and 20, worstTime is 7.5; a cumulated time of 5
														// gives 1 - 2.5 / 5 = 0.5 and adds 0.5 / 3, about
														// 0.167. Clamp01 scores times at or below the ideal
														// as 1 and times at or past the worst as 0. The
														// divisor stays positive because the ideal includes
														// the 0.5 entry time and each best speed exceeds its
														// worst speed.
														float worstTime = idealAccess * BEST_CASE_SPEEDS_BY_STYLE [(int)style] / WORST_CASE_SPEEDS_BY_STYLE [(int)style];
														float cityAccess = Mathf.Clamp01 (1 - ((block.CumulatedAccessTimePerCityConnection [i] - idealAccess) / (worstTime - idealAccess)));
														block.AccessibilityPerMostionStyle [(int)style] += cityAccess / _cityConnectionNodes.Length;
												} 
										}

								}
						}
				}
		}

		/// <summary>
		/// Runs Dijkstra's search over _nodesToVisit from one city connection node, choosing the
		/// next node by a linear scan of the unvisited list, then adds each block's walking-node
		/// distance into its slot for this connection.
		/// </summary>
		private void ComputeAccessFrom (int startNodeIndex, MotionStyle style)
		{
				Node startNode = _cityConnectionNodes [startNodeIndex];
				List<Node> unvisitedNodes = new List<Node> ();
				foreach (Node node in _nodesToVisit) {
						// The start node is marked visited at once, but it is still the first node
						// expanded, because currentNode begins as it.
						if (node == startNode) {
								node._tentativeDistance = 0;
								node._isVisited = true;
						} else {
								node._tentativeDistance = Mathf.Infinity;
								node._isVisited = false;
								unvisitedNodes.Add (node);
						}
				}
				Node currentNode = startNode;
				Node lastNode = startNode;
				int i = 0;
				do {
						lastNode = currentNode;
						foreach (Connection connection in currentNode._connections) {
								Node neighbour = connection._targetNode;
								if (neighbour._isVisited)
										continue;

								if (!neighbour._isValidForThisComputation)
										continue;

								float cumulatedTime = currentNode._tentativeDistance + connection._travelTime;
								neighbour._tentativeDistance = Mathf.Min (neighbour._tentativeDistance, cumulatedTime);
						}
						currentNode._isVisited = true;
						unvisitedNodes.Remove (currentNode);

						float smallest = Mathf.Infinity;
						currentNode = null;
						// Only finite distances beat the Infinity starting value, so when every
						// remaining node is unreachable none is chosen, the loop ends, and those
						// nodes stay at Infinity.
						foreach (Node candidateNode  in unvisitedNodes) {
								if (candidateNode._tentativeDistance < smallest) {
										currentNode = candidateNode;
										smallest = candidateNode._tentativeDistance;
								}
						}
						if (currentNode == null)
								break; //no other unvisited node
				} while (i++<100000); // infinite loop protection

				for (int row=0; row< District.ROWS; row++) {
						for (int line=0; line<District.LINES; line++) {
								Node node = _nodes [line, row, (int)MotionStyle.Walking];
								//blocks
								Block block = District.Instance._blocks [line, row];
								if (block != null) {
										// An unreachable block adds Infinity, which
										// FinalizeAccessComputation counts as no access for this
										// connection.
										block.CumulatedAccessTimePerCityConnection [startNodeIndex] += node._tentativeDistance;
								}
						}
				}
		}

		private Construction ConstructionAt (int line, int row)
		{ 
				Block block = District.Instance._blocks [line, row];
				return (block != null) ? block.Construction : null;
		}

		private void ConnectBlockToAdjacentRoads (int line, int row, MotionStyle style)
		{
				ConnectNodes (line, row, line - 1, row, style, STANDARD_ENTER_BUILDING_TIME);
				ConnectNodes (line, row, line + 1, row, style, STANDARD_ENTER_BUILDING_TIME);
				ConnectNodes (line, row, line, row - 1, style, STANDARD_ENTER_BUILDING_TIME);
				ConnectNodes (line, row, line, row + 1, style, STANDARD_ENTER_BUILDING_TIME);
		}

		private void ConnectNodes (int line1, int row1, int line2, int row2, MotionStyle style, float travelTime)
		{
				// A link that would reach outside the grid is skipped without error, so callers
				// can pass any neighbour.
				if (line1 < 0 || line1 >= District.LINES || row1 < 0 || row1 >= District.ROWS || line2 < 0 || line2 >= District.LINES || row2 < 0 || row2 >= District.ROWS) 
						return;
				_nodes [line1, row1, (int)style].ConnectBothWays (_nodes [line2, row2, (int)style], style, travelTime);
		}
}
