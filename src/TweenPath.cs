/*
 * Moves the transform along a list of waypoints in local or world space. It first places the
 * transform at from, or keeps its position when currentAsFrom is set. The list can be filled at
 * runtime with RegisterPathPoint and emptied with ClearPath.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[AddComponentMenu("Tween/Tween Path")]
public class TweenPath : TweenBase
{
    [Space(5f)]
    [Header("Position3D")]
    public Vector3 from = Vector3.zero;

    [Space(5f)]
    [Header("Position 3D of path")]
    public List<Vector3> path = new List<Vector3>();

    public bool localMove = false;

    protected override Tweener OnTween()
    {
        // With no m_rc or an empty or null list there is nothing to build, so null is returned.
        if(!m_rc || path == null || path.Count == 0) {
            return null;
        }

        if(localMove) {
            Vector3 t = m_rc.localPosition;
            Vector3 s = currentAsFrom ? t : from;
            m_rc.localPosition = s;
            // The list is copied to an array on each play, so points registered later apply only
            // to the next play.
            return m_rc.DOLocalPath(path.ToArray(), duration);
        }
        else {
            Vector3 t = m_rc.position;
            Vector3 s = currentAsFrom ? t : from;
            m_rc.position = s;
            return m_rc.DOPath(path.ToArray(), duration);
        }
    }

    public void ClearPath() {
        path.Clear();
    }

    public void RegisterPathPoint(float x, float y, float z) {
        this.path.Add(new UnityEngine.Vector3(x, y, z));
    }
}
