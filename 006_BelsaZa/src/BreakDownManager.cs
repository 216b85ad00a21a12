/*
 * Scales a panel open and closed with DOTween and exposes it through a static instance set in
 * Awake. The panel starts at zero scale, and Open, Close and Toggle keep only one tween running at
 * a time.
 */
using DG.Tweening;
using Taldavex.Helpers;
using UnityEngine;

public class BreakDownManager : MonoBehaviour
{
    #region Singleton

    private static BreakDownManager _instance;

    public static BreakDownManager Instance
    {
        get { return _instance; }
    }

    #endregion Singleton

    [SerializeField]
    private float mScaleMultiplier;

    private bool _isOpened;
    private RectTransform _cachedRectTransform;
    private Tween _currentTween;

    private void Awake()
    {
        _instance = this;
        _cachedRectTransform = GetComponent<RectTransform>();
        _cachedRectTransform.localScale = Vector3.zero;
    }

    public void Toggle()
    {
        if (_isOpened)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    public void Open()
    {
        // Calls while already open do nothing; the flag flips at once, so a Toggle during the
        // tween reverses it.
        if (!_isOpened)
        {
            _isOpened = true;

            // Kill previous transition to avoid it override
            if (_currentTween != null)
            {
                _currentTween.Kill();
            }

            // Starts from the current scale, so reversing mid-animation continues from the partial
            // size. With a multiplier of 1.2 it ends at 1.2 on each axis, and OnKill clears the
            // field when the tween ends or is killed.
            _currentTween = DOTween.To(
                () => _cachedRectTransform.localScale,
                x => _cachedRectTransform.localScale = x,
                Vector3.one * mScaleMultiplier,
                0.3f)
                .SetEase(Ease.OutCirc)
                .OnKill(() => _currentTween = null);
        }
    }

    public void Close()
    {
        if (_isOpened)
        {
            _isOpened = false;

            // Kill previous transition to avoid it override
            if (_currentTween != null)
            {
                _currentTween.Kill();
            }

            // Closing mirrors Open, shrinking to zero over 0.3 s.
            _currentTween = DOTween.To(
                () => _cachedRectTransform.localScale,
                x => _cachedRectTransform.localScale = x,
                Vector3.zero,
                0.3f)
                .SetEase(Ease.OutCubic)
                .OnKill(() => _currentTween = null);
        }
    }
}
