// A plain stand-in for VoxelBusters' native plug-in: nothing is shown and no game service is asked. Alerts are recorded
// and answered with their only button; scores are recorded.
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        public static UI UI { get; } = new UI();
        public static GameServices GameServices { get; } = new GameServices();
    }

    public class UI
    {
        public delegate void AlertDialogCompletion(string buttonPressed);
        public readonly List<string> alerts = new List<string>();

        public void ShowAlertDialogWithSingleButton(string title, string message, string button, AlertDialogCompletion onCompletion)
        {
            alerts.Add(title + ": " + message);
            onCompletion?.Invoke(button);
        }
    }

    public class GameServices
    {
        public readonly List<KeyValuePair<string, long>> reportedScores = new List<KeyValuePair<string, long>>();

        public void ReportScoreWithID(string leaderboardId, long score, Score.ReportScoreCompletion onCompletion)
        {
            reportedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
            onCompletion?.Invoke(true, null);
        }
    }
}

namespace VoxelBusters.NativePlugins.Score
{
    public delegate void ReportScoreCompletion(bool success, string error);
}
