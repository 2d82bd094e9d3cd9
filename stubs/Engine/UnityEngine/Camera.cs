// Stand-in for Unity's UnityEngine.Camera and AudioListener: present by name only (no rendering, no sound).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }

    public class AudioListener : Behaviour
    {
    }
}
