using UnityEngine;

/// <summary>
/// A button of the bottom menu; each root view names the colour of its button.
/// </summary>
public class BottomMenuButton : MonoBehaviour
{
    public enum ButtonColor
    {
        BLUE,
        RED
    }
}
