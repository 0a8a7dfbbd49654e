using UnityEngine;

public class MapScrollController : MonoBehaviour
{
    [SerializeField]
    private Transform _content;

    [SerializeField]
    private float _minPosition = -4000f;

    [SerializeField]
    private float _maxPosition = 0f;

    private void OnDisable()
    {
        UserDataHolder.PreviousMapPosition = _content.localPosition;
    }

    // Makes the given point of the map (in the content's space) the one to show, unless a position is kept, and shows it.
    public void ChangePrevPostition(Vector3 point)
    {
        if (UserDataHolder.PreviousMapPosition == Vector3.zero)
        {
            Vector3 position = _content.localPosition;
            position.y = Mathf.Clamp(-point.y, _minPosition, _maxPosition);
            UserDataHolder.PreviousMapPosition = position;
        }
        GoToDefaultPosition();
    }

    public void GoToDefaultPosition()
    {
        if (UserDataHolder.PreviousMapPosition != Vector3.zero)
        {
            _content.localPosition = UserDataHolder.PreviousMapPosition;
        }
    }
}
