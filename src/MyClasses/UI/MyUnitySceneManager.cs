using UnityEngine;

namespace MyClasses.UI
{
    /// <summary>
    /// Idle is 0, so an unset field of this type is Idle.
    /// </summary>
    public enum EUnitySceneState
    {
        Idle,

        Unload,//Out
        Unloading,
        Load,//In
        Loading,
        PosLoad,
        Update
    }

    /// <summary>
    /// All main unity scene of this game
    /// </summary>
    public enum EUnitySceneID
    {
        MainUnityScene = 0,
    }
}
