/// <summary>
/// Base type of the data a View shows; models hold their state in ObservableField and
/// ObservableList members that views listen to.
/// </summary>
public class Model
{
}
