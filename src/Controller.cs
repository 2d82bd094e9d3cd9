/// <summary>
/// Base type of the logic behind a View; the view hands its model to the controller.
/// </summary>
public class Controller<TModel>
{
    public TModel Model { get; set; }

    public Controller()
    {
    }
}
