/// <summary>
/// The state of a task node with a button; the first values line up with UIElementState, as the node casts one
/// to the other. A task not yet completed shows its button live.
/// </summary>
public enum UIElementCompleteState
{
    Inactive = UIElementState.Inactive,
    Active = UIElementState.Active,
    Completed = 2,
    NotCompleted = Active,
}
