namespace Assets
{
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using UnityEngine;
  using UnityEngine.SceneManagement;

  /// <summary>
  /// Timer controller.
  /// </summary>
  public class TimerController : MonoBehaviour
  {
    /// <summary>
    /// The time events.
    /// </summary>
    [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public static List<TimeEvent> TimeEvents = new List<TimeEvent>();

    /// <summary>
    /// The tick timer.
    /// </summary>
    private static float tickTimer = 0;

    // stores present UTC timestamp in seconds
    /// <summary>
    /// The timestamp.
    /// </summary>
    private static int timestamp;

    /// <summary>
    /// The timer.
    /// </summary>
    private static float timer = 0;

    /// <summary>
    /// Gets the timestamp.
    /// </summary>
    /// <returns>
    /// The timestamp.
    /// </returns>
    public static int GetTimestamp()
    {
      return timestamp;
    }

    /// <summary>
    /// Resets the tick timer.
    /// </summary>
    public static void ResetTickTimer()
    {
      tickTimer = 0;
    }

    /// <summary>
    /// News the timestamp.
    /// </summary>
    /// <param name="newTimestamp">The new timestamp.</param>
    public static void NewTimestamp(int newTimestamp)
    {
      // A server timestamp replaces the local count, and the partial second is dropped.
      timestamp = newTimestamp;
      timer = 0;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
      // NGUI's RealTime gives unscaled time, so the clock keeps counting when the time scale
      // changes.
      timer += RealTime.deltaTime;
      // At most one second is added per frame and the rest is carried. A 1.3 s total adds one
      // second and leaves 0.3. A long gap catches up one second per frame.
      if (timer > 1)
      {
        timestamp++;
        timer--;

        // Check can remove the current event, which shifts the next one into index i. That event
        // is then checked on the following second.
        for (int i = 0; i < TimeEvents.Count; i++)
        {
          TimeEvents[i].Check(timestamp);
        }
      }

      // Check-ins and news run only in the scene with build index 1.
      if (SceneManager.GetActiveScene().buildIndex == 1)
      {
        tickTimer += RealTime.deltaTime;
        // Without a session, tickTimer keeps growing. The tick is then sent on the first frame
        // after a session id appears.
        if (tickTimer > 60)
        {
          if (Player.SP.CurrentPlayerData.SessionId.Length > 0)
          {
            tickTimer = 0;
            NetworkFunctionsPlayer.SP.TickRequest(false);
          }
        }

        if (NetworkFunctionsPlayer.SP.NewGameNews)
        {
          // The flag is cleared before the request, and only when no other request is running, so
          // news is fetched once per flag.
          if (!NetworkController.SP.RequestInProgress)
          {
            NetworkFunctionsPlayer.SP.NewGameNews = false;
            NetworkFunctionsNews.SP.GetNewsRequest();
          }
        }
      }
    }

    /// <summary>
    /// The time event.
    /// </summary>
    public abstract class TimeEvent
    {
      /// <summary>
      /// The timestamp.
      /// </summary>
      private int timestamp;

      /// <summary>
      /// Initializes a new instance of the <see cref="TimerController+TimeEvent"/> class.
      /// </summary>
      /// <param name="timestamp">The timestamp.</param>
      public TimeEvent(int timestamp)
      {
        this.timestamp = timestamp;
      }

      /// <summary>
      /// Checks the timestamp.
      /// </summary>
      /// <param name="actualTimestamp">The actual timestamp.</param>
      public void Check(int actualTimestamp)
      {
        // The check is strictly greater: an event for timestamp 100 fires at 101. It then removes
        // itself, so each event runs only once.
        if (actualTimestamp > this.timestamp)
        {
          this.Execute();
          TimeEvents.Remove(this);
        }
      }

      /// <summary>
      /// Executes this instance.
      /// </summary>
      protected abstract void Execute();
    }

    /// <summary>
    /// Timer Class
    /// </summary>
    public class Timer
    {
      /// <summary>
      /// Sets <see cref="Timer.EndTime"/> UNIX time stamp, when timer should be finished for save.
      /// </summary>
      [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
      public int EndTime;

      /// <summary>
      /// Sets <see cref="Timer.ObjectReference"/> a reference to object triggered the timer for save.
      /// </summary>
      [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
      public string ObjectReference;

      /// <summary>
      /// Sets <see cref="Timer.RemainingTime"/> remaining time in seconds for save.
      /// </summary>
      [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
      public float RemainingTime;

      /// <summary>
      /// Sets <see cref="Timer.StartTime"/> UNIX time stamp, when timer is started for save.
      /// </summary>
      [SuppressMessageAttribute("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
      public int StartTime;

      /// <summary>
      /// Initializes a new instance of the <see cref="TimerController+Timer"/> class.
      /// </summary>
      public Timer()
      {
        this.ObjectReference = string.Empty;
        this.StartTime = 0;
        this.EndTime = 0;
        this.RemainingTime = 0;
      }
    }
  }
}
