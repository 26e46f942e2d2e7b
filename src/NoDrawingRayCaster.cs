/*
 * A Graphic that draws nothing, since its mesh is emptied and dirty calls are ignored, yet it
 * still takes part in UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoDrawingRayCaster : Graphic
{
    public override void SetMaterialDirty() { return; }
    public override void SetVerticesDirty() { return; }
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
