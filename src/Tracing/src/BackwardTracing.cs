/*
 * Walks a network against its flow direction, breadth first, from one or more start nodes, and
 * returns every edge reached in the order found. Each edge's direction comes from resultMap: true
 * or a missing key keeps the stored upstream-to-downstream orientation, and false reverses it.
 * Edges, not nodes, are marked visited, so a node reached by several routes is expanded again, but
 * each edge is reported at most once and the walk ends.
 */
using System.Collections.Generic;
using System.Linq;

namespace LANNOLOR.Tracing
{
    public class BackwardTracing
    {
        public List<EdgeInShortestPath> Trace(List<string> nodeStartList, Dictionary<string,IConnections> connectivity, Dictionary<string,bool> resultMap)
        {
            var result = new List<EdgeInShortestPath>();
            var queue = new Queue<string>();
            var isVisited = new List<string>();

            // A null map is replaced by a local one marking every edge as not reversed; the
            // caller's argument stays null.
            if (resultMap == null)
            {
               resultMap = new Dictionary<string, bool>();
               foreach (var connection in connectivity.Keys)
               {
                   resultMap.Add(connection, true);
               }
            }

            foreach (var startNode in nodeStartList)
            {
                queue.Enqueue(startNode);
            }
            while(queue.Count > 0)
            {
                string startingPoint = queue.Dequeue();
                // Picks edges whose flow ends at the current node: the stored downstream end for
                // true or unmapped edges, the stored upstream end for edges flagged false.
                var directConnections = connectivity.Where(val => resultMap.ContainsKey(val.Key) && ((val.Value.DownstreamNodeMUID == startingPoint && resultMap[val.Key]) || (val.Value.UpstreamNodeMUID == startingPoint && !resultMap[val.Key])) || !resultMap.ContainsKey(val.Key) && val.Value.DownstreamNodeMUID == startingPoint);
                foreach (var conn in directConnections)
                {
                    if (!isVisited.Contains(conn.Key))
                    {
                        var edge = new EdgeInShortestPath()
                        {
                            UpstreamNodeMUID = conn.Value.UpstreamNodeMUID,
                            DownstreamNodeMUID = conn.Value.DownstreamNodeMUID,
                            EdgeMUID = conn.Key,
                            TableName = conn.Value.TableName
                        };
                        result.Add(edge);
                        isVisited.Add(conn.Key);
                        // Continues from the edge's other end. Example: edge E from A to B flagged
                        // false, reached at A, enqueues B.
                        queue.Enqueue((resultMap.ContainsKey(conn.Key) && !resultMap[conn.Key]) ? edge.DownstreamNodeMUID : edge.UpstreamNodeMUID);
                    }
                }
            }
            return result;
        }
  }
}
