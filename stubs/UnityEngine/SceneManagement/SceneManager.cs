// Stand-in for Unity's SceneManagement namespace: the game imports it but calls nothing in it.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The game switches views through its own MyUGUIManager, not Unity scenes.
    }
}
