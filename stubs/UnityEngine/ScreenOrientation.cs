// Stand-in for Unity's ScreenOrientation: the screen's locked orientation or auto rotation.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation,
    }
}
