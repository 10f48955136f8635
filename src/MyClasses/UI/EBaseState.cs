/*
 * Names the lifecycle stages that MyUGUIManager steps each scene and popup through.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace MyClasses.UI
{
    public enum EBaseState
    {
        Idle,
        LoadAssetBundle,
        Init,
        Enter,
        Visible,
        Update,
        Exit,
        Invisible,
    }
}
