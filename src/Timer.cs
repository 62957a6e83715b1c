using System;
using UnityEngine;

/// <summary>
/// Countdown of one period that can queue more periods after it. The state is kept in PlayerPrefs
/// under the timer's name, with the start of the running period as a UTC file time string.
/// </summary>
public class Timer
{
    public bool isActive;
    /// <summary>
    /// Free value kept with the timer, e.g. the time-locked level.
    /// </summary>
    public int value;
    /// <summary>
    /// Periods still queued after the running one.
    /// </summary>
    public int repeat;

    public event VoidEventHandler OnRepeat = delegate () { };
    public event VoidEventHandler OnComplete = delegate () { };

    private string name;
    private TimeSpan period;
    private DateTime start;

    public Timer(string name, int hours, int minutes, int seconds)
    {
        this.name = name;
        period = new TimeSpan(hours, minutes, seconds);
    }

    /// <summary>
    /// Loads the saved state and runs the periods that ended while the game was closed. The last
    /// period is left to Update, so its OnComplete reaches the handlers attached after this call.
    /// </summary>
    public void CheckIfActivated()
    {
        value = PlayerPrefs.GetInt(name + "_value");
        isActive = PlayerPrefs.HasKey(name);
        if (isActive)
        {
            start = StringToDateTime.ToDateTime(PlayerPrefs.GetString(name));
            repeat = PlayerPrefs.GetInt(name + "_repeat");
            Check(false);
        }
    }

    public void Update()
    {
        Check(true);
    }

    private void Check(bool complete)
    {
        while (isActive && GetTimeLeft() <= TimeSpan.Zero)
        {
            if (repeat > 0)
            {
                repeat--;
                start += period;
                Save();
                OnRepeat();
            }
            else if (complete)
            {
                Invalidate();
                OnComplete();
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Starts one period from now.
    /// </summary>
    public void ScheduleTimer()
    {
        isActive = true;
        repeat = 0;
        start = DateTime.UtcNow;
        Save();
    }

    /// <summary>
    /// Queues one more period, or starts one when the timer is idle.
    /// </summary>
    public void AddToTimer()
    {
        if (!isActive)
        {
            ScheduleTimer();
            return;
        }
        repeat++;
        Save();
    }

    /// <summary>
    /// Drops queued periods; the running one goes on. Dropping more than are queued stops the timer.
    /// </summary>
    public void SubtractFromTimer(int count)
    {
        repeat -= count;
        if (repeat < 0)
        {
            Invalidate();
        }
        else
        {
            Save();
        }
    }

    /// <summary>
    /// Stops the timer without firing its events. The value is kept.
    /// </summary>
    public void Invalidate()
    {
        isActive = false;
        repeat = 0;
        PlayerPrefs.DeleteKey(name);
        PlayerPrefs.DeleteKey(name + "_repeat");
        PlayerPrefsSave.Save();
    }

    /// <summary>
    /// Time left in the running period, zero when idle.
    /// </summary>
    public TimeSpan GetTimeLeft()
    {
        if (!isActive)
        {
            return TimeSpan.Zero;
        }
        TimeSpan left = start + period - DateTime.UtcNow;
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }

    /// <summary>
    /// Time until the last queued period ends.
    /// </summary>
    public TimeSpan GetTotalTimeLeft()
    {
        return isActive ? GetTimeLeft() + TimeSpan.FromTicks(period.Ticks * repeat) : TimeSpan.Zero;
    }

    private void Save()
    {
        PlayerPrefs.SetString(name, start.ToFileTimeUtc().ToString());
        PlayerPrefs.SetInt(name + "_repeat", repeat);
        PlayerPrefs.SetInt(name + "_value", value);
        PlayerPrefsSave.Save();
    }
}
