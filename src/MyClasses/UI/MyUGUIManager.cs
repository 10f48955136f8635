/*
 * Keeps one view object per scene ID and per popup ID, builds it from a prefab the first time it
 * is shown, and then reuses it. Each show runs Init once, then Enter, sets Visible and later
 * Update. A replaced scene runs Exit, is marked Invisible and is parked until it is ready to be
 * switched off. Awake fills the ID tables and sets Instance, so it must run before any show call.
 * Start then opens the main menu. Update moves views from Visible to Update, finishes exiting
 * scenes and routes the Escape key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyClasses.UI
{
    /// <summary>
    /// All scene of this game
    /// </summary>
    public enum ESceneID
    {
        MainMenuScene = 0,
        GamePlayScene,
        SelectLevelScene,
        DaillyChallengeScene,
        StartupScene,
        GamePlaySceneLandscape,
        ChangeSkinScene,
        DaillyChallengeSceneLandscape,
    }

    /// <summary>
    /// All popup of this game
    /// </summary>
    public enum EPopupID
    {
        Dialog0ButtonPopup = 0,
        Dialog1ButtonPopup,
        Dialog2ButtonsPopup,
        CustomPopup,
        WinningPopup,
        DailyPopup,
        RandomPopup,
        LevelDetailPopup,
        LosePopup,
        TutorialPopup,
        SettingPopup,
        TrophyPopup,
        RatingPopup,
        WinningResultPopup,
        PopupNotification,
    }

    /// <summary>
    /// duration of a toast
    /// </summary>
    public enum EToastDuration
    {
        Short = 2,
        Medium = 4,
        Long = 6,
    }

    /// <summary>
    /// speed of a running text
    /// </summary>
    public enum ERunningTextSpeed
    {
        Slow = 50,
        Normal = 100,
        Fast = 200,
    }

    /// <summary>
    /// Shows scenes and popups by ID: makes their views under the canvas, drives their lifecycle each
    /// frame, remembers the scenes shown for Back() and passes the back key to the topmost one.
    /// </summary>
    public class MyUGUIManager : MonoBehaviour
    {
        /// <summary>
        /// Joined with each view's PrefabName to form the path given to
        /// MyResourceManager.LoadPrefab, for example "Prefabs/Scenes/" + "MainMenuScene".
        /// </summary>
        private const string SCENE_PATH = "Prefabs/Scenes/";
        private const string POPUP_PATH = "Prefabs/Popups/";

        /// <summary>
        /// Set in Awake, so it stays null until then; if a second manager wakes up, it replaces the
        /// first.
        /// </summary>
        private static MyUGUIManager _instance;

        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private Camera _camera;

        /// <summary>
        /// Keyed by each view's own ID; the same scene class can sit under two IDs as two separate
        /// instances.
        /// </summary>
        private Dictionary<ESceneID, MyUGUIScene> _scenes = new Dictionary<ESceneID, MyUGUIScene>();
        private Dictionary<EPopupID, MyUGUIPopup> _popups = new Dictionary<EPopupID, MyUGUIPopup>();
        private MyUGUIScene _currentScene;
        /// <summary>
        /// Every ShowScene appends here, including the call made by Back, so the list grows with
        /// each forward show.
        /// </summary>
        private List<ESceneID> _history = new List<ESceneID>();
        /// <summary>
        /// Scenes whose Exit has run but which are still active until their OnUGUIInvisible returns
        /// true.
        /// </summary>
        private List<MyUGUIScene> _exitingScenes = new List<MyUGUIScene>();
        /// <summary>
        /// Kept in show order, so the last entry is the topmost popup and receives Escape first.
        /// </summary>
        private List<MyUGUIPopup> _openPopups = new List<MyUGUIPopup>();

        public static MyUGUIManager Instance
        {
            get { return _instance; }
        }

        public Canvas Canvas
        {
            get { return _canvas; }
        }

        public Camera Camera
        {
            get { return _camera; }
        }

        public MyUGUIScene CurrentScene
        {
            get { return _currentScene; }
        }

        /// <summary>
        /// IDs not registered here, such as StartupScene or TutorialPopup, throw
        /// KeyNotFoundException when shown.
        /// </summary>
        void Awake()
        {
            _instance = this;

            _AddScene(new MainMenuScene(ESceneID.MainMenuScene, "MainMenuScene", false));
            _AddScene(new GameplayScene(ESceneID.GamePlayScene, "GamePlayScene", false));
            _AddScene(new GameplayScene(ESceneID.GamePlaySceneLandscape, "GamePlaySceneLandscape", false));
            _AddScene(new SelectLevelScene(ESceneID.SelectLevelScene, "SelectLevelScene", false));
            _AddScene(new DailyChallengeScene(ESceneID.DaillyChallengeScene, "DaillyChallengeScene", false));
            _AddScene(new DailyChallengeScene(ESceneID.DaillyChallengeSceneLandscape, "DaillyChallengeSceneLandscape", false));
            _AddScene(new ChangeSkinScene(ESceneID.ChangeSkinScene, "ChangeSkinScene", false));

            _AddPopup(new MyUGUIPopup2Buttons(EPopupID.Dialog2ButtonsPopup, "Dialog2ButtonsPopup"));
            _AddPopup(new WinningPopup(EPopupID.WinningPopup, "WinningPopup"));
            _AddPopup(new DailyPopup(EPopupID.DailyPopup, "DailyPopup"));
            _AddPopup(new RandomPopup(EPopupID.RandomPopup, "RandomPopup"));
            _AddPopup(new LevelDetailPopup(EPopupID.LevelDetailPopup, "LevelDetailPopup"));
            _AddPopup(new LosePopup(EPopupID.LosePopup, "LosePopup"));
            _AddPopup(new SettingPopup(EPopupID.SettingPopup, "SettingPopup"));
            _AddPopup(new TrophyPopup(EPopupID.TrophyPopup, "TrophyPopup"));
            _AddPopup(new RatingPopup(EPopupID.RatingPopup, "RatingPopup"));
            _AddPopup(new WinningResultPopup(EPopupID.WinningResultPopup, "WinningResultPopup"));
            _AddPopup(new PopupNotification(EPopupID.PopupNotification, "PopupNotification"));
        }

        void Start()
        {
            ShowScene(ESceneID.MainMenuScene, false);
        }

        void Update()
        {
            // A scene that exited is hidden once it reports it is invisible.
            for (int i = _exitingScenes.Count - 1; i >= 0; i--)
            {
                // The loop runs backward so that Remove can drop the current entry without
                // skipping the next one.
                MyUGUIScene exiting = _exitingScenes[i];
                if (exiting.OnUGUIInvisible())
                {
                    exiting.GameObject.SetActive(false);
                    // Marking the scene Idle is enough, because its GameObject is kept and the
                    // next show only reactivates it.
                    exiting.State = EBaseState.Idle;
                    _exitingScenes.Remove(exiting);
                }
            }

            // The open popup handles Escape first; the scene gets it only when no popup is open.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (_openPopups.Count > 0)
                {
                    _openPopups[_openPopups.Count - 1].OnUGUIBackKey();
                }
                else if (_currentScene != null)
                {
                    _currentScene.OnUGUIBackKey();
                }
            }

            MyUGUIScene scene = _currentScene;
            if (scene != null)
            {
                // A view stays at Visible until OnUGUIVisible returns true, possibly over several
                // frames, and its first OnUGUIUpdate runs on the frame after that.
                if (scene.State == EBaseState.Visible && scene.OnUGUIVisible())
                {
                    scene.State = EBaseState.Update;
                }
                else if (scene.State == EBaseState.Update)
                {
                    scene.OnUGUIUpdate(Time.deltaTime);
                }
            }

            // The copy lets hooks change _openPopups, for example through RemovePopup, without
            // breaking this enumeration.
            foreach (MyUGUIPopup popup in _openPopups.ToArray())
            {
                if (popup.State == EBaseState.Visible && popup.OnUGUIVisible())
                {
                    popup.State = EBaseState.Update;
                }
                else if (popup.State == EBaseState.Update)
                {
                    popup.OnUGUIUpdate(Time.deltaTime);
                }
            }
        }

        /// <summary>
        /// Hides the open popups, exits the current scene and enters the new one, which is
        /// CurrentScene before its own Init and Enter run. isHideRunningText: nothing here shows
        /// running text.
        /// </summary>
        public void ShowScene(ESceneID id, bool isHideRunningText)
        {
            MyUGUIScene scene = _scenes[id];

            // This loop ends only if Hide takes the popup out of _openPopups.
            while (_openPopups.Count > 0)
            {
                _openPopups[_openPopups.Count - 1].Hide();
            }

            if (_currentScene != null)
            {
                _currentScene.State = EBaseState.Exit;
                _currentScene.OnUGUIExit();
                _currentScene.State = EBaseState.Invisible;
                _exitingScenes.Add(_currentScene);
            }
            // This brings back a scene that is still exiting. Showing the current scene again also
            // works: it is queued and removed here at once, so it runs Exit and then Enter on the
            // same object.
            _exitingScenes.Remove(scene);
            _currentScene = scene;
            _history.Add(id);

            // A null GameObject means the scene was never shown, so it is built here and
            // OnUGUIInit runs once in its lifetime.
            if (scene.GameObject == null)
            {
                scene.GameObject = Instantiate(MyResourceManager.LoadPrefab(SCENE_PATH + scene.PrefabName), _canvas.transform);
                // Scenes go below the canvas' own objects (the win effects) and the popups.
                scene.GameObject.transform.SetSiblingIndex(0);
                scene.State = EBaseState.Init;
                scene.OnUGUIInit();
            }
            // Reactivation is needed because Update switches off a finished exiting scene.
            scene.GameObject.SetActive(true);
            scene.State = EBaseState.Enter;
            scene.OnUGUIEnter();
            scene.State = EBaseState.Visible;
        }

        /// <summary>
        /// Shows the popup over the scene and the other popups. Init (first time) and Enter have run
        /// when it returns, so the caller can set its data.
        /// </summary>
        public MyUGUIPopup ShowPopup(EPopupID id)
        {
            MyUGUIPopup popup = _popups[id];

            // Shown again while open, it restarts instead of entering twice.
            if (_openPopups.Contains(popup))
            {
                // Hide is expected to remove the popup from the list, so the Add below does not
                // list it twice.
                popup.Hide();
            }

            if (popup.GameObject == null)
            {
                popup.GameObject = Instantiate(MyResourceManager.LoadPrefab(POPUP_PATH + popup.PrefabName), _canvas.transform);
                popup.State = EBaseState.Init;
                popup.OnUGUIInit();
            }
            // Becoming the last child draws it above the scene and above every popup opened
            // earlier.
            popup.GameObject.transform.SetAsLastSibling();
            popup.GameObject.SetActive(true);
            _openPopups.Add(popup);
            popup.State = EBaseState.Enter;
            popup.OnUGUIEnter();
            popup.State = EBaseState.Visible;
            return popup;
        }

        /// <summary>
        /// Shows the scene shown before the current one and forgets the current one.
        /// </summary>
        public void Back()
        {
            // With fewer than two entries there is no earlier scene, and nothing happens.
            if (_history.Count < 2)
            {
                return;
            }
            // Example: [MainMenu, SelectLevel, GamePlay] loses GamePlay, then SelectLevel is taken
            // out and re-added by ShowScene, leaving [MainMenu, SelectLevel].
            _history.RemoveAt(_history.Count - 1);
            ESceneID id = _history[_history.Count - 1];
            _history.RemoveAt(_history.Count - 1);
            ShowScene(id, false);
        }

        /// <summary>
        /// This only drops the popup from the open list; it does not change its State or its
        /// GameObject, and it does nothing if the popup is absent.
        /// </summary>
        internal void RemovePopup(MyUGUIPopup popup)
        {
            _openPopups.Remove(popup);
        }

        private void _AddScene(MyUGUIScene scene)
        {
            // The indexer overwrites, so a later registration with the same ID replaces an earlier
            // one.
            _scenes[scene.ID] = scene;
        }

        private void _AddPopup(MyUGUIPopup popup)
        {
            _popups[popup.ID] = popup;
        }
    }
}
