// GameClient takes port 9933 when it starts; this points it at the port the start was given.
using UnityEngine;

namespace Host
{
    public class ServerPort : MonoBehaviour
    {
        public int port;

        void Start()
        {
            GameClient.cfg.Port = port;
        }
    }
}
