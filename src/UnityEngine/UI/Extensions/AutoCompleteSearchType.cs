using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// ArraySort is 0, so an unset field of this type uses it.
    /// </summary>
    public enum AutoCompleteSearchType
    {
        /// <summary>
        /// Using Array.Sort to do fast searches (recommended for fewer than 250 matches)
        /// </summary>
        ArraySort,
        /// <summary>
        /// Using Linq.OrderBy (recommended for more than 250 matches)
        /// </summary>
        Linq,
    }
}
