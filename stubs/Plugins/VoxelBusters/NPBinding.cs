// A plain stand-in for VoxelBusters' native plug-in: nothing is shown and no game service is asked. Alerts are recorded
// and answered with their only button; scores are recorded. The local user signs in when the caller of the stand-in has
// given it an Identifier.
using System.Collections.Generic;
using UnityEngine;

public static class NPBinding
{
    public static VoxelBusters.NativePlugins.UI UI { get; } = new VoxelBusters.NativePlugins.UI();
    public static VoxelBusters.NativePlugins.GameServices GameServices { get; } = new VoxelBusters.NativePlugins.GameServices();
}

namespace VoxelBusters.NativePlugins
{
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
        public LocalUser LocalUser { get; } = new LocalUser();

        public bool IsAvailable() => true;

        public void ReportScoreWithID(string leaderboardId, long score, Score.ReportScoreCompletion onCompletion)
        {
            reportedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
            onCompletion?.Invoke(true, null);
        }
    }
}

namespace VoxelBusters.NativePlugins
{
    public class LocalUser
    {
        public delegate void AuthenticationCompletion(bool success, string error);
        public delegate void ImageCompletion(Texture2D texture, string error);

        public string Name, Identifier;
        public Texture2D Image;

        public void Authenticate(AuthenticationCompletion onCompletion)
        {
            bool success = !string.IsNullOrEmpty(Identifier);
            onCompletion(success, success ? null : "No Google account signs in");
        }

        public void GetImageAsync(ImageCompletion onCompletion) => onCompletion(Image, Image == null ? "No image" : null);
    }
}

namespace VoxelBusters.NativePlugins.Score
{
    public delegate void ReportScoreCompletion(bool success, string error);
}
