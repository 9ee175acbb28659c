using UnityEngine;

/// <summary>
/// The first-launch funnel events. No analytics service is here, so each event goes to the log.
/// </summary>
public static class gstat_manager
{
    public static void SetEventFirstLaunch(string eventName, string where)
    {
        Debug.Log("First launch event: " + eventName + " (" + where + ")");
    }
}
