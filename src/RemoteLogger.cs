using UnityEngine;

/// <summary>
/// Remote logging, switched on by the opponent's "debug" macro. No log service is here, so it only notes that it is on.
/// </summary>
public static class RemoteLogger
{
    public static bool enabled;

    public static void Enable()
    {
        enabled = true;
        Debug.Log("Remote logging on");
    }
}
