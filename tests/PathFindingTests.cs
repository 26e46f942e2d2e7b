/*
 * Exercises the game's NavMesh manager and AStarPathNav on an AstarPath with two graphs, ground
 * and water. A request made with FindPath is answered a frame later through onFindPath, and the
 * path is read point by point with GetNextPoint while HasWalkablePoint holds; graphs are scanned
 * by name with RebuildNavMesh.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using Xunit;

public class PathFindingTests : Scene
{
    readonly AstarPath astar;

    /// <summary>A map scene with its AstarPath and two graphs, and the game's NavMesh manager started on it.</summary>
    public PathFindingTests()
    {
        astar = new GameObject("map").AddComponent<AstarPath>();
        astar.graphs = new NavGraph[] { new NavMeshGraph { name = "ground" }, new NavMeshGraph { name = "water" } };
        NavMesh.Init();
        Frames(1);
    }

    [Fact]
    public void FoundPathIsWalkedPointByPoint()
    {
        NavMesh.RebuildNavMesh();
        AStarPathNav nav = AStarPathNav.Get(new GameObject("walker"));
        nav.transform.position = new Vector3(1, 1, 0);
        int found = 0;
        nav.onFindPath = () => found++;

        // The answer comes a frame later, never inside FindPath itself.
        nav.FindPath(4, 5, 0);
        Assert.Equal(0, found);
        Frames(1);
        Assert.Equal(1, found);

        List<Vector3> walked = new List<Vector3>();
        while (nav.HasWalkablePoint)
        {
            float x, y, z;
            nav.GetNextPoint(out x, out y, out z);
            walked.Add(new Vector3(x, y, z));
        }
        // From (1, 1) to (4, 5) is 5 units along (0.6, 0.8): the first point lies one unit along,
        // at (1.6, 1.8), and the fifth is the goal.
        Assert.Equal(5, walked.Count);
        Assert.Equal(new Vector3(1.6f, 1.8f, 0), walked[0]);
        Assert.Equal(new Vector3(4, 5, 0), walked[4]);
        nav.ClearPath();
        Assert.False(nav.HasWalkablePoint);
    }

    [Fact]
    public void NavMeshScansTheGraphOfTheGivenName()
    {
        NavMesh.Init();
        Assert.Single(Object.FindObjectsOfType<NavMesh>());
        Assert.Equal(Heuristic.None, astar.heuristic);

        NavMesh.RebuildNavMesh("water");
        Assert.Equal(new[] { false, true }, System.Array.ConvertAll(astar.graphs, g => g.isScanned));
        Assert.False(astar.isScanning);
        NavMesh.RebuildNavMesh();
        Assert.True(astar.graphs[0].isScanned);
        NavMesh.EnableBatchUpdate(true);
        Assert.True(astar.batchGraphUpdates);
    }

    [Fact]
    public void FailedPathIsAskedAgainThreeTimesThenReportedAndACancelledOneNeverArrives()
    {
        AStarPathNav nav = AStarPathNav.Get(new GameObject("walker"));
        int found = 0;
        nav.onFindPath = () => found++;

        // No graph is scanned yet, so the request fails and is asked again; once ground is scanned
        // the next frame brings a path and one callback.
        nav.FindPath(3, 0, 0);
        Frames(2);
        Assert.Equal(0, found);
        NavMesh.RebuildNavMesh("ground");
        Frames(1);
        Assert.Equal(1, found);
        Assert.True(nav.HasWalkablePoint);

        // A fresh, unscanned ground graph: after the retries onFindPath still runs, but with no
        // walkable point.
        astar.graphs = new NavGraph[] { new NavMeshGraph { name = "ground" } };
        nav.FindPath(0, 3, 0);
        Frames(5);
        Assert.Equal(2, found);
        Assert.False(nav.HasWalkablePoint);
        NavMesh.RebuildNavMesh("ground");

        // Cancelled at once, the request never reaches onFindPath.
        nav.FindPath(0, 3, 0);
        nav.CancelFindPath();
        Frames(2);
        Assert.Equal(2, found);
    }
}
