using System.Collections.Generic;

public class TaskData
{
    public Dictionary<TaskType, int> Tasks = new Dictionary<TaskType, int>();
    public TermsData Terms = new TermsData();

    public bool HasTaskItem(TaskType type)
    {
        return Tasks.ContainsKey(type);
    }

    // A copy whose counts can be spent while the level is played; the terms are shared.
    public TaskData CloneTaskItems()
    {
        TaskData clone = new TaskData();
        clone.Tasks = new Dictionary<TaskType, int>(Tasks);
        clone.Terms = Terms;
        return clone;
    }
}
