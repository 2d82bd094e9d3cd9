/*
 * Counts down a duration on an Image's fill from 1 to 0, calling onUpdate each frame and
 * onComplete once when time runs out. Elapsed time comes from the UTC clock, so time that passes
 * while the object is inactive still counts. The coroutine runs on the global runner, and OnEnable
 * restarts the same enumerator there, which resumes the countdown rather than restarting it.
 * OnDestroy sets _destroyed, which ends the loop, skips onComplete and blocks later starts.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class RunInBackgroundTimer : MonoBehaviour
{
    private DateTime _startTime = default;
    private IEnumerator _timerCoroutine = null;
    private Image _timerImage = null;

    private float _duration = 0;
    private Action _onComplete = null;
    private Action _onUpdate = null;
    private bool _destroyed = false;

    public void Awake()
    {
        _timerImage = GetComponent<Image>();
    }

    public void OnEnable()
    {
        if (_timerCoroutine != null && _destroyed == false)
        {
            // Resumed on the global runner that StartTimer used, so it runs once a frame and
            // StopTimer can stop it.
            Singleton<GlobalCoroutineRunner>.Instance.StopCoroutine(_timerCoroutine);
            Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(_timerCoroutine);
        }
    }

    public void OnDestroy()
    {
        _destroyed = true;
        StopTimer();
    }

    public void StartTimer(float duration, Action onUpdate, Action onComplete)
    {
        if (_destroyed)
            return;
        
        if (_timerImage == null)
        {
            _timerImage = GetComponent<Image>();  
        }

        _duration = duration;
        _onUpdate = onUpdate;
        _onComplete = onComplete;

        _startTime = DateTime.UtcNow;
        // Stops the previous countdown before the new enumerator replaces the only reference to
        // it.
        StopTimer();
        _timerCoroutine = StartTimerCoroutine();
        Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(_timerCoroutine);
    }

    public void StopTimer()
    {
        if (_timerCoroutine != null && Singleton<GlobalCoroutineRunner>.Instance != null)
        {
            Singleton<GlobalCoroutineRunner>.Instance.StopCoroutine(_timerCoroutine);
            _timerCoroutine = null;
        }
    }

    private IEnumerator StartTimerCoroutine()
    {
        _timerImage.fillAmount = 1f;

        while (_destroyed == false)
        {
            // For example, a duration of 10 with 4 seconds elapsed gives timeLeft 6 and fill 0.6.
            // A zero duration breaks at once, before any division.
            float elapsed = (float)(DateTime.UtcNow - _startTime).TotalSeconds;
            float timeLeft = _duration - elapsed;

            if (timeLeft <= 0f)
            {
                break;
            }

            _timerImage.fillAmount = timeLeft / _duration;

            _onUpdate?.Invoke();

            yield return null;
        }

        if (_destroyed == false)
        {
            _timerImage.fillAmount = 0f;
            _onComplete?.Invoke();
        }
    }
}
