/*
 * Names the resolution modes: none, per segment, or per line.
 */
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public enum ResolutionMode
    {
        None,
        PerSegment,
        PerLine,
    }
}
