using UnityEngine;

/// <summary>
/// A full-screen overlay. FadeOut covers the screen with the texture over length seconds, FadeIn
/// clears it again over the same time.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    [SerializeField]
    private Texture2D _texture = null;
    [SerializeField]
    private Color _color = Color.red;
    [SerializeField]
    private float _length = 1f;

    private float _alpha = 0f;
    private float _targetAlpha = 0f;

    #region Public Accessors
    public float length { get { return _length; } set { _length = value; } }
    public bool isFadedOut { get { return _alpha >= 1f; } }
    public bool isFadedIn { get { return _alpha <= 0f; } }
    #endregion

    #region MonoBehaviour Functions
    private void Update()
    {
        float step = _length > 0f ? Time.deltaTime / _length : 1f;
        _alpha = Mathf.MoveTowards(_alpha, _targetAlpha, step);
    }

    private void OnGUI()
    {
        if (_texture && _alpha > 0f) {
            GUI.color = new Color(_color.r, _color.g, _color.b, _color.a * _alpha);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), _texture);
            GUI.color = Color.white;
        }
    }
    #endregion

    #region Public Interface
    public void FadeOut()
    {
        _targetAlpha = 1f;
    }

    public void FadeIn()
    {
        _targetAlpha = 0f;
    }
    #endregion
}
