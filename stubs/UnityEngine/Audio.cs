// Stand-in for UnityEngine (Unity engine): AudioClip and AudioSource. Nothing is heard; what
// would be heard is written to AudioSource.Played for the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Host: a clip known by its name only.</summary>
        public AudioClip(string name) { this.name = name; }
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>What was heard, in order: a one-shot's clip name, or "play " + clip name.</summary>
        public static readonly List<string> Played = new List<string>();

        [SerializeField] AudioClip audioClip;
        [SerializeField] float audioVolume = 1f;
        [SerializeField] int audioPriority = 128;
        [SerializeField] bool audioLoop;
        bool playing;

        public AudioClip clip { get { return audioClip; } set { audioClip = value; } }
        public float volume { get { return audioVolume; } set { audioVolume = Mathf.Clamp01(value); } }
        public int priority { get { return audioPriority; } set { audioPriority = Mathf.Clamp(value, 0, 256); } }
        public bool loop { get { return audioLoop; } set { audioLoop = value; } }

        /// <summary>A clip plays until stopped (clips are known by name only, with no length).</summary>
        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = audioClip != null;
            if (playing && audioVolume > 0f) Played.Add("play " + audioClip.name);
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && audioVolume > 0f) Played.Add(clip.name);
        }
    }
}
