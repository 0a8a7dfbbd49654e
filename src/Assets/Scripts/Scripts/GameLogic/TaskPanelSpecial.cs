/*
 * Fills a fixed row of task nodes from the task data and recentres the row by shifting its parent.
 * When a completed-label is set, it replaces the row once every task is complete.
 */
using UnityEngine;

public class TaskPanelSpecial : MonoBehaviour {
	[SerializeField]
	private TaskPanelNode[] _nodes;
	[SerializeField]
	private Vector3 _nodeOffset;
	[SerializeField]
	private Transform _nodesParent;
	private Vector3 _defaultParentPosition;
	[SerializeField]
	private GameObject _allCompletedLabel;
	private bool _initalized;
	
	public virtual void Init(TaskData data, bool allComplete)
	{
		if (_allCompletedLabel != null)
		{
			if (allComplete)
			{
				_allCompletedLabel.SetActive(true);
				_nodesParent.gameObject.SetActive(false);
			}
			else
			{
				_allCompletedLabel.SetActive(false);
				_nodesParent.gameObject.SetActive(true);
			}
		}

		if (!_initalized) 
		{
			_defaultParentPosition = _nodesParent.localPosition;
			_initalized = true;
		}
		var index = 0;
		foreach (var n in _nodes)
		{
			n.Deactivate();
		}
		// Tasks beyond the number of nodes are skipped.
		foreach (var taskPair in data.Tasks)
		{
			if (index < _nodes.Length)
			{
				_nodes[index].Init(taskPair.Key, taskPair.Value, taskPair.Value);
				index++;
			}
		}
		// Half the unused node count: with 5 nodes and 3 tasks, the parent moves by exactly one
		// _nodeOffset.
		var offsetFactor = (_nodes.Length - index)/2f;
		_nodesParent.localPosition = _defaultParentPosition + _nodeOffset * offsetFactor;
	}
}
