// Stand-in for the Unity engine (UnityEngine.UI.InputField): holds its text; setting a different text fires onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected string m_Text = "";

        public OnChangeEvent onValueChanged = new OnChangeEvent();

        // The child Text that shows the field's text, as in Unity.
        public Text textComponent;

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value == null ? "" : value;
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                if (textComponent != null)
                {
                    textComponent.text = m_Text;
                }
                onValueChanged.Invoke(m_Text);
            }
        }
    }
}
