/*
 * Extends the async indicator so that the controls object is hidden while an operation runs and an
 * optional stub is shown in its place, with its optional localized text refreshed at start. When
 * the end blink finishes, the controls are shown again and the stub hidden before the base class
 * hides its sprites and raises the event.
 */
using UnityEngine;

public class HideControllsAsyncIndication : BaseAsyncIndication
{
    [SerializeField]
    protected GameObject _controlls;

    [SerializeField]
    protected GameObject _stub;

    [SerializeField]
    protected GUILocalizedText _stubText;

    public override void Init()
    {
        base.Init();
        if (_stub != null)
        {
            _stub.SetActive(false);
        }
    }

    protected override void Start()
    {
        base.Start();
        if (_stub != null)
        {
            _stub.SetActive(false);
        }
    }

    public override void ReportOperationStart()
    {
        base.ReportOperationStart();
        _controlls.SetActive(false);
        if (_stub != null)
        {
            _stub.SetActive(true);
        }

        if (_stubText != null)
        {
            _stubText.UpdateText(null);
        }
    }

    protected override void OnAnimationEnds(bool result)
    {
        _controlls.SetActive(true);
        if(_stub != null)
        {
            _stub.SetActive(false);
        }

        base.OnAnimationEnds(result);
    }
}
