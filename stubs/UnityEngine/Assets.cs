// Stand-ins for Unity's asset types made by Resources.Load: the name is the file's base name.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }

    public sealed class Font : Object
    {
        internal Font()
        {
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        internal TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }
}
