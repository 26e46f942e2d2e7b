using System;

/// <summary>
/// Game-wide events. UpdateEvent is raised once a frame, on the main loop, by GameManager.
/// </summary>
public class Events
{
    public static event Action UpdateEvent;

    public static void RaiseUpdate()
    {
        UpdateEvent?.Invoke();
    }
}
