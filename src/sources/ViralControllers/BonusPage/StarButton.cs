/*
 * Wraps a tk2d button as one rating star. A click raises OnStarButtonPressed with the star itself,
 * so the listener can find its position. The active state toggles a child object, and the caller
 * sets the background sprite's alpha for animation.
 */
using UnityEngine;

public class StarButton : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem tk2dButton;

    [SerializeField]
    private GameObject _activeStateGameObject;

    [SerializeField]
    private tk2dBaseSprite _starBackgroundSprite;

    private bool _isActive;

    public event System.Action<StarButton> OnStarButtonPressed;

    void Start()
    {
        // Every star starts unlit.
        SetActiveStarState(false);
    }

    void OnEnable()
    {
        this.tk2dButton.OnClickUIItem += this.OnButtonPressed;
    }

    void OnDisable()
    {
        this.tk2dButton.OnClickUIItem -= this.OnButtonPressed;
    }

    private void OnButtonPressed(tk2dUIItem obj)
    {
        if (this.OnStarButtonPressed != null)
        {
            this.OnStarButtonPressed.Invoke(this);
        }
    }

    public void SetActiveStarState(bool isActive)
    {
        _isActive = isActive;
        _activeStateGameObject.SetActive(isActive);
    }

    public bool IsStarActive()
    {
        return _isActive;
    }

    public void ApplyBackgroundAnimation(float a)
    {
        _starBackgroundSprite.color = new Color(1f, 1f, 1f, a);
    }
}
