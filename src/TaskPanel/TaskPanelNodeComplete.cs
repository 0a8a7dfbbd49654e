/*
 * A task node that swaps its count for a completion mark once the value reaches the target.
 */
using UnityEngine;

public class TaskPanelNodeComplete : TaskPanelNode
{
	public GameObject CompleteMark;

	public override void RefreshText(int value)
	{
		if (value < _targetValue)
		{
			CompleteMark.gameObject.SetActive(false);
			taskText.gameObject.SetActive(true);
			base.RefreshText(value);
		}
		else
		{
			// At or above the target, the base text is not updated.
			CompleteMark.SetActive(true);	
			taskText.gameObject.SetActive(false);
			
		}

	}
}
