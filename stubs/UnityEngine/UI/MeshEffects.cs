// Stand-in for the Unity engine (UnityEngine.UI.BaseMeshEffect, Shadow, Outline): mesh modifiers of a UI element, with Unity's vertex formulas.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public bool useGraphicAlpha = true;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            List<UIVertex> vertices = new List<UIVertex>();
            vh.GetUIVertexStream(vertices);
            List<UIVertex> output = new List<UIVertex>();
            AddShadow(vertices, output, effectDistance.x, effectDistance.y);
            output.AddRange(vertices);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }

        // A copy of the vertices, moved by (x, y) and coloured with effectColor, drawn under the originals.
        protected void AddShadow(List<UIVertex> vertices, List<UIVertex> output, float x, float y)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                UIVertex vertex = vertices[i];
                vertex.position = vertex.position + new Vector3(x, y, 0f);
                Color32 color = effectColor;
                if (useGraphicAlpha)
                {
                    color.a = (byte)(color.a * vertices[i].color.a / 255);
                }
                vertex.color = color;
                output.Add(vertex);
            }
        }
    }

    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            List<UIVertex> vertices = new List<UIVertex>();
            vh.GetUIVertexStream(vertices);
            List<UIVertex> output = new List<UIVertex>();
            AddShadow(vertices, output, effectDistance.x, effectDistance.y);
            AddShadow(vertices, output, effectDistance.x, -effectDistance.y);
            AddShadow(vertices, output, -effectDistance.x, effectDistance.y);
            AddShadow(vertices, output, -effectDistance.x, -effectDistance.y);
            output.AddRange(vertices);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }
    }
}
