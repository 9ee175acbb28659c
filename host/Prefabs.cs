// The prefabs the game loads from Resources, with the objects and fields their scripts bind.
using UnityEngine;

namespace Host
{
    public static class Prefabs
    {
        public static void Register()
        {
            EngineLoop.Prefabs["yesno"] = () => Dialog(true);
            EngineLoop.Prefabs["ok"] = () => Dialog(false);
        }

        // The "yesno" dialog has an ok and a no button; the "ok" dialog only the first.
        static GameObject Dialog(bool withNo)
        {
            var root = new GameObject(withNo ? "yesno" : "ok");
            var dialog = root.AddComponent<MessageDialog>();
            dialog.title = Scenes.Text(root, "title", 0, 2);
            dialog.text = Scenes.Text(root, "text", 0, 1);
            dialog.ok = Scenes.Button(root, "ok", withNo ? -2 : 0, -2);
            dialog.okLabel = Scenes.Text(dialog.ok, "label", 0, 0);
            if (withNo)
            {
                dialog.no = Scenes.Button(root, "no", 2, -2);
                dialog.noLabel = Scenes.Text(dialog.no, "label", 0, 0);
            }
            return root;
        }
    }
}
