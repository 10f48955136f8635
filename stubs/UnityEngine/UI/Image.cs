// Stand-in for Unity's UI Image: which sprite it shows (nothing is drawn; the host prints the sprite's name).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
