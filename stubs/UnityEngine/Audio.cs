// Stand-in for the engine's AudioSource and AudioClip: nothing is heard; a source counts as playing until its clip's length has passed.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A blank placeholder clip (what Resources gives for missing audio) is zero seconds long.
        private AudioClip() { }

        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private float playEnd;
        private float oneShotEnd;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        // Playing from Play until the clip's length has passed (unscaled time; a looping Play does
        // not end), or while a one-shot lasts.
        public bool isPlaying => playing && (loop || Time.unscaledTime < playEnd) || Time.unscaledTime < oneShotEnd;

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playEnd = Time.unscaledTime + clip.length;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            oneShotEnd = System.Math.Max(oneShotEnd, Time.unscaledTime + clip.length);
        }
    }
}
