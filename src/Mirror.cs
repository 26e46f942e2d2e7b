/*
 * Mesh effect for an Image that flips its vertices in place or appends mirrored copies of them,
 * using the graphic's pixel-adjusted rect. The steps run in a fixed order: horizontal flip,
 * vertical flip, horizontal mirror, then vertical mirror. Because each mirror step doubles the
 * vertex list, enabling both mirrors yields four copies of the original mesh. The processed
 * triangle stream is then handed back to the VertexHelper.
 */
using UnityEngine;
using UnityEngine.UI;


[AddComponentMenu("UI/Effects/Mirror")]
[RequireComponent(typeof(Image))]
public class Mirror : BaseMeshEffect
{
    [SerializeField]
    private bool HorFlip = false;

    [SerializeField]
    private bool VerFlip = false;

    /// <summary>
    /// This flag is not serialized. When set, mirror steps first squeeze the originals into the
    /// first half of the rect and reflect about its center instead of an edge.
    /// </summary>
    bool InnerMirror = false;

    [SerializeField]
    private bool HorMirror = false;

    [SerializeField]
    private bool VerMirror = false;

    public override void ModifyMesh(VertexHelper vh)
    {
        // Returns early when no option is enabled, so the mesh is left untouched in that case.
        if (!IsActive() || (!HorMirror && !HorFlip && !VerMirror && !VerFlip))
            return;
        if (vh.currentVertCount == 0)
            return;
        System.Collections.Generic.List<UIVertex> stream = new System.Collections.Generic.List<UIVertex>();
        // The helper supplies a triangle list, three vertices per triangle, so appended copies
        // form whole triangles.
        vh.GetUIVertexStream(stream);
        Rect r = graphic.GetPixelAdjustedRect();

        if (HorFlip)
        {
            MirrorVerts(r, stream, true, false);
        }
        if (VerFlip)
        {
            MirrorVerts(r, stream, false, false);
        }
        if (HorMirror)
        {
            MirrorVerts(r, stream, true, true);
        }
        if (VerMirror)
        {
            MirrorVerts(r, stream, false, true);
        }
        vh.AddUIVertexTriangleStream(stream);
    }

    /// <summary>
    /// With AddToList false, each vertex is reflected in place about the rect center; for example,
    /// with x 0 and width 100, a vertex at x 30 moves to 70. With AddToList true, a reflected copy
    /// is appended instead.
    /// </summary>
    private void MirrorVerts(Rect rect, System.Collections.Generic.List<UIVertex> listVertex, bool isHorizontal, bool AddToList = true)
    {
        // The count is captured before the loop, so copies appended during the loop are not
        // processed again.
        int count = listVertex.Count;
        UIVertex vertex = default(UIVertex);
        // Horizontal mirrors reflect about the right edge and vertical mirrors about the lower
        // edge, rect.y. For example, with rect.y -50, a vertex at y 20 gets a copy at -120.
        Vector2 edge = new Vector2(rect.x + rect.width, rect.y);
        Vector3 position;
        for (int i = 0; i < count; ++i)
        {
            vertex = listVertex[i];
            position = vertex.position;
            if (AddToList && InnerMirror)
            {
                if (isHorizontal)
                {
                    position.x = rect.x + (position.x - rect.x) * 0.5f;
                }
                else
                {
                    position.y = rect.y + (position.y - rect.y) * 0.5f;
                }
                vertex.position = position;
                listVertex[i] = vertex;
            }

            if (isHorizontal)
            {
                // Reflecting a value p about an axis a gives 2a - p. For example, with right edge
                // 100, x 30 becomes 170, so the copy sits beside the original.
                position.x = ((!InnerMirror && AddToList) ? edge.x : rect.center.x) * 2 - position.x;
            }
            else
            {
                position.y = ((!InnerMirror && AddToList) ? edge.y : rect.center.y) * 2 - position.y;
            }
            vertex.position = position;

            if (AddToList)
            {
                listVertex.Add(vertex);
            }
            else
            {
                listVertex[i] = vertex;
            }
        }
    }
}
