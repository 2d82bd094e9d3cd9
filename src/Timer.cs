/*
 * Counts down in a Text, updating every frame on the global coroutine runner and calling
 * OnCountingEndAction once at zero. Starting a countdown first stops any running one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Text))]
internal class Timer : MonoBehaviour
{
  private Coroutine _countDown;

  public Action OnCountingEndAction;

  [SerializeField] private Text _timer;


  public void StartCounting(double secondsLeft)
  {
    StopTimer();
    _countDown = GlobalCoroutineRunner.Instance.StartCoroutine(UpdateFreeTimer(secondsLeft));
  }

  public void StopTimer()
  {
    // Skipped when no countdown is running or the runner instance is gone.
    if (_countDown != null && GlobalCoroutineRunner.Instance != null)
    {
      GlobalCoroutineRunner.Instance.StopCoroutine(_countDown);
      _countDown = null;
    }
  }

  private IEnumerator UpdateFreeTimer(double secondsLeft)
  {
    double timeLeft = secondsLeft;

    while (true)
    {
      if (timeLeft > 0)
      {
        // Shown seconds are truncated, so 4.7 seconds left is passed on as 4.
        _timer.text = TimeUtils.ConvertTimestampToDateFormat((long) timeLeft);

        timeLeft -= Time.deltaTime;

        yield return null;
      }
      else
      {
        // The handle is cleared before the callback, so the callback can start a new countdown.
        StopTimer();

        if (OnCountingEndAction != null)
        {
          OnCountingEndAction();
        }

        break;
      }
    }
  }
}
