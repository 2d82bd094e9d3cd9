/*
 * Calls the subscribed callbacks about once a second with the current server time. The ticks fall
 * half a second after each whole UTC second.
 */
using System;
using System.Collections.Generic;

public class TimerService : Singleton<TimerService>
{
    private long _serverTime;
    private readonly List<Action<long>> _observers = new List<Action<long>>();
    
    public void Subscribe(Action<long> action, bool initializeValue = false)
    {
        _observers.Add(action);

        // initializeValue delivers the last stored time right away.
        if (initializeValue)
        {
            action(_serverTime);
        }
    }

    public void Unsubscribe(Action<long> action)
    {
        _observers.Remove(action);
    }

    private void Start()
    {
        // Delay to the next half-second mark: at 12.3 s the delay is 1.2 s, which lands on 13.5.
        double timeWithoutSeconds = 1.5 - DateTime.UtcNow.Ticks % (long) 1e7 / 1e7;

        _serverTime = TimeUtils.GetCurrentServerTime();

        InvokeRepeating(nameof(EverySecondUpdate), (float) timeWithoutSeconds, 1f);
    }

    private void EverySecondUpdate()
    {
        _serverTime = TimeUtils.GetCurrentServerTime();

        // Iterates over a copy, so callbacks may unsubscribe while it runs, as BuyInWindowView's
        // Close does.
        foreach (Action<long> observer in new List<Action<long>>(_observers))
        {
            observer(_serverTime);
        }
    }
}
