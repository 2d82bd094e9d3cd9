/// <summary>
/// A MonoBehaviour that lives across scenes, for coroutines that must not stop with the object
/// that started them.
/// </summary>
public class GlobalCoroutineRunner : Singleton<GlobalCoroutineRunner>
{
}
