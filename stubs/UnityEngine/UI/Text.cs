// Stand-in for the Unity engine (UnityEngine.UI.Text): holds its text and font size; the preferred width is a plain estimate.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;

        // No font is rendered: about half the font size per character.
        public virtual float preferredWidth
        {
            get { return (text == null ? 0 : text.Length) * fontSize * 0.5f; }
        }
    }
}
