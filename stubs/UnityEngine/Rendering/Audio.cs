// Stand-in for the Unity engine (not Unity's code): AudioClip and AudioSource (no sound is made).
namespace UnityEngine
{
    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }
}
