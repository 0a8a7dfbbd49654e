using System.Collections.Generic;

/// <summary>
/// The goals of a level (how many of each kind to collect, in the order the level names them) and its terms.
/// </summary>
public class TaskData
{
    public Dictionary<TaskType, int> Tasks = new Dictionary<TaskType, int>();
    public TermsData Terms = new TermsData();

    public bool HasTaskItem(TaskType type)
    {
        return Tasks.ContainsKey(type);
    }

    /// <summary>A copy whose counts can be spent while the level is played; the terms are shared.</summary>
    public TaskData CloneTaskItems()
    {
        TaskData clone = new TaskData();
        clone.Tasks = new Dictionary<TaskType, int>(Tasks);
        clone.Terms = Terms;
        return clone;
    }
}
