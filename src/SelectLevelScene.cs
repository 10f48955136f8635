using MyClasses.UI;

/// <summary>
/// Level select scene. It only holds the UILevel cells of its view, which wire their own clicks
/// and show their lock and stars each time the scene is shown.
/// </summary>
public class SelectLevelScene : MyUGUIScene
{
    public SelectLevelScene(ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f)
        : base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration)
    {

    }

    public override void OnUGUIBackKey()
    {
        MyUGUIManager.Instance.Back();
    }
}
