using UnityEngine;

namespace MyClasses.UI
{
    /// <summary>
    /// A scene of the UI: its view (instantiated by MyUGUIManager) and the lifecycle the manager drives.
    /// </summary>
    public class MyUGUIScene
    {
        public ESceneID ID { get; private set; }
        public string PrefabName { get; private set; }
        public GameObject GameObject { get; internal set; }
        public EBaseState State { get; internal set; }

        /// <summary>
        /// The load, HUD and fade options are taken for the subclasses' signatures; this framework
        /// neither preloads, hides a HUD nor fades.
        /// </summary>
        public MyUGUIScene(ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f)
        {
            ID = id;
            PrefabName = prefabName;
        }

        public virtual void OnUGUIInit()
        {
        }

        public virtual void OnUGUIEnter()
        {
        }

        /// <summary>
        /// Called each frame after Enter until it returns true.
        /// </summary>
        public virtual bool OnUGUIVisible()
        {
            return true;
        }

        public virtual void OnUGUIUpdate(float deltaTime)
        {
        }

        public virtual void OnUGUIExit()
        {
        }

        /// <summary>
        /// Called each frame after Exit until it returns true; then the view is hidden.
        /// </summary>
        public virtual bool OnUGUIInvisible()
        {
            return true;
        }

        public virtual void OnUGUIBackKey()
        {
        }

        protected static GameObject Instantiate(GameObject original)
        {
            return Object.Instantiate(original);
        }

        protected static void DestroyImmediate(Object obj)
        {
            Object.DestroyImmediate(obj);
        }
    }
}
