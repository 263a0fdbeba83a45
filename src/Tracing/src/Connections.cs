/*
 * Plain data holder for one network edge: its two end nodes, source table name, geometry as
 * well-known binary and lists of linked identifiers. The tracers accept any IConnections as
 * dictionary values keyed by edge identifier.
 */
using System.Collections.Generic;

namespace LANNOLOR.Tracing
{
    public class Connections : IConnections
    {
        private List<string> _upstreamLinks;
        private List<string> _downstreamLinks;
        private byte[] _wkb;
        private string _tableName;
        private string _upstreamNodeMuid;
        private string _downstreamNodeMuid;

        public List<string> UpstreamLinks
        {
            get { return _upstreamLinks; }
            set { _upstreamLinks = value; }
        }

        public List<string> DownstreamLinks
        {
            get { return _downstreamLinks; }
            set { _downstreamLinks = value; }
        }

        public string UpstreamNodeMUID
        {
            get { return _upstreamNodeMuid; }
            set { _upstreamNodeMuid = value; }
        }

        public string DownstreamNodeMUID
        {
            get { return _downstreamNodeMuid; }
            set { _downstreamNodeMuid = value; }
        }

        /// <summary>
        /// Dijkstra reads this as a line geometry whose length is the edge weight; anything that is
        /// not a line string, or has fewer than two points, weighs 0.
        /// </summary>
        public byte[] WKB
        {
            get { return _wkb; }
            set { _wkb = value; }
        }
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }
    }

    public interface IConnections
    {
        List<string> UpstreamLinks { get; set; }
        List<string> DownstreamLinks { get; set; }
        string UpstreamNodeMUID { get; set; }
        string DownstreamNodeMUID { get; set; }
        byte[] WKB { get; set; }
        string TableName { get; set; }
    }
}
