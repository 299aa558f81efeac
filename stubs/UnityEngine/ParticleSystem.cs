// Stand-in for the engine's ParticleSystem: play state and the settings src reads and writes; no particles are simulated.
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        private bool playing;
        private bool emissionEnabled = true;

        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float startDelay { get; set; }
        public float duration { get; set; } = 5f;
        public float playbackSpeed { get; set; } = 1f;

        public bool isPlaying => playing;

        public EmissionModule emission => new EmissionModule(this);

        // Play and Stop act on this system and the systems below it, as the engine does by default.
        public void Play()
        {
            foreach (var ps in Systems()) ps.playing = true;
        }

        public void Stop()
        {
            foreach (var ps in Systems()) ps.playing = false;
        }

        private ParticleSystem[] Systems() => gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        // A view on its system: setting enabled changes the system.
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get => system.emissionEnabled;
                set => system.emissionEnabled = value;
            }
        }
    }
}
