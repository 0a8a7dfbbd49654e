/*
 * Switches a logo, a background and loading widgets between a first-loading layout, a menu layout
 * and a loading layout. Initalize must run first: it caches the background transform and, only on
 * its first call, the background's starting position used as the fallback. A point stored through
 * SetBackgrondPoint is reused by SetActiveLoading and RefreshCurrentPosition, which needs it set.
 */
using UnityEngine;

public class LogoController : MonoBehaviour
{
    [SerializeField] private tk2dBaseSprite _logo;
    [SerializeField] private TextMeshController _loadingText;
    [SerializeField] private GameObject _loadingIndicator;
    [SerializeField] private GameObject _background;

    private Transform _backgroundTransform;
    private Transform _backgroundPoint;
    private Vector3 _defaultBackgrondPosition;
    private bool _defaultPositionToken;

    public void Initalize()
    {
        _backgroundTransform = _background.GetComponent<Transform>();

        if (!_defaultPositionToken)
        {
            _defaultBackgrondPosition = _backgroundTransform.position;
            _defaultPositionToken = true;
        }
    }

    public void SetBackgrondPoint(Transform backgroundParent)
    {
        _backgroundPoint = backgroundParent;
    }

    public void RefreshCurrentPosition()
    {
        _backgroundTransform.position = _backgroundPoint.position;
    }

    /// <summary>
    /// Leaves the background where it is, and fills in the localized logo and loading label only
    /// when enabling.
    /// </summary>
    public void SetActiveFirstLoadingLayout(bool isEnabled)
    {
        EnableBackgroundAndLogo(isEnabled);

        _loadingText.gameObject.SetActive(isEnabled);
        _loadingIndicator.gameObject.SetActive(false);

        if (isEnabled)
        {
            ChangeLogoSprite();
            TranslateLoadingLabel();
        }
    }

    /// <summary>
    /// Moves the background to layoutPoint, or back to its default position when disabling or when
    /// the point is null.
    /// </summary>
    public void SetActiveMenuLayout(bool isEnabled, Transform layoutPoint)
    {
        EnableBackgroundAndLogo(isEnabled);

        _loadingText.gameObject.SetActive(false);
        _loadingIndicator.gameObject.SetActive(false);

        ApplyBackgroundPoint(isEnabled, layoutPoint);
    }

    /// <summary>
    /// Refreshes the logo sprite even when disabling, and places the background at the stored
    /// point.
    /// </summary>
    public void SetActiveLoading(bool isEnabled)
    {
        ChangeLogoSprite();
        EnableBackgroundAndLogo(isEnabled);

        _loadingText.gameObject.SetActive(false);
        _loadingIndicator.gameObject.SetActive(isEnabled);

        ApplyBackgroundPoint(isEnabled, _backgroundPoint);
    }

    private void EnableBackgroundAndLogo(bool isEnabled)
    {
        _logo.gameObject.SetActive(isEnabled);
        _background.gameObject.SetActive(isEnabled);
    }

    private void ApplyBackgroundPoint(bool isEnabled, Transform point)
    {
        if (isEnabled && point != null)
        {
            _backgroundTransform.position = point.position;
        }
        else
        {
            _backgroundTransform.position = _defaultBackgrondPosition;
        }
    }

    /// <summary>
    /// Russian picks "logoRu"; every other language falls back to "logoEn".
    /// </summary>
    public void ChangeLogoSprite()
    {
        var lang = LangManager.CurrentLanguage;
        switch (lang)
        {
            case LangType.RU:
                {
                    _logo.SetSprite("logoRu");
                    break;
                }
            default:
                {
                    _logo.SetSprite("logoEn");
                    break;
                }
        }
    }

    private void TranslateLoadingLabel()
    {
        _loadingText.Text = LangManager.GetText(LangElement.LoadingLabel);
        _loadingText.ChangeFont(LangManager.GetCurrentFont());
        _loadingText.Commit();
    }
}
