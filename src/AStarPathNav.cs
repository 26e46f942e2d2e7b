using UnityEngine;
using Pathfinding;
using System;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class AStarPathNav : MonoBehaviour {


	public Action onFindPath;

	Path path;

	Seeker seeker;

	int curIndex;

	int retries;

	void Awake() {
		seeker = this.GetComponentDefault<Seeker>();
	}


	public static AStarPathNav Get(GameObject obj)
	{
		if(obj == null) return null;

		return obj.GetComponentDefault<AStarPathNav>();
	}

	public void CancelFindPath()
	{
		seeker.CancelCurrentPathRequest(true);
	}

	/// <summary>
	/// The callback claims the new path and releases the one it replaces. A failed path is released
	/// and the same request is issued again, up to three tries; then the held path is cleared and
	/// onFindPath is called with no walkable point.
	/// </summary>
	public void FindPath(Vector3 start, Vector3 end)
	{
		seeker.StartPath(start, end, (Path p) =>
		{
		    p.Claim(this);
			if(!p.error) {
                curIndex = retries = 0;
				if (path != null) {
                    path.Release(this);
				}
				path = p;

                if (onFindPath != null) {
					onFindPath();
				}
			}
			else {
                p.Release(this);
				if(++retries < 3) {
					this.FindPath(start, end);
				}
				else {
					retries = 0;
					ClearPath();
					if (onFindPath != null) {
						onFindPath();
					}
				}
			}
		});

	}

	public void FindPath(float x, float y, float z)
	{
		Vector3 start = this.transform.position;
		Vector3 end = new Vector3(x, y, z);
		FindPath(start, end);
	}

	/// <summary>
	/// Index 0 is the start point, so the first call gives point 1. Past the last point it gives 0,
	/// 0, 0.
	/// </summary>
	public void GetNextPoint(out float x, out float y, out float z)
	{
		x = y = z = 0;
		if(++curIndex < path.vectorPath.Count) {
			var vec = path.vectorPath[curIndex];
			x = vec.x;
			y = vec.y;
			z = vec.z;
		}
	}

	/// <summary>
	/// True while a point after the current index remains.
	/// </summary>
	public bool HasWalkablePoint
	{
		get {
			if(path == null) {
				return false;
			}
			return curIndex + 1 < path.vectorPath.Count;
		}

	}

	public void ClearPath()
	{
		if(path != null) {
			path.Release(this);
		}
        path = null;
		curIndex = 0;
	}

    /// <summary>
    /// Releases the claimed path and drops the callback.
    /// </summary>
    void OnDestroy()
    {
		onFindPath = null;

		if(path != null) {
            path.Release(this);
            path = null;
		}
    }

}
