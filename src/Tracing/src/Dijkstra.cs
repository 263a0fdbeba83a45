/*
 * Finds the shortest route between two nodes of an edge network, treating every edge as two-way
 * and weighting it by the length of its line geometry. ShortestPath first builds a node table from
 * the connectivity dictionary, each node holding the edges that touch it, then repeatedly settles
 * the closest unsettled node. Once the end node is reached, predecessor links in that table are
 * followed back to the start to collect the edges. The table lives in an instance field rebuilt on
 * each ShortestPath call.
 */
using System;
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

// based on https://en.wikipedia.org/wiki/Dijkstra%27s_algorithm

namespace LANNOLOR.Tracing
{
    public class Dijkstra
    {
        /// <summary>
        /// Per-node search state: Distance is the best known route length from the start,
        /// previousNode the neighbour it was reached from, and MyConnections every edge with this
        /// node at either end, keyed by edge identifier.
        /// </summary>
        class NodeInfo
        {
            public double Distance;
            public bool Visited;
            public string previousNode;
            public string MUID;
            public Dictionary<string, IConnections> MyConnections = new Dictionary<string, IConnections>();
        }

        static readonly WKBReader _wkbReader = new WKBReader();

        private Dictionary <string, NodeInfo> _nodeInfoDictionary;

	    /// <summary>
	    /// Example: a line from (0,0) to (3,4) weighs 5; a geometry that is not a line string fails
	    /// the cast and weighs 0.
	    /// </summary>
	    private double GetLength(IConnections connections)
	    {
            LineString lineString = _wkbReader.Read(connections.WKB) as LineString;
	        if (lineString == null || lineString.Coordinates.Length < 2)
	        {
	            return 0;
	        }
	        return lineString.Length;
	    }

	    /// <summary>
	    /// Returns each edge of the node that has nodeMUID at either end, turning a predecessor
	    /// link back into edges.
	    /// </summary>
	    private List<KeyValuePair<string, IConnections>> GetConnectionTo(NodeInfo nodeInfo, string nodeMUID)
	    {
	        List<KeyValuePair<string, IConnections>> connections = new List<KeyValuePair<string, IConnections>>();
	        foreach (var item in nodeInfo.MyConnections)
	        {
	            if (item.Value.UpstreamNodeMUID == nodeMUID || item.Value.DownstreamNodeMUID == nodeMUID)
	            {
	                connections.Add(item);
	            }
	        }
	        return connections;
	    }

	    /// <summary>
	    /// Yields, for each edge of the node, the end other than nodeMUID with the edge's length,
	    /// ignoring flow direction. Example: edge A to B of length 5, asked for A, gives (B, 5). A
	    /// self-loop yields nothing, and a null end yields an entry that ShortestPath skips.
	    /// </summary>
	    private List<Tuple<string, double>> GetNeighbors(NodeInfo nodeInfo, string nodeMUID)
	    {
	        var result = new List<Tuple<string, double>>();
			foreach (var item in nodeInfo.MyConnections)
			{
			    if (item.Value.DownstreamNodeMUID != nodeMUID)
			    {
	                result.Add(new Tuple<string, double>(item.Value.DownstreamNodeMUID, GetLength(item.Value)));
			    }
			    if (item.Value.UpstreamNodeMUID != nodeMUID)
			    {
	                result.Add(new Tuple<string, double>(item.Value.UpstreamNodeMUID, GetLength(item.Value)));
			    }
			}
	        return result;
	    }
	
