// Stand-in for the Unity engine (UnityEngine.ParticleSystem): holds its settings and knows, by the clock, whether it is still alive; no particles are drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // As in Unity: a view on its particle system, so setting it on a copy changes the system.
        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system.enableEmission; }
                set { _system.enableEmission = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(_system.emissionRate); }
                set { _system.emissionRate = value.constant; }
            }
        }

        public bool loop = true;
        public float duration = 5f;
        public float startLifetime = 5f;
        public float startSize = 1f;
        public Color startColor = Color.white;
        public bool enableEmission = true;
        public float emissionRate = 10f;

        private bool _played;
        private float _playTime;

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system._played = true;
                system._playTime = Time.time;
            }
        }

        // Alive from Play while looping, else until the last particles emitted at the end of the duration have lived out.
        public bool IsAlive(bool withChildren)
        {
            if (!withChildren)
            {
                return IsAliveSelf();
            }
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                if (system.IsAliveSelf())
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsAliveSelf()
        {
            if (!_played)
            {
                return false;
            }
            return loop || Time.time < _playTime + duration + startLifetime;
        }
    }
}
