// Stand-in for Unity's Handheld: a device; vibration only logs.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("Vibrate");
        }
    }
}
