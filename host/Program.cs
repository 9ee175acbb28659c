// The start: dotnet run --project host -- [--server HOST] [--port N] [--seconds N]
// Registers the scenes and prefabs, loads "init" and runs frames until Application.Quit or the seconds given.
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            float seconds = Start(args);
            EngineLoop.RunUntil(() => EngineLoop.QuitRequested, seconds);
        }

        // The seconds to run: forever unless given.
        public static float Start(string[] args)
        {
            float seconds = float.PositiveInfinity;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server") Scenes.Server = args[i + 1];
                if (args[i] == "--port") Scenes.Port = int.Parse(args[i + 1]);
                if (args[i] == "--seconds") seconds = float.Parse(args[i + 1]);
            }
            Prefabs.Register();
            Scenes.Register();
            Application.LoadLevel("init");
            return seconds;
        }
    }
}
