/*
 * Keeps one music source and one effects source, both added in Awake, which also sets the static
 * instance, so callers need Awake to have run first. Each play loads its clip from Resources by
 * path and replaces what that source held, so a new effect cuts off the one before it.
 */
using UnityEngine;

namespace MyClasses
{
    /// <summary>
    /// Plays background music and sound effects loaded from Resources, vibrates, and holds the
    /// rotation switch (for this run only).
    /// </summary>
    public class MySoundManager : MonoBehaviour
    {
        private static MySoundManager _instance;

        private AudioSource _bgmSource;
        private AudioSource _sfxSource;

        public static MySoundManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Not saved anywhere; starts false on each run.
        /// </summary>
        public bool IsEnableRotate { get; set; }

        void Awake()
        {
            _instance = this;
            _bgmSource = gameObject.AddComponent<AudioSource>();
            _sfxSource = gameObject.AddComponent<AudioSource>();
        }

        public void PlaySFX(string path, float delay = 0f)
        {
            _sfxSource.clip = Resources.Load<AudioClip>(path);
            _sfxSource.PlayDelayed(delay);
        }

        public void PlayBGM(string path, bool isLoop, float delay)
        {
            _bgmSource.clip = Resources.Load<AudioClip>(path);
            _bgmSource.loop = isLoop;
            _bgmSource.PlayDelayed(delay);
        }

        public void Vibrate()
        {
            Handheld.Vibrate();
        }
    }
}
