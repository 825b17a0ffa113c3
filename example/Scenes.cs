// The engine's part: builds in code what Unity's scene and prefab files would hold, with the
// names, components, fields and wired handlers that the game's scripts look up or use.
using System.Linq;
using CubeBall.Game;
using CubeBall.Menu;
using CubeBall.NetworkMatch;
using CubeBall.Tools;
using CubeBall.Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the scenes on demand. Register makes the shared prefabs once and hands World one
    /// builder per scene name. Each builder creates the named objects, components and wired fields
    /// that the game's scripts look up.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Edge lengths of the cube arena. Arena places each face size/2 from the origin, so the
        /// small arena's faces are at ±2.
        /// </summary>
        public const float SmallArenaSize = 4;
        public const float BigArenaSize = 6;

        /// <summary>
        /// A 1 by 1 pad, 0.1 thick along its local z, which points into the cube.
        /// </summary>
        static readonly Vector3 PadSize = new Vector3(1, 1, 0.1f);
        /// <summary>
        /// Indexed by face id and applied to (0, 0, -size/2). Index 0 turns that point to (size/2,
        /// 0, 0), 2 to (0, size/2, 0) and 4 to (0, 0, size/2), while the identity at 5 leaves it at
        /// (0, 0, -size/2).
        /// </summary>
        static readonly Quaternion[] FaceRotations =
        {
            Quaternion.Euler(0, -90, 0),
            Quaternion.Euler(0, 90, 0),
            Quaternion.Euler(90, 0, 0),
            Quaternion.Euler(-90, 0, 0),
            Quaternion.Euler(0, 180, 0),
            Quaternion.identity
        };

        /// <summary>
        /// Set only by Register, which must run before any scene is built, or these stay null.
        /// </summary>
        static GameObject explosionPrefab, ballPrefab, lobbyPlayerPrefab, playerPrefab, aiPlayerPrefab;
        /// <summary>
        /// One material shared by the networked Player prefab and the tutorial's player pad.
        /// </summary>
        static readonly Material localPlayerMaterial = new Material { name = "LocalPlayer" };

        public static void Register()
        {
            // The explosion prefab is made first because Ball copies it into the ball's
            // ExplosionPrefab; if it were made later, the ball prefab would keep null.
            explosionPrefab = World.Prefab("Explosion");
            ballPrefab = Ball(World.Prefab("Ball"));
            lobbyPlayerPrefab = World.Prefab("LobbyPlayer");
            lobbyPlayerPrefab.AddComponent<NetworkIdentity>();
            lobbyPlayerPrefab.AddComponent<NetworkLobbyPlayer>();
            lobbyPlayerPrefab.AddComponent<LobbyPlayerController>();
            // Both pad prefabs are networked, carrying NetworkIdentity and NetworkTransform; the
            // tutorial's pads are not.
            playerPrefab = Pad(World.Prefab("Player"), true);
            playerPrefab.AddComponent<PlayerPadController>().LocalPlayerMaterial = localPlayerMaterial;
            playerPrefab.AddComponent<NetworkPlayerInitializer>();
            aiPlayerPrefab = Pad(World.Prefab("AIPlayer"), true);
            aiPlayerPrefab.AddComponent<AIPadController>();
            aiPlayerPrefab.AddComponent<NetworkAIInitializer>();

            World.RegisterScene("StartScene", StartScene);
            World.RegisterScene("MenuScene", MenuScene);
            World.RegisterScene("TutorialScene", TutorialScene);
            // The two game scenes share one builder and differ only in arena size, 4 or 6.
            World.RegisterScene("SmallGameScene", () => GameScene(SmallArenaSize));
            World.RegisterScene("BigGameScene", () => GameScene(BigArenaSize));
        }

        /// <summary>
        /// A parented object is moved onto its parent's origin and orientation; an unparented one
        /// keeps GameObject's defaults. Passing false for active builds the object hidden, as the
        /// two secondary menus are.
        /// </summary>
        static GameObject Make(string name, GameObject parent = null, bool active = true)
        {
            var o = new GameObject(name);
            if (parent != null)
            {
                o.transform.parent = parent.transform;
                o.transform.localPosition = Vector3.zero;
                o.transform.localRotation = Quaternion.identity;
            }
            o.SetActive(active);
            return o;
        }

        static Text Label(string name, GameObject parent = null, string text = "")
        {
            var label = Make(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// The label is a child named after the button plus "Text", which GetComponentInChildren
        /// finds and Commands.Show lists. The handler is added to onClick as a persistent listener.
        /// </summary>
        static Button Button(string name, GameObject parent, UnityAction onClick, string text = "")
        {
            var button = Make(name, parent).AddComponent<Button>();
            Label(name + "Text", button.gameObject, text);
            button.onClick.AddPersistentListener(onClick);
            return button;
        }

        static Toggle Toggle(string name, GameObject parent, bool isOn)
        {
            var toggle = Make(name, parent).AddComponent<Toggle>();
            toggle.isOn = isOn;
            return toggle;
        }

        static GameObject Ball(GameObject ball)
        {
            // The collider's 0.25 radius makes a ball half a unit across.
            ball.tag = "Ball";
            ball.AddComponent<NetworkIdentity>();
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<SphereCollider>().radius = 0.25f;
            ball.AddComponent<BallController>().ExplosionPrefab = explosionPrefab;
            return ball;
        }

        static GameObject Pad(GameObject pad, bool networked)
        {
            // The Player tag is what BallController and Commands.Show use to recognize a pad.
            pad.tag = "Player";
            if (networked)
            {
                pad.AddComponent<NetworkIdentity>();
                pad.AddComponent<NetworkTransform>();
            }
            pad.AddComponent<BoxCollider>().size = PadSize;
            pad.AddComponent<MeshRenderer>();
            return pad;
        }

        /// <summary>Six face parents whose local +z points into the cube, each with its face at its origin.</summary>
        static void Arena(float size)
        {
            var arena = Make("Arena");
            // For a size of 4, face 0's parent sits at (2, 0, 0), turned so its +z points to the
            // centre, and its child face has a 4 by 4 by 0.1 collider at the parent's origin.
            // AIPadController reads that collider size to keep its pad inside the face.
            for (var i = 0; i < Constants.NB_FACES; i++)
            {
                var faceParent = Make(Constants.FacesNames[i], arena);
                faceParent.transform.rotation = FaceRotations[i];
                faceParent.transform.position = FaceRotations[i] * new Vector3(0, 0, -size / 2);
                Make(Constants.FacesObjectsNames[i], faceParent).AddComponent<BoxCollider>().size = new Vector3(size, size, 0.1f);
            }
        }

        /// <summary>
        /// The camera hangs under Head, so the GvrHead turning Head turns the camera with it. The
        /// MainCamera tag is what Camera.main looks for.
        /// </summary>
        static void Head()
        {
            var head = Make("Head");
            head.AddComponent<GvrHead>();
            var camera = Make("Main Camera", head);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Make("GvrReticle", camera).AddComponent<GvrReticle>();
            Make("GvrViewer").AddComponent<GvrViewer>();
            Make("GvrRecenterOnStart").AddComponent<GvrRecenterOnStart>();
        }

        /// <summary>
        /// Holds only the lobby manager, which carries the menu, game and offline scene names and
        /// the three network prefabs. maxPlayers is 6, one per face.
        /// </summary>
        static void StartScene()
        {
            var lobbyObject = Make("LobbyManager");
            var manager = lobbyObject.AddComponent<CustomNetworkLobbyManager>();
            manager.lobbyScene = "MenuScene";
            manager.playScene = "SmallGameScene";
            manager.offlineScene = "MenuScene";
            manager.maxPlayers = 6;
            manager.lobbyPlayerPrefab = lobbyPlayerPrefab.GetComponent<NetworkLobbyPlayer>();
            manager.gamePlayerPrefab = playerPrefab;
            manager.AIPlayerPrefab = aiPlayerPrefab;
            lobbyObject.AddComponent<AutoconnectNetworkDiscovery>();
            lobbyObject.AddComponent<Persistent>();
        }

        /// <summary>
        /// Unlike the game scenes, here GvrHead sits on the camera itself, and an EventSystem with
        /// the gaze input module drives the menus.
        /// </summary>
        static void MenuScene()
        {
            var camera = Make("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<GvrHead>();
            Make("GvrReticle", camera).AddComponent<GvrReticle>();
            Make("GvrViewer").AddComponent<GvrViewer>();
            var eventSystem = Make("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<GazeInputModule>();
            Make("Cube").AddComponent<CubeRotation>();

            var menus = Make("Menus").AddComponent<MenuController>();
            // Only MainMenu starts active; the server and options menus are built hidden.
            menus.MainMenu = Make("MainMenu", menus.gameObject);
            menus.SelectServerMenu = Make("SelectServerMenu", menus.gameObject, false);
            menus.GameOptionsMenu = Make("GameOptionsMenu", menus.gameObject, false);

            var mainMenu = menus.MainMenu.AddComponent<MainMenuController>();
            mainMenu.MenuController = menus;
            Button("TutorialButton", menus.MainMenu, mainMenu.TutorialButtonClicked, "Tutorial");
            Button("HostGameButton", menus.MainMenu, mainMenu.HostGameButtonClicked, "Host game");
            Button("JoinGameButton", menus.MainMenu, mainMenu.JoinGameButtonClicked, "Join game");
            var toggleVr = Button("ToggleVRButton", menus.MainMenu, mainMenu.ToggleVRButtonClicked);
            mainMenu.ToggleVrButtonText = toggleVr.GetComponentInChildren<Text>();
            // Declared before the button so that the click handler can capture it. It is assigned
            // once the button exists, and the lambda reads it only at click time.
            RecenterButtonController recenter = null;
            var recenterButton = Button("RecenterButton", menus.MainMenu, () => recenter.ButtonRecenterClicked(), "Recenter");
            recenter = recenterButton.gameObject.AddComponent<RecenterButtonController>();
            recenter.RecenterButton = recenterButton;
            recenter.RecenterButtonText = recenterButton.GetComponentInChildren<Text>();

            var selectServer = menus.SelectServerMenu.AddComponent<SelectServerMenuController>();
            selectServer.IPAddressText = Label("IPAddressText", menus.SelectServerMenu);
            // One button per character of "0123456789.", named and labelled with that character.
            // Each lambda captures its own key, because foreach makes a fresh variable on each
            // pass.
            foreach (var key in "0123456789.".Select(c => c.ToString()))
            {
                Button(key, menus.SelectServerMenu, () => selectServer.KeyboardButtonClicked(key), key);
            }
            Button("BackspaceButton", menus.SelectServerMenu, selectServer.BackscapeButtonClicked, "<-");
            selectServer.ConnectButton = Button("ConnectButton", menus.SelectServerMenu, selectServer.ConnectButtonClicked, "Connect");
            Button("MainMenuButton", menus.SelectServerMenu, menus.OnBackToMainMenu, "Main menu");

            var options = menus.GameOptionsMenu.AddComponent<GameOptionsMenuController>();
            var faceButtons = new Button[Constants.NB_FACES];
            for (var i = 0; i < Constants.NB_FACES; i++)
            {
                // A copy for each pass. Without it the lambdas would all share i and, after the
                // loop, each call FaceButtonClicked(6).
                var face = i;
                faceButtons[i] = Button(Constants.FacesNames[i] + "Button", menus.GameOptionsMenu, () => options.FaceButtonClicked(face));
            }
            // Face indices 0 to 5 map to Right, Left, Top, Bottom, Front and Back, matching the
            // positions FaceRotations gives them.
            options.RightButton = faceButtons[0];
            options.LeftButton = faceButtons[1];
            options.TopButton = faceButtons[2];
            options.BottomButton = faceButtons[3];
            options.FrontButton = faceButtons[4];
            options.BackButton = faceButtons[5];
            options.ServerIPText = Label("ServerIPText", menus.GameOptionsMenu);
            // Each toggle, and the slider below, gets its start value before its listener is
            // added, so setting it calls no handler. ResetBall starts on, MultiBall and
            // AccelerateBall off.
            options.ResetBallToggle = Toggle("ResetBallToggle", menus.GameOptionsMenu, true);
            options.ResetBallToggle.onValueChanged.AddPersistentListener(options.ResetBallToggleChanged);
            options.MultiBallToggle = Toggle("MultiBallToggle", menus.GameOptionsMenu, false);
            options.MultiBallToggle.onValueChanged.AddPersistentListener(options.MultiBallToggleChanged);
            options.AccelerateBallToggle = Toggle("AccelerateBallToggle", menus.GameOptionsMenu, false);
            options.AccelerateBallToggle.onValueChanged.AddPersistentListener(options.AccelerateBallToggleChanged);
            options.ArenaTypeButton = Button("ArenaTypeButton", menus.GameOptionsMenu, options.ArenaButtonClicked, "Small");
            // The slider runs from 1 to 10 and starts at 5, matching the "5.0" text shown beside
            // it.
            options.BallSpeedSlider = Make("BallSpeedSlider", menus.GameOptionsMenu).AddComponent<Slider>();
            options.BallSpeedSlider.minValue = 1;
            options.BallSpeedSlider.maxValue = 10;
            options.BallSpeedSlider.value = 5;
            options.BallSpeedSlider.onValueChanged.AddPersistentListener(options.BallSpeedSliderValueChanged);
            options.BallSpeedValueText = Label("BallSpeedValueText", menus.GameOptionsMenu, "5.0");
            Button("StartButton", menus.GameOptionsMenu, options.StartButton, "Start");
            Button("SpectatorButton", menus.GameOptionsMenu, options.SpectatorButtonClicked, "Spectator");
            Button("MainMenuButton", menus.GameOptionsMenu, menus.OnBackToMainMenu, "Main menu");
        }

        static void TutorialScene()
        {
            Arena(SmallArenaSize);
            Head();

            // The tutorial's pads get no network components. The player takes the back face and
            // the AI the opposite, front face.
            var player = Pad(Make("Player"), false);
            var pad = player.AddComponent<PlayerPadController>();
            pad.LocalPlayerMaterial = localPlayerMaterial;
            player.AddComponent<TutorialPlayerInitializer>().FaceId = (int)Constants.Face.Back;

            // The AI pad is built inactive.
            var aiPlayer = Pad(Make("AIPlayer", null, false), false);
            var aiPad = aiPlayer.AddComponent<AIPadController>();
            var aiInitializer = aiPlayer.AddComponent<TutorialAIInitializer>();
            aiInitializer.FaceId = (int)Constants.Face.Front;
            // AIPadController moves at 5 / precision units a second, so 2.5 gives 2 units a
            // second, or 0.04 in each 0.02 s frame.
            aiInitializer.Precision = 2.5f;

            var ball = Ball(Make("Ball")).GetComponent<BallController>();

            var manager = Make("TutorialManager").AddComponent<TutorialManager>();
            manager.MiddleText = Label("MiddleText");
            manager.ScoreText = Label("ScoreText");
            manager.ScoreText.gameObject.AddComponent<LocalPlayerScoreDisplay>();
            manager.FrontScoreText = Label("FrontScoreText");
            manager.FrontScoreText.gameObject.SetActive(false);
            manager.Pad = pad;
            manager.AIPad = aiPad;
            manager.Ball = ball;
            Button("ExitButton", null, manager.ExitTutorial, "Exit");
        }

        static void GameScene(float arenaSize)
        {
            // The arena must exist first, because the score holders below are parented to face
            // parents found by name.
            Arena(arenaSize);
            Head();

            for (var i = 0; i < Constants.NB_FACES; i++)
            {
                // Each face gets a score text under its face parent, with FaceId set to that
                // face's index.
                var holder = Make(Constants.FacesNames[i] + "ScoreHolder", GameObject.Find(Constants.FacesNames[i]));
                var text = Label(Constants.FacesNames[i] + "ScoreText", holder);
                text.gameObject.AddComponent<OtherPlayerScoreDisplay>().FaceId = i;
            }
            Label("ScoreText").gameObject.AddComponent<LocalPlayerScoreDisplay>();
            Make("GroundCanvasPrefab");

            var managerObject = Make("NetworkGameManager");
            managerObject.AddComponent<NetworkIdentity>();
            var manager = managerObject.AddComponent<NetworkGameManager>();
            // Game balls come from the ball prefab made in Register.
            manager.BallPrefab = ballPrefab;
            manager.MiddleText = Label("MiddleText");
            Button("ExitButton", null, manager.ExitMatch, "Exit");
        }
    }
}
