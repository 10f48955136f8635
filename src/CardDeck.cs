using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stock: shows the card back while cards remain, or the recycle mark once it is empty, and
/// lights up when drawing is the hint.
/// </summary>
public class CardDeck : MonoBehaviour {
    [SerializeField]
    Image _normalImage;

    [SerializeField]
    Sprite _resetSprite;

    [SerializeField]
    GameObject _goHint;

    public Image NormalImage {
        get {
            return _normalImage;
        }
    }

    public void ActiveNormalMode() {
        UpdateCardBack();
    }

    public void ActiveResetMode() {
        _normalImage.sprite = _resetSprite;
    }

    public void UpdateCardBack() {
        _normalImage.sprite = GameController.Instance.GetCardBack();
    }

    public void UpdateSize() {
        GetComponent<RectTransform>().sizeDelta = GameController.Instance.CardSize;
    }

    public void Hint(float delay) {
        EndHint();
        StartCoroutine(ShowHint(delay));
    }

    public void EndHint() {
        StopAllCoroutines();
        _goHint.SetActive(false);
    }

    IEnumerator ShowHint(float delay) {
        yield return new WaitForSeconds(delay);
        _goHint.SetActive(true);
    }
}
