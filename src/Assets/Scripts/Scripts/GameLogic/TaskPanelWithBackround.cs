/*
 * Extends the task panel by stretching a sliced background to one icon width per task, or by
 * hiding the background when all tasks are complete.
 */
using UnityEngine;

public class TaskPanelWithBackround : TaskPanelSpecial {
	[SerializeField]
	private tk2dSlicedSprite _background;
	[SerializeField]
	private float _taskIconSize = 110f;

	public override void Init (TaskData data, bool allComplete)
	{
		base.Init (data, allComplete);
		if (!allComplete) {
			_background.dimensions = new Vector2 (_taskIconSize * data.Tasks.Count, _background.dimensions.y);
		} else {
			_background.gameObject.SetActive(false);
		}
	}
	
}
