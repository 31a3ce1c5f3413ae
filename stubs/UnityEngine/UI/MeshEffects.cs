// Stand-in for the Unity engine (UnityEngine.UI.BaseMeshEffect, Shadow, Outline): mesh modifiers of a UI element; Shadow and Outline only hold their values.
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

        /// <summary>
        /// Unity's Shadow adds offset, tinted copies of the vertices; this one leaves the mesh
        /// unchanged.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh)
        {
        }
    }

    public class Outline : Shadow
    {
    }
}
