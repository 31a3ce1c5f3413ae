/*
 * Recolors a UI graphic's vertices with a two-color gradient along its height or width. ModifyMesh
 * first finds the mesh's extent on the chosen axis from the vertex stream. It then rewrites each
 * vertex's color by its position within that extent, shifted by Offset.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    [SerializeField] public GradientType gradientType;

    [SerializeField] Color32 StartColor = Color.white;
    [SerializeField] Color32 EndColor = Color.black;

    [SerializeField] [Range(-1.5f, 1.5f)] public float Offset;

    public enum GradientType
    {
        Vertical,
        Horizontal
    }

    public override void ModifyMesh(VertexHelper helper)
    {
        // Skips work when the effect is disabled or the mesh is empty, since vertices[0] below
        // would not exist.
        if (!IsActive() || helper.currentVertCount == 0)
            return;

        List<UIVertex> vertices = new List<UIVertex>();
        helper.GetUIVertexStream(vertices);

        int tVetexCount = vertices.Count;

        switch (gradientType)
        {
            case GradientType.Vertical:

                float tMin = vertices[0].position.y;
                float tMax = vertices[0].position.y;
                float currY = 0;

                // Vertex 0 seeds both bounds, so the scan stops at index 1.
                for (int i = tVetexCount - 1; i >= 1; i--)
                {
                    currY = vertices[i].position.y;
                    if (currY > tMax)
                        tMax = currY;
                    else if (currY < tMin)
                        tMin = currY;
                }

                float tUIElementHeight = 1 / (tMax - tMin);

                UIVertex uiVertex = new UIVertex();
                for (int i = 0; i < helper.currentVertCount; i++)
                {
                    helper.PopulateUIVertex(ref uiVertex, i);
                    // A vertex at the bottom (tMin) gets t = 0 and EndColor, and one at the top
                    // gets t = 1 and StartColor. Color32.Lerp clamps t, so Offset 0.5 makes the
                    // lower half solid EndColor.
                    uiVertex.color = Color32.Lerp(EndColor, StartColor, ((uiVertex.position.y - tMin) * tUIElementHeight) - Offset);
                    helper.SetUIVertex(uiVertex, i);
                }

                break;
            case GradientType.Horizontal:

                float tMin2 = vertices[0].position.x;
                float tMax2 = vertices[0].position.x;
                float currX = 0;

                for (int i = tVetexCount - 1; i >= 1; i--)
                {
                    currX = vertices[i].position.x;
                    if (currX > tMax2)
                        tMax2 = currX;
                    else if (currX < tMin2)
                        tMin2 = currX;
                }

                // The divisor is negative, so x = tMax2 gives t = 0 (EndColor) and x = tMin2 gives
                // t = 1 (StartColor): the gradient runs from StartColor on the left to EndColor on
                // the right.
                float tUIElementWidth = 1 / (tMin2 - tMax2);

                UIVertex uiVertex2 = new UIVertex();
                for (int i = 0; i < helper.currentVertCount; i++)
                {
                    helper.PopulateUIVertex(ref uiVertex2, i);
                    uiVertex2.color = Color32.Lerp(EndColor, StartColor, ((uiVertex2.position.x - tMax2) * tUIElementWidth) - Offset);
                    helper.SetUIVertex(uiVertex2, i);
                }

                break;
        }
    }
}
