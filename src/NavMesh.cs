/*
 * Keeps one scene-wide NavMesh component in a static field and rescans the A* graphs on request.
 * Awake registers the instance and OnDestroy clears it; Start looks up the scene's AstarPath and
 * throws if there is none. Both rebuild methods do nothing until the instance and its AstarPath
 * are set, so they have no effect before Start has run.
 */
using Pathfinding;
using UnityEngine;


[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public class NavMesh : MonoBehaviour {

    static NavMesh ins;
    AstarPath astar;

    void Awake()
    {
        ins = this;
    }

	void Start()
	{
        astar = GameObject.FindObjectOfType<AstarPath>();

		if(astar == null)
			throw new System.Exception("Fetal error. this map has not astar path");

		astar.heuristic = Heuristic.None;	//寻路启发 设置为无，才能达到最短路径
    }

	public static void Init()
	{
		if(ins == null) {
			NavMesh mesh = new GameObject("NavMeshManager").GetComponentDefault<NavMesh>();

			mesh.transform.localScale = Vector3.one;
			mesh.transform.localRotation = Quaternion.identity;
		}
	}

    public static void RebuildNavMesh()
    {
        if (ins == null || ins.astar == null) {
			return;
		}

        if (null == AstarPath.active) {
            return;
        }

        // While a scan is already running, the request is only recorded in bDirty and no new scan
        // is started.
        if (AstarPath.active.isScanning) {
            bDirty = true;
            return;
        }

		// Enumerating every progress step of ScanAsync, with an empty loop body, runs the whole
		// scan before the method returns.
		var progressList = AstarPath.active.ScanAsync();

		foreach(var item in progressList) {
			
		}
    }

    public static void EnableBatchUpdate(bool bEnable) {
        AstarPath.active.batchGraphUpdates = bEnable;
    }

	public static void RebuildNavMesh(string name)
	{
		if(ins == null || ins.astar == null) {
			return;
		}
    
		var graphs = ins.astar.graphs;

		if(graphs == null || graphs.Length == 0) {
			return;
		}

		// Only the first graph with a matching name is scanned; if no name matches, nothing
		// happens.
		foreach(var graph in graphs) {
			if(graph.name.Equals(name)) {
				foreach(var item in AstarPath.active.ScanAsync(graph)) {
				}
				break;
			}
		}
	}

    void OnDestroy() {
        ins = null;
    }
    private static bool bDirty;


}
