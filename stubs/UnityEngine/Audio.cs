// Engine stand-in: a plain replacement for UnityEngine's AudioSource and AudioClip (state only; nothing is heard). No part of the game.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        private bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        // Nothing is heard, so a sound plays on until it is stopped; one-shots count as playing, as in Unity.
        public bool isPlaying => playing;

        public void Play() => playing = clip != null;
        public void PlayOneShot(AudioClip clip) => playing |= clip != null;
        public void Stop() => playing = false;
    }
}
