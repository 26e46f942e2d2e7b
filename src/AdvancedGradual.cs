/*
 * Rebuilds a UI image's mesh as a grid of quads so that two gradients, one for color and one for
 * alpha, can be sampled at each of their keys. Each gradient runs horizontally or vertically.
 * ModifyMesh sorts the key times of both gradients into column (H) and row (V) break lists and
 * places a vertex at each crossing inside the graphic's pixel-adjusted rect. It then emits two
 * triangles per grid cell, so linear interpolation between vertices that sit exactly on keys
 * reproduces the gradient. UVs are the normalized grid coordinates, 0..1 across the rect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
[RequireComponent(typeof(Image))]
public class AdvancedGradual : BaseMeshEffect
{
    [SerializeField] private Gradient colorGradient = new Gradient();
    [SerializeField] private Gradient alphaGradient = new Gradient();
    [SerializeField] private EScrollDirection colorGradientDir;
    [SerializeField] private EScrollDirection alphaGradientDir;
    /// <summary>
    /// Inserts v into an ascending list by scanning from the end. 0 and 1 are skipped because they
    /// are already the ends, and a value exactly equal to an entry is dropped. Example: list {0,
    /// 1}, v = 0.4: 1 is not smaller, 0 is, so v goes in at index 1, giving {0, 0.4, 1}.
    /// </summary>
    private void insertToTimes(ref List<float> list, float v)
    {
        if (v == 0f || v == 1f)
        {
            return;
        }
        for (int i=list.Count-1;i>=0;--i)
        {
            float k = list[i];
            if (v == k)
            {
                return;
            }
            else if (v > k)
            {
                list.Insert(i + 1, v);
                return;
            }
        }
        list.Insert(0, v);
    }
    public override void ModifyMesh(VertexHelper vh)
    {
        // An empty mesh has nothing to draw, so it is left untouched.
        if (vh.currentVertCount == 0)
        {
            return;
        }
        // Both break lists always hold the rect's edges. Vertical keys are stored as 1 - time, so
        // gradient time 0 lands at the top (v = 1).
        List<float> timeScalesV = new List<float> { 0f, 1f };
        List<float> timeScalesH = new List<float> { 0f, 1f };
        for (int i = 0, count = colorGradient.colorKeys.Length; i < count; ++i)
        {
            if(colorGradientDir == EScrollDirection.Horizontal)
            {
                insertToTimes(ref timeScalesH, colorGradient.colorKeys[i].time);
            }
            else
            {
                insertToTimes(ref timeScalesV, 1 - colorGradient.colorKeys[i].time);
            }
        }
        for (int i = 0, count = alphaGradient.alphaKeys.Length; i < count; ++i)
        {
            if(alphaGradientDir == EScrollDirection.Horizontal)
            {
                insertToTimes(ref timeScalesH, alphaGradient.alphaKeys[i].time);
            }
            else
            {
                insertToTimes(ref timeScalesV, 1 - alphaGradient.alphaKeys[i].time);
            }
        }
        Rect rt = graphic.GetPixelAdjustedRect();
        List<List<UIVertex>> verticesArray = new List<List<UIVertex>>();
        foreach (float v in timeScalesV)
        {
            List<UIVertex> vertices = new List<UIVertex>();
            foreach (float h in timeScalesH)
            {
                UIVertex vertex = new UIVertex();
                vertex.position = new Vector3(h * rt.width + rt.x, v * rt.height + rt.y, 0);
                // Vertical sampling uses 1 - v, undoing the flip made when the keys were
                // collected, so each row samples exactly its own key time.
                Color color = colorGradient.Evaluate(colorGradientDir == EScrollDirection.Horizontal ? h : 1 - v);
                color.a = alphaGradient.Evaluate(alphaGradientDir == EScrollDirection.Horizontal ? h : 1 - v).a;
                vertex.color = color;
                vertex.uv0 = new Vector2(h, v);
                vertices.Add(vertex);
            }
            verticesArray.Add(vertices);
        }
        List<UIVertex> triangles = new List<UIVertex>();
        // Rows rise with v and columns with h. Cell (i, j) becomes bottom-left, bottom-right,
        // top-right, then top-right, top-left, bottom-left. With no interior keys the grid is 2 by
        // 2, which gives one cell and six vertices.
        for (int i = 0, iMax = verticesArray.Count - 1; i < iMax; ++i)
        {
            for (int j = 0, jMax = verticesArray[i].Count - 1; j < jMax; ++j)
            {
                triangles.Add(verticesArray[i][j]);
                triangles.Add(verticesArray[i][j + 1]);
                triangles.Add(verticesArray[i + 1][j + 1]);
                triangles.Add(verticesArray[i + 1][j + 1]);
                triangles.Add(verticesArray[i + 1][j]);
                triangles.Add(verticesArray[i][j]);
            }
        }
        // The stream replaces the mesh's vertices and indices.
        vh.AddUIVertexTriangleStream(triangles);
    }
}
