using UnityEngine;
using UnityEngine.UI;
using System;
using MyClasses;
using MyClasses.UI;

/// <summary>
/// Persistent singleton that owns themes, card sprite lookup, card scaling for the screen shape and
/// the interstitial ad timer.
/// </summary>
public class GameController : MonoBehaviour {
    private static GameController _instance = null;

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static GameController Instance {
        get {
            return _instance;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is allow time.
    /// </summary>
    /// <value><c>true</c> if this instance is allow time; otherwise, <c>false</c>.</value>
    public bool IsAllowTime {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is new game.
    /// </summary>
    /// <value><c>true</c> if this instance is new game; otherwise, <c>false</c>.</value>
    public bool IsNewGame {
        get;
        set;
    }

    /// <summary>
    /// Resource paths used as pool names; they must match the prefab locations.
    /// </summary>
    public string CardPoolName = "Prefabs/GamePlayScene/Card";
    public string DayCellPoolName = "Prefabs/DaillyChallengeScene/DayCell";

    [SerializeField]
    private int _currentThemeIndex = 1;
    [SerializeField]
    private int _currentFrontTheme = 1;
    [SerializeField]
    private int _currentBackTheme = 1;
    [SerializeField]
    private int _currentBGTheme = 1;
    [SerializeField]
    private int _totalTheme;

    [SerializeField]
    private string _themePath = "Themes/";
    [SerializeField]
    private string _saveKey = "SAVE_KEY";

    /// <summary>
    /// Gets or sets the index of the current theme.
    /// </summary>
    /// <value>The index of the current theme.</value>
    public int CurrentThemeIndex {
        get {
            return _currentThemeIndex;
        }
        
        set {
            _currentThemeIndex = value;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is cheat landscape.
    /// </summary>
    /// <value><c>true</c> if this instance is cheat landscape; otherwise, <c>false</c>.</value>
    public bool IsCheatLandscape {
        get {
            return _isCheatLandscape;
        }
    }

    /// <summary>
    /// Gets the card ratio.
    /// </summary>
    /// <value>The card ratio.</value>
    public float CardRatio {
        get {
            return _cardRatio;
        }
    }

    /// <summary>
    /// Gets the size of the font.
    /// </summary>
    /// <value>The size of the font.</value>
    public int FontSize {
        get {
            return _fontSize;
        }
    }

    /// <summary>
    /// Gets or sets the index of the current theme.
    /// </summary>
    /// <value>The index of the current theme.</value>
    public int CurrentFrontTheme {
        get {
            return _currentFrontTheme;
        }

        set {
            _currentFrontTheme = value;
            DataManager.SetFrontTheme(value);
        }
    }

    public int CurrentBackTheme {
        get {
            return _currentBackTheme;
        }

        set {
            _currentBackTheme = value;
            DataManager.SetCardBackTheme(value);
        }
    }

    public int CurrentBGTheme {
        get {
            return _currentBGTheme;
        }

        set {
            _currentBGTheme = value;
            DataManager.SetBackgroundTheme(value);
        }
    }

    public int TotalTheme {
        get {
            return _totalTheme;
        }

        set {
            _totalTheme = value;
        }
    }

    /// <summary>
    /// Gets or sets the theme path.
    /// </summary>
    /// <value>The theme path.</value>
    public string ThemePath {
        get {
            return _themePath;
        }

        set {
            _themePath = value;
        }
    }

    /// <summary>
    /// Gets the save key.
    /// </summary>
    /// <value>The save key.</value>
    public string SAVE_KEY {
        get {
            return _saveKey;
        }
    }

    /// <summary>
    /// Gets the size of the card.
    /// </summary>
    /// <value>The size of the card.</value>
    public Vector2 CardSize {
        get {
            return _cardSize;
        }
    }

    /// <summary>
    /// Gets the size of the card save.
    /// </summary>
    /// <value>The size of the card save.</value>
    public Vector2 CardSizeSave {
        get {
            return _cardSizeSave;
        }
    }


    float _timeCountAd = 0.0f;
    bool _isCheatLandscape = false;
    float _cardRatio;
    // Font size
    int _fontSize;
    Vector2 _cardSize;
    [SerializeField]
    Vector2 _cardSizeSave;
    

    /// <summary>
    /// Gets the card font.
    /// </summary>
    /// <returns>The card font.</returns>
    /// <param name="themeIndex">Theme index.</param>
    public Font GetCardFont(int themeIndex = -1) {
        if (themeIndex == -1)
            themeIndex = _currentFrontTheme;

        // Font path example: with the default "Themes/" and theme 2 this loads
        // "Themes/Fonts/font_2".
        return Resources.Load<Font>(_themePath + "Fonts/font_" + themeIndex);
    }

    /// <summary>
    /// Gets the J card.
    /// </summary>
    /// <returns>The J card.</returns>
    /// <param name="cardType">Card type.</param>
    /// <param name="themeIndex">Theme index.</param>
    public Sprite GetJCard(int cardType, int themeIndex) {
        // Example: cardType 3 and theme 1 give "Themes/J/j_heart_1".
        string path = _themePath + "J/j_" + GetCardTypeName(cardType) + "_" + themeIndex;
        return MyResourceManager.LoadSprite(path);
    }

    /// <summary>
    /// Gets the Q card.
    /// </summary>
    /// <returns>The Q card.</returns>
    /// <param name="cardType">Card type.</param>
    /// <param name="themeIndex">Theme index.</param>
    public Sprite GetQCard(int cardType, int themeIndex) {
        string path = _themePath + "Q/q_" + GetCardTypeName(cardType) + "_" + themeIndex;
        return MyResourceManager.LoadSprite(path);
    }

    /// <summary>
    /// Gets the K card.
    /// </summary>
    /// <returns>The K card.</returns>
    /// <param name="cardType">Card type.</param>
    /// <param name="themeIndex">Theme index.</param>
    public Sprite GetKCard(int cardType, int themeIndex) {
        string path = _themePath + "K/k_" + GetCardTypeName(cardType) + "_" + themeIndex;
        return MyResourceManager.LoadSprite(path);
    }

    public Sprite GetCardBack(int themeIndex = -1) {
        if (themeIndex == -1)
            themeIndex = _currentBackTheme;
        return MyResourceManager.LoadSprite(GenerateSpritePath("CardBacks/back", themeIndex));
    }

    public Sprite GetCardType(int cardType, int themeIndex) {
        string cardTypePath = string.Empty;
        // Any cardType outside 0 to 3 leaves the folder empty, and GetCardTypeName then returns an
        // empty string, so the path becomes just "Themes/_" plus the index.
        switch (cardType) {
            case 0:
                cardTypePath = "Spades/";
                break;

            case 1:
                cardTypePath = "Clubs/";
                break;

            case 2:
                cardTypePath = "Diamonds/";
                break;

            case 3:
                cardTypePath = "Hearts/";
                break;
        }
        // Example: cardType 0 and theme 2 give "Themes/Spades/spade_2".
        return MyResourceManager.LoadSprite(_themePath + GetCardTypeName(cardType, cardTypePath) + "_" + themeIndex);
    }

    public Sprite GetBackground(int themeIndex = -1) {
        if (themeIndex == -1)
            themeIndex = _currentBGTheme;
        
        return MyResourceManager.LoadSprite("UI/Backgrounds/" + "background_" + themeIndex);
    }

    public string GenerateSpritePath(string typePath, int themeIndex) {
        return _themePath + typePath + "_" + themeIndex;
    }

    /// <summary>
    /// Gets the type of the card by number.
    /// </summary>
    /// <returns>The card type by number.</returns>
    /// <param name="cardNumber">Card number.</param>
    /// <param name="cardType">Card type.</param>
    public Sprite GetCardTypeByNumber(int cardNumber, int cardType, int themeIndex = -1) {
        if (themeIndex == -1)
            themeIndex = _currentFrontTheme;

        // Only 11, 12 and 13 have their own face art; every other number uses the plain suit
        // sprite.
        switch (cardNumber) {
            case 11:
                return GetJCard(cardType, themeIndex);

            case 12:
                return GetQCard(cardType, themeIndex);

            case 13:
                return GetKCard(cardType, themeIndex);
        }
        return GetCardType(cardType, themeIndex);
    }

    /// <summary>
    /// Gets the name of the card type.
    /// </summary>
    /// <returns>The card type name.</returns>
    /// <param name="cardType">Card type.</param>
    public string GetCardTypeName(int cardType, string prePath = "") {
        string[] types = {
            prePath + "spade",
            prePath + "club",
            prePath + "diamond",
            prePath + "heart"
        };

        // Out-of-range suits give an empty name instead of throwing.
        return (cardType < 0 || cardType > 3) ? string.Empty : types[cardType];
    }

    void Start() {
        
    }

    void Awake() {
        // The first day is recorded before loading saved data.
        DataManager.SetFirstDay();
        // The instance is set before UpdateScale so other code reading GameController.Instance
        // sees this object.
        _instance = this;
        DontDestroyOnLoad(this);
        // Card size is computed before any scene uses CardSize or FontSize.
        UpdateScale();
        Application.targetFrameRate = 60;
        // Single touch keeps two fingers from dragging two cards at once.
        Input.multiTouchEnabled = false;
        DataManager.LoadData();
        // Default challenge date is today.
        DayCell.WinCellDate = DateTime.Now;
        _currentBGTheme = DataManager.GetBackgroundTheme();
        _currentBackTheme = DataManager.GetCardBackTheme();
        _currentFrontTheme = DataManager.GetFrontTheme();
        _timeCountAd = 0.0f;
        _isCheatLandscape = false;
    }

    void Update() {
        // Counts time since the last interstitial so ShowAd can space them out.
        _timeCountAd += Time.deltaTime;
    }

    public void UpdateScale() {
        // Height over width; a 1080x1920 portrait screen gives about 1.78.
        float whRatio = (float)Screen.height / Screen.width;
        DeviceOrientation orientation = DeviceChange.orientation;

        // The landscape branch is used only when rotation is allowed and the device is landscape,
        // or when the cheat flag is set.
        if (DataManager.IsAllowRotate && (orientation == DeviceOrientation.LandscapeLeft || orientation == DeviceOrientation.LandscapeRight || _isCheatLandscape)) {
            // 11inch
            whRatio = (float)Screen.width / Screen.height;
            
            // Landscape width over height; 2048x1536 gives about 1.33, which uses 1.8, and
            // 1920x1080 gives about 1.78, which uses 2.1.
            if (whRatio <= 1.4f)
                _cardRatio = 1.8f;
            else if (whRatio < 1.6)
                _cardRatio = 2.0f;
            else
                _cardRatio = 2.1f;
        } else {
            // 9inch
            _cardRatio = 1.0f;
            // Taller portrait screens get smaller cards; 1.78 gives 1.2, and 1.8 or more keeps the
            // default 1.0.
            if (whRatio < 1.4f)
                _cardRatio = 1.5f;
            else if (whRatio <= 1.5)
                _cardRatio = 1.45f;    
            else if (whRatio <= 1.6f)
                _cardRatio = 1.35f;
            else if (whRatio < 1.8f)
                _cardRatio = 1.2f;
        }

        // Example: a saved size of 100x140 at ratio 1.2 gives 120x168, and the font size gives 60.
        _cardSize.x = _cardSizeSave.x * _cardRatio;
        _cardSize.y = _cardSizeSave.y * _cardRatio;
        _fontSize = (int)(50 * _cardRatio);
    }

    void OnApplicationFocus(bool hasFocus) {
        if (hasFocus == false) {
            // Losing focus saves the game in progress through the scene's quit handler, since a
            // mobile app may be killed without a quit event.
            if (MyUGUIManager.Instance.CurrentScene != null && (MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlayScene || MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlaySceneLandscape)) {
                GameplayScene _curScene = (GameplayScene)MyUGUIManager.Instance.CurrentScene;
                _curScene.OnApplicationQuit();
            }
        }
        else {
            // Regaining focus may show an interstitial, but only if the 30 second gap has passed.
            if (GameController.Instance != null)
                GameController.Instance.ShowAd();
        }
    }

    void OnApplicationQuit() {
        if (MyUGUIManager.Instance.CurrentScene != null && (MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlayScene || MyUGUIManager.Instance.CurrentScene.ID == ESceneID.GamePlaySceneLandscape)) {
            GameplayScene _curScene = (GameplayScene)MyUGUIManager.Instance.CurrentScene;
            _curScene.OnApplicationQuit();
        }
    }

    public void ShowAd() {
        Debug.Log("Try to show ad here");
        // At least 30 seconds must pass between interstitials; the timer resets only when one is
        // requested.
        if (_timeCountAd > 30) {
            _timeCountAd = 0;
            AdvertisingManager.ShowInterstitial();
        }
    }
}
