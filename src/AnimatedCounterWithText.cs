/*
 * Animates a money amount shown in gold inside a localized text parameter, and hides the object
 * whenever the amount is not positive. Counter either sets the value at once or starts a coroutine
 * on this component that adds equal integer steps and then snaps to the exact value.
 */
using System.Collections;
using UnityEngine;

internal class AnimatedCounterWithText : MonoBehaviour {

    [SerializeField]
    protected LocalizableText _localizableText;

    private const int ITERATIONS = 11;
    private const float ANIMATION_TIME = 0.4f;

    private long _currentValue;

    private IEnumerator _animationCoroutine;

    /// <summary>
    /// The setter formats the value into parameter 0 of the localized text and activates the object
    /// only when the value is greater than zero.
    /// </summary>
    private long CurrentValue {
        get { return _currentValue;}
        set {
            _currentValue = value;
            _localizableText.SetParameter(0, "<color=#F7C448FF>" + Utilities.FormatMoneyDelimiter(_currentValue) + "</color>");
            gameObject.SetActive(_currentValue > 0);
        }
    }

    public void Counter(long value) {

        // An inactive object cannot run its own coroutines, so the value is applied at once.
        if (!gameObject.activeInHierarchy) {
            CurrentValue = value;
            return;
        }

        if (this._animationCoroutine != null) {
            StopCoroutine(this._animationCoroutine);
        }

        _animationCoroutine = AnimationCoroutine(value);
        StartCoroutine(this._animationCoroutine);
    }

    /// <summary>
    /// The step is the integer quotient of the difference by 11: going from 0 to 100 gives steps of
    /// 9, reaching 99 after 11 steps, and the final line then sets 100. When the difference is
    /// under 11 in size, the step is 0 and the value jumps straight to the target at the end.
    /// </summary>
    private IEnumerator AnimationCoroutine(long value)
    {
        long diff = value - (_currentValue);
        long iterDiff = diff / ITERATIONS;

        for (int i = 0; i < ITERATIONS; i++) {
            yield return new WaitForSeconds(ANIMATION_TIME / ITERATIONS);

            if (iterDiff != 0) {
                CurrentValue += iterDiff;
            }
        }

        CurrentValue = value;
    }
}
