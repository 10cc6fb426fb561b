using UnityEngine;

/// <summary>
/// A screen overlay, such as a quad in front of the camera. FadeOut brings its materials to full
/// colour over length seconds, FadeIn clears them again over the same time.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    [SerializeField]
    private Renderer _overlay = null;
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

        if (_overlay) {
            // The overlay is only drawn while any of it shows.
            _overlay.enabled = _alpha > 0f;
            foreach(Material material in _overlay.materials) {
                material.color = new Color(_color.r, _color.g, _color.b, _color.a * _alpha);
            }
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
