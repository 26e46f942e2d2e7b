// Stand-in for the A* Pathfinding Project: AstarPath (global namespace), graphs, Seeker and Path.
// The path-finding issue fills in scanning and path requests.
using System;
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

    public IEnumerable ScanAsync(Pathfinding.NavGraph graphToScan = null) { throw new NotImplementedException(); }
}

namespace Pathfinding
{
    public enum Heuristic { Manhattan, DiagonalManhattan, Euclidean, None }

    public abstract class NavGraph
    {
        public string name;
    }

    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error { get; internal set; }
        public void Claim(object o) { throw new NotImplementedException(); }
        public void Release(object o, bool silent = false) { throw new NotImplementedException(); }
    }

    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback) { throw new NotImplementedException(); }
        public void CancelCurrentPathRequest(bool pool = true) { throw new NotImplementedException(); }
    }
}
