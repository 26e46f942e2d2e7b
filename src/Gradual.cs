/*
 * Tints a UI graphic's quads with four corner colors. ModifyMesh copies the mesh into a reused
 * triangle list, recolors it and writes it back, and skips all of this while the effect is
 * inactive. ApplyGradient walks the list six vertices at a time, treating each group as one quad's
 * two triangles. It bounds each quad from its first triangle, and ChangeColor picks a corner color
 * for each vertex from where that vertex sits within those bounds. SetDirty asks the graphic to
 * rebuild its vertices so that color changes show.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class Gradual : BaseMeshEffect
{
    public UnityEngine.Color LeftUpColor = UnityEngine.Color.white;
    public UnityEngine.Color LeftDownColor = UnityEngine.Color.grey;
    public UnityEngine.Color RightUpColor = UnityEngine.Color.white;
    public UnityEngine.Color RightDownColor = UnityEngine.Color.grey;
    /// <summary>
    /// Reused between rebuilds so that no new list is allocated each time.
    /// </summary>
    List<UIVertex> mVertexList;

    public override void ModifyMesh(VertexHelper vh)
    {
        if(!IsActive())
        {
            return;
        }
        if(mVertexList == null)
        {
            mVertexList = new List<UIVertex>();
        }
        vh.GetUIVertexStream(mVertexList);
        ApplyGradient(mVertexList);
        vh.Clear();
        vh.AddUIVertexTriangleStream(mVertexList);
    }

    public void SetDirty()
    {
        graphic.SetVerticesDirty();
    }

    void ApplyGradient(List<UIVertex> vertexList)
    {
        // The stream is read as two triangles per quad. The bounds come from the first triangle
        // only, which for an axis-aligned quad covers three of its four corners and so its full
        // extent.
        for (int index = 0; index < vertexList.Count; index += 6)
        {
            var position = vertexList[index].position;

            float minx = position.x, maxx = position.x, miny = position.y, maxy = position.y;

            position = vertexList[index + 1].position;
            // else-if is enough, because once the minimum and maximum are set, a value below the
            // minimum can't also be above the maximum.
            if (position.x < minx)
            {
                minx = position.x;
            }
            else if (position.x > maxx)
            {
                maxx = position.x;
            }
            if (position.y < miny)
            {
                miny = position.y;
            }
            else if (position.y > maxy)
            {
                maxy = position.y;
            }

            position = vertexList[index + 2].position;
            if (position.x < minx)
            {
                minx = position.x;
            }
            else if (position.x > maxx)
            {
                maxx = position.x;
            }
            if (position.y < miny)
            {
                miny = position.y;
            }
            else if (position.y > maxy)
            {
                maxy = position.y;
            }

            ChangeColor(vertexList, index, minx, maxx, miny, maxy);
            ChangeColor(vertexList, index + 1, minx, maxx, miny, maxy);
            ChangeColor(vertexList, index + 2, minx, maxx, miny, maxy);
            ChangeColor(vertexList, index + 3, minx, maxx, miny, maxy);
            ChangeColor(vertexList, index + 4, minx, maxx, miny, maxy);
            ChangeColor(vertexList, index + 5, minx, maxx, miny, maxy);
        }
    }

    void ChangeColor(List<UIVertex> verList, int index, float minx, float maxx, float miny, float maxy)
    {
        var vertex = verList[index];
        var position = vertex.position;

        // A vertex within 0.5 units of the left or bottom bound counts as on that edge. Example:
        // with bounds x 0..100 and y 0..50, vertex (100, 0) is right and bottom, so it gets
        // RightDownColor.
        if (position.x < minx || position.x - minx < 0.5f)
        {
            if (position.y < miny || position.y - miny < 0.5f)
            {
                vertex.color = LeftDownColor;
            }
            else
            {
                vertex.color = LeftUpColor;
            }
        }
        else
        {
            if (position.y < miny || position.y - miny < 0.5f)
            {
                vertex.color = RightDownColor;
            }
            else
            {
                vertex.color = RightUpColor;
            }
        }

        verList[index] = vertex;
    }
}
