/*
 * Sets up the level's task panel. It shows the header group matching the level type, lays out up
 * to four task nodes centred in a row, and maps each task type to its node index. RefreshText and
 * GetTargetPos go through that map, so Init must run before them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskPanelController : MonoBehaviour
{
    [SerializeField]
    private TaskPanelNode[] nodes;
    [SerializeField]
    private GameObject starsNscore;
    [SerializeField]
    private GameObject taskJar;
    [SerializeField]
    private GameObject taskTime;

    private Dictionary<TaskType, int> _indexes;
    TaskData tasks;

    public void Init(TaskData currentTask)
    {
        // Normal, Bonus and any unlisted type show the stars-and-score group, while Jar and Time
        // each show their own group.
        switch (AppController.GetInstance().currentLevelVersion)
        {
            case LevelType.Normal:
            case LevelType.Bonus:
            default:
                starsNscore.SetActive(true);
                taskJar.SetActive(false);
                taskTime.SetActive(false);
	            break;
            case LevelType.Jar:
                starsNscore.SetActive(false);
                taskJar.SetActive(true);
                taskTime.SetActive(false);
	            break;
            case LevelType.Time:
                starsNscore.SetActive(false);
                taskJar.SetActive(false);
                taskTime.SetActive(true);
	            break;
        }
            
        tasks = currentTask;
        var count = 0;
        _indexes = new Dictionary<TaskType, int>();
        foreach (var taskPanelNode in nodes)
        {
            taskPanelNode.Deactivate();
        }
        // Nodes are spaced 80 apart and centred on x 0; for example, three tasks sit at -80, 0 and
        // 80. Four or more tasks need at least four nodes assigned.
        if(currentTask.Tasks.Count > 3)
        {
            ChangeNodePos(nodes[0].transform, -120);
            ChangeNodePos(nodes[1].transform, -40);
            ChangeNodePos(nodes[2].transform, 40);
            ChangeNodePos(nodes[3].transform, 120);
        }
        else if(currentTask.Tasks.Count > 2)
        {
            ChangeNodePos(nodes[0].transform, -80);
            ChangeNodePos(nodes[1].transform, 0);
            ChangeNodePos(nodes[2].transform, 80);
        }
        else if(currentTask.Tasks.Count > 1)
        {
            ChangeNodePos(nodes[0].transform, -40);
            ChangeNodePos(nodes[1].transform, 40);
        }
        else
        {
            ChangeNodePos(nodes[0].transform, 0);
        }

        foreach (var taskPair in currentTask.Tasks)
        {
            // Tasks beyond the number of nodes get no node and no index entry, so later updates
            // for them are ignored.
            if (count < nodes.Length)
            {
                nodes[count].Init(taskPair.Key, taskPair.Value, 0);
                _indexes.Add(taskPair.Key, count);
            }
            count++;
        }
    }

    void ChangeNodePos(Transform nT, int xPos)
    {
        nT.localPosition = new Vector3(xPos, nT.localPosition.y, nT.localPosition.z);
    }

    public void RefreshText(TaskType type, int value)
    {
        if (_indexes.ContainsKey(type))
        {
            nodes[_indexes[type]].RefreshText(value);
        }
    }

    public Vector3 GetTargetPos(TaskType type)
    {
        if (_indexes.ContainsKey(type))
        {
            return nodes[_indexes[type]].GetPos();
        }
        // An unknown task type gives Vector3.zero instead of a position.
        return Vector3.zero;
    }

    public void ReportActionEnabled(bool isActionEnabled)
    {
        foreach (var taskPanelNode in nodes)
        {
            // Re-reads each node's current world position into the cache that GetTargetPos
            // returns.
            taskPanelNode.RefreshPos();
        }
        
    }
}
