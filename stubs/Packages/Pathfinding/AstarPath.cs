// Stand-in for the A* Pathfinding Project: AstarPath (global namespace), graphs, Seeker and Path. There is no
// navmesh here: scanning a graph only marks it scanned, and a path runs straight from start to end, a point each unit, once some
// graph has been scanned (an error before), answered on a later frame as A* does.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;
    public Pathfinding.NavGraph[] graphs = new Pathfinding.NavGraph[0];
    public Pathfinding.Heuristic heuristic = Pathfinding.Heuristic.Euclidean;
    public bool batchGraphUpdates;
    public bool isScanning { get; private set; }

    void Awake() { active = this; }

    void OnDestroy() { if (active == this) active = null; }

    /// <summary>Scans the graph (all graphs when null) step by step as the result is enumerated, yielding the progress.</summary>
    public IEnumerable ScanAsync(Pathfinding.NavGraph graphToScan = null)
    {
        Pathfinding.NavGraph[] toScan = graphToScan != null ? new[] { graphToScan } : graphs;
        isScanning = true;
        try
        {
            for (int i = 0; i < toScan.Length; i++)
            {
                yield return (float)i / toScan.Length;
                toScan[i].isScanned = true;
            }
        }
        finally { isScanning = false; }
        yield return 1f;
    }
}

namespace Pathfinding
{
    public enum Heuristic { Manhattan, DiagonalManhattan, Euclidean, None }

    public abstract class NavGraph
    {
        public string name;
        public bool isScanned { get; internal set; }
    }

    public class NavMeshGraph : NavGraph { }

    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        readonly List<object> claims = new List<object>();
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error { get; internal set; }

        public void Claim(object o)
        {
            if (claims.Contains(o)) throw new System.ArgumentException("The path is already claimed by this object");
            claims.Add(o);
        }

        /// <summary>Drops a claim; with none left the path goes back to the pool and its points are cleared.</summary>
        public void Release(object o, bool silent = false)
        {
            if (!claims.Remove(o)) throw new System.ArgumentException("The path is not claimed by this object");
            if (claims.Count == 0) vectorPath.Clear();
        }
    }

    public class Seeker : MonoBehaviour
    {
        Path current;

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            Path p = current = new Path();
            Engine.NextFrame(() =>
            {
                if (current != p || this == null) return;
                current = null;
                p.error = AstarPath.active == null || System.Array.TrueForAll(AstarPath.active.graphs, g => !g.isScanned);
                int steps = System.Math.Max(1, (int)System.Math.Ceiling(Vector3.Distance(start, end)));
                for (int i = 0; i <= steps && !p.error; i++) p.vectorPath.Add(Vector3.Lerp(start, end, (float)i / steps));
                callback(p);
            });
            return p;
        }

        public void CancelCurrentPathRequest(bool pool = true) { current = null; }
    }
}
