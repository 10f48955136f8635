namespace UnityEngine.UI.Extensions.ColorPicker
{ 
    /// <summary>
    /// Every module will use the same color components to define the values.
    /// </summary>
    public enum ColorValues
    {
        /// <summary>
        /// R is 0. HSV entries follow the RGBA ones.
        /// </summary>
        R,
        G,
        B,
        A,
        Hue,
        Saturation,
        Value
    }
}
