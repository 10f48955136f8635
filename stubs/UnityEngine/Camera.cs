// Stand-ins for UnityEngine.Camera and Canvas: the UI is a screen-space canvas, so world x,y are
// screen pixels; the engine keeps each canvas at the screen's centre.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public sealed class Canvas : Behaviour
    {
    }
}
