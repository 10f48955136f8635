// Stand-in for Unity's AudioSource: a device; it only logs what it plays.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;
        [SerializeField]
        private bool m_Loop;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public void PlayDelayed(float delay)
        {
            // Only logs; Unity's plays the clip after delay seconds.
            Debug.Log("play " + (m_Clip == null ? "nothing" : m_Clip.name) + (m_Loop ? " loop" : "") + " after " + delay + "s");
        }

        public void Stop()
        {
            Debug.Log("stop " + (m_Clip == null ? "nothing" : m_Clip.name));
        }
    }
}
