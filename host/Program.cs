// The start: registers the scenes and prefabs and runs the game's frames.
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Prefabs.Register();
            Scenes.Register();
            EngineLoop.RunUntil(() => EngineLoop.QuitRequested, 10);
        }
    }
}
