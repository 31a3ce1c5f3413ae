// Stand-in for the Unity engine (UnityEngine.Animator): holds the parameters set on it; no animation is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<string, bool> _bools;

        public void SetTrigger(string name)
        {
            SetBool(name, true);
        }

        public void SetBool(string name, bool value)
        {
            if (_bools == null)
            {
                _bools = new Dictionary<string, bool>();
            }
            _bools[name] = value;
        }

        // As in Unity, a trigger reads as a bool parameter.
        public bool GetBool(string name)
        {
            bool value;
            return _bools != null && _bools.TryGetValue(name, out value) && value;
        }
    }
}
