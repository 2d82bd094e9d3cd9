using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A filled outline shape drawn by the UI; setting fill recolours it.
/// </summary>
public class UIPolyLine : MaskableGraphic
{
    [SerializeField]
    private Color _fill = Color.white;

    public Color fill
    {
        get { return _fill; }
        set
        {
            _fill = value;
            SetVerticesDirty();
        }
    }
}
