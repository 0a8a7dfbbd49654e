/*
 * One task slot on the panel. It shows the task's icon and remaining count, and caches its world
 * position so flying effects can target it.
 */
using UnityEngine;

public class TaskPanelNode : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite taskIcon;
    [SerializeField]
    protected TextMeshController taskText;
    [SerializeField]
    protected GameObject taskComplete;

    private Vector3 _pos;
    protected int _targetValue;

    public virtual void Init(TaskType type, int value, int targetValue)
    {
        gameObject.SetActive(true);
        taskIcon.SetSprite(GetTaskSpriteName(type));
        _targetValue = targetValue;
        RefreshText(value);
        // The position is cached after activation; RefreshPos updates it later, and GetPos only
        // returns the cache.
        _pos = transform.position;
    }

    public void RefreshPos()
    {
        _pos = transform.position;
    }

    public Vector3 GetPos()
    {
        return _pos;
    }

    public virtual void RefreshText(int value)
    {
        taskText.Text = value.ToString();
        taskText.Commit();

        // When a completion object is assigned, a count above 0 shows the number, and 0 or below
        // shows the completion object instead.
        if (null != taskComplete)
        {
            if (value > 0)
            {
                taskText.gameObject.SetActive(true);
                taskComplete.SetActive(false);
            }
            else
            {
                taskText.gameObject.SetActive(false);
                taskComplete.SetActive(true);
            }
        }
    }

    private string GetTaskSpriteName(TaskType type)
    {
        // The sprite name also depends on the current special-season mode.
        return SpriteHelper.GetTaskSpriteName(type, AppController.GetInstance().SpecialMode);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

}
