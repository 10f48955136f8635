// Stand-in for UnityEngine.UI.HorizontalLayoutGroup: the engine's layout pass places the active
// children left to right (by sizeDelta.x plus spacing), centred on this object.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;
    }
}
