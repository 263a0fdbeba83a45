/*
 * Checks the shortest path search and both tracers against small hand-built graphs whose links are
 * straight lines of a chosen length. Network returns a new dictionary on each call, while the
 * reversal map is one shared instance.
 */
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Xunit;

namespace LANNOLOR.Tracing.Tests
{
    public class TracingTests
    {
        /// <summary>
        /// The line lies along the x axis, so its length equals the length argument that the
        /// shortest path test weighs.
        /// </summary>
        private static IConnections Link(string upstream, string downstream, double length = 1)
        {
            var line = new LineString(new[] { new Coordinate(0, 0), new Coordinate(length, 0) });
            return new Connections
            {
                UpstreamNodeMUID = upstream,
                DownstreamNodeMUID = downstream,
                WKB = new WKBWriter().Write(line),
                TableName = "msm_Link"
            };
        }

        // N0 -u-> N1 -a-> N2 -b-> N3 <-c- N4 -d-> N5; c carries flow against its digitized direction
        private static Dictionary<string, IConnections> Network()
        {
            return new Dictionary<string, IConnections>
            {
                { "u", Link("N0", "N1") },
                { "a", Link("N1", "N2") },
                { "b", Link("N2", "N3") },
                { "c", Link("N4", "N3") },
                { "d", Link("N4", "N5") }
            };
        }

        private static readonly Dictionary<string, bool> _cReversed = new Dictionary<string, bool> { { "c", false } };

        [Fact]
        public void ShortestPathWeighsByLengthAndTakesLinksEitherWay()
        {
            // Going directly from A to D costs 10, while A-B-C-D costs 9 but crosses cb against
            // its drawn direction; ef is disconnected, so F is unreachable.
            var connectivity = new Dictionary<string, IConnections>
            {
                { "direct", Link("A", "D", 10) },
                { "ab", Link("A", "B", 3) },
                { "cb", Link("C", "B", 3) },
                { "cd", Link("C", "D", 3) },
                { "ef", Link("E", "F", 1) }
            };
            var dijkstra = new Dijkstra();

            var path = dijkstra.ShortestPath("A", "D", connectivity);

            // The path is expected from the destination back to the start, and each edge keeps its
            // stored node pair.
            Assert.Equal(new[] { "cd", "cb", "ab" }, path.Select(e => e.EdgeMUID));
            Assert.Equal("C", path[0].UpstreamNodeMUID);
            Assert.Equal("D", path[0].DownstreamNodeMUID);
            Assert.Equal("msm_Link", path[0].TableName);
            Assert.Null(dijkstra.ShortestPath("X", "D", connectivity));
            Assert.Null(dijkstra.ShortestPath("A", "F", connectivity));
        }

        [Fact]
        public void ForwardTracingFollowsFlowDownstreamOnly()
        {
            var tracing = new ForwardTracing();

            // With c marked, the trace continues from N3 over c and d to N5; with no map, it stops
            // after b.
            Assert.Equal(new[] { "b", "c", "d" }, tracing.Trace(new List<string> { "N2" }, Network(), _cReversed).Select(e => e.EdgeMUID));
            Assert.Equal(new[] { "b" }, tracing.Trace(new List<string> { "N2" }, Network(), null).Select(e => e.EdgeMUID));
        }

        [Fact]
        public void BackwardTracingFollowsFlowUpstreamOnly()
        {
            var tracing = new BackwardTracing();

            // The marked c counts as feeding N3, so the trace climbs from N4 but never takes d.
            Assert.Equal(new[] { "c", "b", "a", "u" }, tracing.Trace(new List<string> { "N4" }, Network(), _cReversed).Select(e => e.EdgeMUID));
        }
    }
}
