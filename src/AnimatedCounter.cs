/*
 * Shows a money value in a Text and, when the target changes, steps it toward the new value over a
 * short animation. The TargetValue setter starts a coroutine on the shared GlobalCoroutineRunner,
 * and that coroutine writes CurrentValue, which reformats the text in the style chosen in the
 * inspector. Starting a new animation stops the previous one, and OnDestroy stops any animation
 * still running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class AnimatedCounter : MonoBehaviour {
    private enum FormatMoneyType {
        DELIMITER,
        SHORT,
        SHORT_FOR_CHIP_LABEL
    }
    
    [SerializeField] private FormatMoneyType _formatMoneyType;
    [SerializeField] private float _animationTime = 0.4f;

    /// <summary>
    /// Number of visible steps per animation; the serialized _animationTime, not ANIMATION_TIME,
    /// sets the total duration.
    /// </summary>
    private const int ITERATIONS = 11;
    private const float ANIMATION_TIME = 0.4f;

    private Text _counterText;
    
    private long _currentValue;
    private long _targetValue;

    private IEnumerator _animationCoroutine;

    public long CurrentValue {
        get { return _currentValue; }
        // Every assignment rewrites the label, so the coroutine's intermediate values show up
        // immediately.
        set {
            _currentValue = value;

            switch (_formatMoneyType) {
                case FormatMoneyType.SHORT:
                    CounterText.text = Utilities.FormatMoneyShort(_currentValue);
                    break;
                case FormatMoneyType.SHORT_FOR_CHIP_LABEL:
                    CounterText.text = Utilities.FormatMoneyForChipLabel(_currentValue);
                    break;
                default:
                    CounterText.text = Utilities.FormatMoneyDelimiter(_currentValue);
                    break;
            }
        }
    }

    /// <summary>
    /// The coroutine belongs to GlobalCoroutineRunner, not to this component, so destroying this
    /// object does not stop it by itself; without this it would keep writing to a destroyed Text.
    /// </summary>
    public void OnDestroy() {

        if (this._animationCoroutine != null && GlobalCoroutineRunner.Instance != null) {
            GlobalCoroutineRunner.Instance.StopCoroutine(this._animationCoroutine);
            this._animationCoroutine = null;
        }
    }
    public long TargetValue {
        get {
            return _targetValue;
        }
        // An inactive object shows the new value at once with no animation.
        set {
            _targetValue = value;
            if (gameObject.activeInHierarchy) {
                UpdateCounter();
            }
            else {
                CurrentValue = _targetValue;
            }
        }
    }

    /// <summary>
    /// Fetched lazily because CurrentValue can be set before Awake has run, for example on an
    /// object that has never been active.
    /// </summary>
    public Text CounterText {
        get {
            if (!_counterText) {
                _counterText = GetComponent<Text>();
            }
            return _counterText;
        }
    }
    
    public void Awake() {
        _counterText = GetComponent<Text>();
    }

    /// <summary>
    /// The running animation is stopped first so two coroutines never write the label at the same
    /// time.
    /// </summary>
    private void UpdateCounter() {
        if (_animationCoroutine != null) {
            GlobalCoroutineRunner.Instance.StopCoroutine(_animationCoroutine);
        }

        _animationCoroutine = AnimationCoroutine();
        GlobalCoroutineRunner.Instance.StartCoroutine(_animationCoroutine);
    }

    /// <summary>
    /// The start value is captured once, so each step lerps from the same origin. With i from 0 to
    /// 10 and t = i/11, going from 0 to 1100 shows 0, 100, ..., 1000, one step every 0.4/11 ≈ 0.036
    /// s by default, and the final assignment lands exactly on 1100.
    /// </summary>
    private IEnumerator AnimationCoroutine() {
        long currentValue = _currentValue;

        for (int i = 0; i < ITERATIONS; i++) {

            yield return new WaitForSeconds(this._animationTime / ITERATIONS);

            // Mathf.Lerp works in float, so very large long values can lose precision in the
            // intermediate steps, but not in the final value.
            CurrentValue = (long)Mathf.Lerp(currentValue, _targetValue, i / (float)ITERATIONS);
        }

        CurrentValue = _targetValue;
    }
}
