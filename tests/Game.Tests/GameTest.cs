using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts from an empty engine, the older game state cleared and the stand-ins' answers at their defaults.
    public abstract class GameTest
    {
        protected GameTest()
        {
            EngineLoop.Reset();
            foreach (var type in new[] { typeof(mt), typeof(GameClient), typeof(GameSettings), typeof(streaming), typeof(Prefs), typeof(Chat), typeof(PhotoCache), typeof(ads), typeof(PreloaderPanel), typeof(tutorial), typeof(Simulation.Simulator), typeof(UnityEngine.Advertisements.Advertisement),
                typeof(com.playGenesis.VkUnityPlugin.VkApi), typeof(SPFacebook) })
                Fresh(type);
            GooglePlayRTM.invitationUIResult = AdroidActivityResultCodes.RESULT_CANCELED;
            AndroidDialog.answer = AndroidDialogResult.CLOSED;
            GooglePlayConnection.signedIn = false;
        }

        static readonly Dictionary<FieldInfo, object> initial = new Dictionary<FieldInfo, object>();

        // The game's static state as a new run has it: each static field gets its first value back, and a list or
        // other object a new one of its kind.
        static void Fresh(Type type)
        {
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                if (!initial.TryGetValue(f, out var first)) initial[f] = first = f.GetValue(null);
                f.SetValue(null, first == null || first is string || first is Delegate || first.GetType().IsValueType ? first : Activator.CreateInstance(first.GetType()));
            }
        }

        protected static Camera MainCamera(bool kept = false)
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0, 0, -10);
            if (kept) UnityEngine.Object.DontDestroyOnLoad(cam);
            return cam.AddComponent<Camera>();
        }

        protected static T Make<T>(float x = 0, float y = 0) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = new Vector3(x, y, 0);
            return go.AddComponent<T>();
        }

        // An object that taps hit.
        protected static GameObject Button(float x, float y = 0)
        {
            var go = new GameObject("button " + x + " " + y);
            go.transform.position = new Vector3(x, y, 0);
            go.AddComponent<BoxCollider2D>();
            return go;
        }

        // The press frame and the release frame.
        protected static void Tap(GameObject go)
        {
            EngineLoop.Click(go);
            EngineLoop.Frame();
            EngineLoop.Frame();
        }

        protected static void Frames(int n)
        {
            for (int i = 0; i < n; i++) EngineLoop.Frame();
        }
    }
}
