/*
 * Holds a chip amount, shows it through an AnimatedCounter, and hides itself whenever the amount
 * is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChipsCounter : MonoBehaviour {

    [SerializeField] private AnimatedCounter _counterText;

    private long _counter;

    public long Counter {
        get { return _counter; }
        // Setting the value animates the label toward it. Awake sets it to 0, which leaves a new
        // object hidden.
        set {
            _counter = value;
            _counterText.TargetValue = _counter;
            gameObject.SetActive(_counter != 0);
        }
    }

    /// <summary>
    /// Sets the value with no animation by writing the counter's current value directly.
    /// </summary>
    public void Initialize(long value) {
        _counter = value;
        _counterText.CurrentValue = _counter;
        gameObject.SetActive(_counter != 0);
    }

    protected virtual void Awake() {
        Counter = 0;
    }

    /// <summary>
    /// Negates the x scale of this object and gives the counter text the same scale.
    /// </summary>
    public void FlipHorizontal() {
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
        _counterText.transform.localScale = scale;
    }
}
