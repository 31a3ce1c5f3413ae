// Stand-in for the Unity engine (UnityEngine.UI.Graphic, MaskableGraphic): a UI element's colour and material; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultGraphicMaterial;

        public Color color = Color.white;

        [SerializeField]
        protected Material m_Material;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (_defaultGraphicMaterial == null)
                {
                    _defaultGraphicMaterial = new Material();
                    _defaultGraphicMaterial.name = "Default UI Material";
                }
                return _defaultGraphicMaterial;
            }
        }

        // As in Unity: the material set on the element, else the shared default.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
