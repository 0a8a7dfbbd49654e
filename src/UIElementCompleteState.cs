/// <summary>
/// Completion states; NotCompleted equals Active, and Completed shares the value 2 with Passive.
/// </summary>
public enum UIElementCompleteState
{
    Inactive = UIElementState.Inactive,
    Active = UIElementState.Active,
    Completed = 2,
    NotCompleted = Active,
}
