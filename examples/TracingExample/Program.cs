/*
 * Builds a five-manhole pipe network in memory and prints a shortest path, a downstream trace and
 * an upstream trace over it. Link stores each pipe's polyline as WKB on a Connections record.
 * Print lists the returned edges in the order the call returns them, with each edge's node pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace LANNOLOR.Tracing.Example
{
    public static class Program
    {
        private static Connections Link(string upstream, string downstream, params double[] xy)
        {
            // Consecutive values are paired into points, so (0, 0, 0, 60, 40, 30) becomes three
            // coordinates; an odd trailing value is dropped by the integer division.
            var coordinates = Enumerable.Range(0, xy.Length / 2).Select(i => new Coordinate(xy[2 * i], xy[2 * i + 1])).ToArray();
            return new Connections
            {
                UpstreamNodeMUID = upstream,
                DownstreamNodeMUID = downstream,
                WKB = new WKBWriter().Write(new LineString(coordinates)),
                TableName = "msm_Link"
            };
        }

        private static void Print(string title, List<EdgeInShortestPath> edges)
        {
            Console.WriteLine(title + ": " + string.Join(", ", edges.Select(e => e.EdgeMUID + " (" + e.UpstreamNodeMUID + "->" + e.DownstreamNodeMUID + ")")));
        }

        public static void Main()
        {
            // Manholes H1..H5; pipe P4 is drawn from H5 to H3 but its flow runs from H3 to H5.
            var connectivity = new Dictionary<string, IConnections>
            {
                { "P1", Link("H1", "H2", 0, 0, 40, 0) },
                { "P2", Link("H2", "H3", 40, 0, 40, 30) },
                { "P3", Link("H1", "H3", 0, 0, 0, 60, 40, 30) },
                { "P4", Link("H5", "H3", 90, 30, 40, 30) },
                { "P5", Link("H4", "H2", 40, -30, 40, 0) }
            };
            // This uses the same marking as link c in the tests, where a false entry makes tracing
            // follow a link against its drawn direction.
            var resultMap = new Dictionary<string, bool> { { "P4", false } };

            // P1 and P2 measure 40 and 30, while P3 measures 60 plus 50, so by length the route to
            // H3 is shorter through P1 and P2.
            Print("Shortest path H1 to H5", new Dijkstra().ShortestPath("H1", "H5", connectivity));
            Print("Downstream of H2", new ForwardTracing().Trace(new List<string> { "H2" }, connectivity, resultMap));
            Print("Upstream of H3", new BackwardTracing().Trace(new List<string> { "H3" }, connectivity, resultMap));
        }
    }
}