        public List<EdgeInShortestPath> ShortestPath(string nodeMUIDStart, string nodeMUIDEnd, Dictionary<string, IConnections> connectivity)
        {
            _nodeInfoDictionary = new Dictionary<string, NodeInfo>();
            HashSet<NodeInfo> unvisited = new HashSet<NodeInfo>();
            foreach (var conn in connectivity)
            {
	            string nodeMUID = conn.Value.DownstreamNodeMUID;
	            if (nodeMUID != null)
	            {
	                if (!_nodeInfoDictionary.ContainsKey(nodeMUID))
	                {
	                    NodeInfo nodeInfo = new NodeInfo()
	                    {
	                        Distance = double.PositiveInfinity,
	                        Visited = false,
	                        MUID = nodeMUID,
	                    };
	                    nodeInfo.MyConnections.Add(conn.Key, conn.Value);
	                    _nodeInfoDictionary.Add(nodeMUID, nodeInfo);
                    }
	                else
	                {
                        // node already exists, add new connection
	                    _nodeInfoDictionary[nodeMUID].MyConnections.Add(conn.Key, conn.Value);
	                }
	            }

				nodeMUID = conn.Value.UpstreamNodeMUID;
				if (nodeMUID != null)
				{
					if (!_nodeInfoDictionary.ContainsKey(nodeMUID))
					{
						NodeInfo nodeInfo = new NodeInfo()
						{
							Distance = double.PositiveInfinity,
							Visited = false,
							MUID = nodeMUID,
						};
					    nodeInfo.MyConnections.Add(conn.Key, conn.Value);
						_nodeInfoDictionary.Add(nodeMUID, nodeInfo);
					}
					else
					{
						// node alreadey exist add new connection if it's not in list
						if (!_nodeInfoDictionary[nodeMUID].MyConnections.ContainsKey(conn.Key))
						{
							// The key can already be present only for a self-loop, where the
							// downstream pass above just added this same edge to the node.
							_nodeInfoDictionary[nodeMUID].MyConnections.Add(conn.Key, conn.Value);
						}
					}
				}
			}

			// Returns null when the start node touches no edge.
			if (!_nodeInfoDictionary.ContainsKey(nodeMUIDStart))
			{
				return null;
			}
            _nodeInfoDictionary[nodeMUIDStart].Distance = 0;
            string currentNode = nodeMUIDStart;
            HashSet<NodeInfo> visitedSet = new HashSet<NodeInfo>();
            while (true)
            {
                // check if we found a path
                if (currentNode == nodeMUIDEnd)
                {
                    // When start equals end this returns an empty list, since the start has no
                    // predecessor.
                    return GetPathByBackwardIteration(nodeMUIDEnd);
                }

                // add to the unvisited set all the connected nodes
                var nodeA = _nodeInfoDictionary[currentNode];
                foreach (var item in GetNeighbors(nodeA, currentNode))
                {
	                if (string.IsNullOrEmpty(item.Item1))
	                {
		                continue;
	                }
                    var nodeB = _nodeInfoDictionary[item.Item1];
                    if (!visitedSet.Contains(nodeB))
                    {
                        unvisited.Add(nodeB);
                    }
                    // Example: A at distance 2 and an edge of length 3 give B distance 5 and
                    // predecessor A, unless B already has a shorter route.
                    if (item.Item2 + nodeA.Distance < nodeB.Distance)
                    {
                        nodeB.Distance = item.Item2 + nodeA.Distance;
                        nodeB.previousNode = currentNode;
                    }
                }
                // we handled the node, then in visitedSet and remove it from unvisited set
                visitedSet.Add(nodeA);
                unvisited.Remove(nodeA);
                // find next starting point
                currentNode = FindNextNode(unvisited);
                // No reachable unsettled node remains, so the end cannot be reached and null is
                // returned.
                if (currentNode == null)
                {
                    break;
                }
            }
            return null;
        }

	    /// <summary>
	    /// Scans for the unvisited node with the smallest finite distance; ties go to the first in
	    /// set enumeration order, and an empty set gives null.
	    /// </summary>
	    private string FindNextNode(HashSet<NodeInfo> unvisited)
	    {
	        string result = null;
	        double min = double.PositiveInfinity;
	        foreach (var item in unvisited)
	        {
	            if (item.Distance < min)
	            {
	                min =item.Distance;
                    result = item.MUID;
	            }
	        }
	        return result;
	    }

	    /// <summary>
	    /// Follows predecessor links from the end back to the start, whose predecessor is null, so
	    /// edges come out end first. Example: route A, B, C yields the B to C edges, then the A to
	    /// B edges.
	    /// </summary>
	    private List<EdgeInShortestPath> GetPathByBackwardIteration(string nodeMuidEnd)
	    {
	        var result = new List<EdgeInShortestPath>();
            var node = nodeMuidEnd;
	        while (_nodeInfoDictionary[node].previousNode != null)
	        {
	            // the current node is nodeMuidEnd 
	            // but later the nodeMuidStart

                var connections = GetConnectionTo(_nodeInfoDictionary[node], _nodeInfoDictionary[node].previousNode);
	            foreach (var conn in connections)
	            {
	                var edge = new EdgeInShortestPath()
	                {
	                    UpstreamNodeMUID = conn.Value.UpstreamNodeMUID,
	                    DownstreamNodeMUID = conn.Value.DownstreamNodeMUID,
	                    EdgeMUID = conn.Key,
                        TableName = conn.Value.TableName
	                };
	                result.Add(edge);
	            }
	            node = _nodeInfoDictionary[node].previousNode;
	        }
	        return result;
	    }
    }

    /// <summary>
    /// Edge record returned by all three tracers, copying a connection's end nodes, edge key and
    /// table name.
    /// </summary>
    public class EdgeInShortestPath
    {
        public string DownstreamNodeMUID;
        public string UpstreamNodeMUID;
        public string EdgeMUID;
        public string TableName;
        public bool Swapped;
    }
}
