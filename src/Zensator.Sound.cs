using System.Collections.Generic;
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Plays the clips set in the inspector by name: one background music at a time, and one-shot effects.
    /// </summary>
    public class JSoundManager : MonoBehaviour
    {
        public static JSoundManager Instance;

        public List<AudioClip> Clips = new List<AudioClip>();

        private AudioSource _bgmSource;
        private AudioSource _effectSource;

        public void Awake()
        {
            Instance = this;
            _bgmSource = gameObject.AddComponent<AudioSource>();
            _effectSource = gameObject.AddComponent<AudioSource>();
        }

        /// <summary>
        /// With restart false, a background music of that name that is already playing goes on.
        /// </summary>
        public void PlayBGM(string name, bool loop, bool restart = true)
        {
            if (!restart && _bgmSource.isPlaying && null != _bgmSource.clip && _bgmSource.clip.name == name)
                return;
            var clip = findClip(name);
            if (null == clip)
                return;
            _bgmSource.Stop();
            _bgmSource.clip = clip;
            _bgmSource.loop = loop;
            _bgmSource.Play();
        }

        public void PlayEffectSync(string name, float volume = 1)
        {
            var clip = findClip(name);
            if (null != clip)
                _effectSource.PlayOneShot(clip, volume);
        }

        private AudioClip findClip(string name)
        {
            var clip = Clips.Find(c => null != c && c.name == name);
            if (null == clip)
                JLogger.WriteError("Unknown sound : " + name);
            return clip;
        }
    }
}
