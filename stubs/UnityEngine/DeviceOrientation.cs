// Stand-in for Unity's DeviceOrientation: how the device is held.
namespace UnityEngine
{
    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown,
    }
}
