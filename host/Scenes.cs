// The scenes the game loads, each with the objects and fields its scripts look up or bind.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Each builder makes its own camera first and then every object afresh, wiring fields only to
    /// objects made earlier in the same builder, such as a panel's gameObject serving as parent for
    /// that panel's texts.
    /// </summary>
    public static class Scenes
    {
        // The game's server.
        public static string Server = "127.0.0.1";
        /// <summary>
        /// Logo copies Server and Port into the client's fields as it builds them, so a later
        /// change reaches only a client built afterwards.
        /// </summary>
        public static int Port = 9933;

        /// <summary>
        /// Maps the keys "init", "logo" and "game" to the builders below; Init stores "logo", one
        /// of these keys, in controller.scene.
        /// </summary>
        public static void Register()
        {
            EngineLoop.Scenes["init"] = Init;
            EngineLoop.Scenes["logo"] = Logo;
            EngineLoop.Scenes["game"] = Game;
        }

        // The first scene: the version check and splash (controller) under the preloader panel ("ValraTia").
        public static void Init()
        {
            // Kept so its GameObject can be handed to controller.cam below.
            var cam = Camera();
            var panel = new GameObject("ValraTia").AddComponent<valratia>();
            (panel.button, panel.spriteExit) = (Sprite(panel.gameObject, "button"), new Sprite());
            var root = new GameObject("controller");
            var controller = root.AddComponent<controller>();
            (controller.scene, controller.version, controller.url_market) = ("logo", 1, "market://details?id=minihockey");
            (controller.logo, controller.anim, controller.cam) = (Sprite(root, "splash"), root.AddComponent<Animator>(), cam.gameObject);
        }

        // The sign-in: the game's client, and login with its provider buttons, texts and input fields.
        public static void Logo()
        {
            Camera();
            var client = new GameObject("GameClient").AddComponent<GameClient>();
            client.server = Server;
            (client.pingText, client.roomText) = (Child(client.gameObject, "ping", 0, 0).AddComponent<UnityEngine.UI.Text>(), Child(client.gameObject, "room", 0, 0).AddComponent<UnityEngine.UI.Text>());
            // The port rides on a separate ServerPort component on the client's object, not on
            // GameClient itself.
            client.gameObject.AddComponent<ServerPort>().port = Port;
            var root = new GameObject("login");
            var login = root.AddComponent<login>();
            (login.scene, login.manual_prefix, login.def) = ("main_menu", "m_", new Texture2D(8, 8));
            login.text = Text(root, "text", 0, 4);
            login.reff = Child(root, "waiting", 0, 3);
            login.provs = Child(root, "providers", 0, 0);
            (login.VkButton, login.FbButton, login.bt_guest) = (LoginButton(login.provs, "vk", -6, 1), LoginButton(login.provs, "fb", -4, 1), LoginButton(login.provs, "guest", -2, 1));
            (login.bt_gplus, login.bt_gameCenter) = (LoginButton(login.provs, "google", 0, 1), LoginButton(login.provs, "game center", 2, 1));
            (login.bt_mreg, login.bt_mlog, login.bt_mguest) = (LoginButton(login.provs, "register", -2, -1), LoginButton(login.provs, "log in", 0, -1), LoginButton(login.provs, "manual guest", 2, -1));
            (login.iName, login.iLogin, login.iPass) = (Field(login.provs, "name"), Field(login.provs, "login"), Field(login.provs, "password"));
            (login.error_name, login.error_login, login.error_pass) = (Text(login.provs, "name error", 4, 0), Text(login.provs, "login error", 4, -1), Text(login.provs, "password error", 4, -2));
            // Offline hangs on login's root rather than on providers and starts inactive; logout
            // sits apart at (6, 3).
            login.bt_offline = LoginButton(root, "offline", 0, -3);
            login.bt_offline.SetActive(false);
            login.bt_logout = LoginButton(root, "logout", 6, 3);
        }

        static GameObject LoginButton(GameObject parent, string name, float x, float y)
        {
            var button = Button(parent, name, x, y);
            button.AddComponent<Animator>();
            return button;
        }

        /// <summary>
        /// An InputField on a child at the parent's origin, so every field made this way overlaps
        /// the others.
        /// </summary>
        static UnityEngine.UI.InputField Field(GameObject parent, string name) => Child(parent, name, 0, 0).AddComponent<UnityEngine.UI.InputField>();

        // The match: the pieces of both sides and the ball (streaming sits on the ball, whose id_stream its setEndTurn
        // handling takes), the match controller with its panels, the star bar and the sprites.
        public static void Game()
        {
            Camera();
            // The ball is made first and stays first in match.gos; side none keeps fishka,
            // manager_skin and manager_position off it.
            var ball = Piece("ball", "ball", GameSettings.eplayer.none, 0, 0);
            var stream = ball.gameObject.AddComponent<streaming>();
            // With no parent, the debug text and the wifi error sit at the scene root, at world
            // position (0, 4) and at the origin.
            stream.debug = Text(null, "debug", 0, 4);
            stream.wifiError = Inactive(null, "wifi error");
            var root = new GameObject("MainController");
            var match = root.AddComponent<MainController>();
            // Player 1 pieces sit below the centre line and player 2 pieces above it; each rid is
            // the id of the piece at the point mirrored through the origin, e.g. p1_1 at (-1, -2)
            // has rid p2_1, which sits at (1, 2) and has rid p1_1 in turn.
            match.gos = new List<id_stream> { ball,
                Piece("p1_1", "p2_1", GameSettings.eplayer.player1, -1, -2), Piece("p1_2", "p2_2", GameSettings.eplayer.player1, 1, -2),
                Piece("p2_1", "p1_1", GameSettings.eplayer.player2, 1, 2), Piece("p2_2", "p1_2", GameSettings.eplayer.player2, -1, 2) };
            match.ai = Child(root, "bot", 0, 0).AddComponent<Behaviour>();
            match.ai.enabled = false;
            // Panel returns the added component, so each panel's texts below take its gameObject
            // as parent, at (0, 0) and (0, 1).
            match.lobb = Panel<LobbyPanel>(root, "lobby");
            (match.lobb.state, match.lobb.userName) = (Text(match.lobb.gameObject, "state", 0, 0), Text(match.lobb.gameObject, "name", 0, 1));
            match.matc = Panel<ChampMatchPanel>(root, "champ match");
            (match.matc.connState, match.matc.userName) = (Text(match.matc.gameObject, "state", 0, 0), Text(match.matc.gameObject, "name", 0, 1));
            match.matc.connecting = Inactive(match.matc.gameObject, "connecting");
            match.EndLevel = Panel<EndLevelPanel>(root, "end level");
            match.EndLevel.userIco2 = Sprite(match.EndLevel.gameObject, "photo 2");
            (match.EndLevel.win, match.EndLevel.userLeft, match.EndLevel.revans) =
                (Inactive(match.EndLevel.gameObject, "win"), Inactive(match.EndLevel.gameObject, "user left"), Inactive(match.EndLevel.gameObject, "revans"));
            (match.bids, match.champbids) = (Panel<BidsPanel>(root, "bids"), Panel<BidsPanel>(root, "champ bids"));
            match.chat = Panel<MatchChat>(root, "chat");
            match.chat.message = Text(match.chat.gameObject, "message", 0, 0);
            match.chat.phrases = new[] { "Hello!", "Good luck!", "Well played!", "Thanks!" };
            match.positionBtn = Panel<PositionButton>(root, "position button");
            match.mini_skin2 = Sprite(root, "skin 2").gameObject.AddComponent<manager_skin>();
            (match.info, match.moneyScoreText) = (Text(root, "info", 0, 5), Text(root, "stake", 2, 5));
            (match.userName2, match.userLevel2, match.userLevel1) = (Text(root, "name 2", 4, 5), Text(root, "level 2", 4, 4), Text(root, "level 1", -4, 4));
            (match.userIco2, match.moneyScoreRenderer) = (Sprite(root, "photo 2"), Sprite(root, "stake icon"));
            (match.defSp, match.moneyScoreSprite) = (new Sprite(), new Sprite());
            (match.turn1, match.turn2) = (Inactive(root, "turn 1"), Inactive(root, "turn 2"));
            new GameObject("star bar").AddComponent<starBar>();
            var sprites = new GameObject("sprites").AddComponent<SpriteDatabase>();
            (sprites.PhotoNormal, sprites.patterns) = (new Sprite(), new Sprite[0]);
        }

        /// <summary>
        /// Each call adds another object tagged MainCamera, the tag Unity's Camera.main looks for;
        /// each builder here calls it once.
        /// </summary>
        public static Camera Camera()
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            // A Unity camera faces +z by default, so from z = -10 it looks at the z = 0 plane
            // every Child is placed on.
            cam.transform.position = new Vector3(0, 0, -10);
            return cam.AddComponent<Camera>();
        }

        /// <summary>
        /// Builds one piece as a root object named id at (x, y) with a renderer, a Rigidbody2D and
        /// an id_stream holding id and rid.
        /// </summary>
        static id_stream Piece(string id, string rid, GameSettings.eplayer side, float x, float y)
        {
            var sprite = Sprite(null, id);
            sprite.transform.localPosition = new Vector3(x, y, 0);
            sprite.gameObject.AddComponent<Rigidbody2D>();
            var piece = sprite.gameObject.AddComponent<id_stream>();
            (piece.id, piece.rid) = (id, rid);
            if (side != GameSettings.eplayer.none)
            {
                sprite.gameObject.AddComponent<fishka>().player = side;
                sprite.gameObject.AddComponent<manager_skin>();
                sprite.gameObject.AddComponent<manager_position>();
            }
            return piece;
        }

        public static GameObject Child(GameObject parent, string name, float x, float y)
        {
            var go = new GameObject(name);
            // The parent is set before localPosition so that (x, y) is measured from the parent;
            // with no parent the object stays at the scene root and (x, y) is its world position.
            if (parent != null) go.transform.parent = parent.transform;
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        public static TextMesh Text(GameObject parent, string name, float x, float y) => Child(parent, name, x, y).AddComponent<TextMesh>();
        static SpriteRenderer Sprite(GameObject parent, string name) => Child(parent, name, 0, 0).AddComponent<SpriteRenderer>();
        static T Panel<T>(GameObject parent, string name) where T : Component => Child(parent, name, 0, 0).AddComponent<T>();

        public static GameObject Button(GameObject parent, string name, float x, float y)
        {
            var go = Child(parent, name, x, y);
            go.AddComponent<BoxCollider2D>();
            return go;
        }

        /// <summary>
        /// Objects made here start switched off, so they neither render nor run components until
        /// something sets them active.
        /// </summary>
        public static GameObject Inactive(GameObject parent, string name)
        {
            var go = Child(parent, name, 0, 0);
            go.SetActive(false);
            return go;
        }
    }
}
