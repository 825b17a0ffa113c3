// The host's input: runs one typed command, as a user's click, head movement or wait, or as
// the network's part (a heard broadcast, a remote player), and returns what it prints.
using System;
using System.Globalization;
using System.Linq;
using CubeBall.Game;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Commands
    {
        /// <summary>Loads StartScene and runs until the main menu shows.</summary>
        public static void Start()
        {
            SceneManager.LoadScene("StartScene");
            World.Run(0.1f);
        }

        /// <summary>
        /// Splits on spaces, so repeated spaces are ignored and a blank line gives empty output.
        /// The first word picks the action and the rest are its arguments; missing or unparsable
        /// arguments throw, and Program prints the error.
        /// </summary>
        public static string Run(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            var args = words.Skip(1).ToArray();
            // If NetworkManager.singleton is a manager of another type, this cast throws for every
            // command, not only the lobby ones.
            var lobby = (NetworkLobbyManager)NetworkManager.singleton;
            var output = "";
            switch (words[0])
            {
                case "click":
                    // Clicks each named object in turn, each with its own frame, and keeps only
                    // the refusals, one per line.
                    output = string.Join("\n", args.Select(Click).Where(o => o != ""));
                    break;
                case "slide":
                    Find<Slider>(args[0]).value = Number(args[1]);
                    break;
                case "look":
                    // The arguments are yaw and then pitch, in degrees, with positive pitch
                    // looking up. A positive x angle tilts the view down, hence the minus, so
                    // "look 90 30" gives Euler(-30, 90, 0): turned right and looking up.
                    GvrViewer.HeadRotation = Quaternion.Euler(-Number(args[1]), Number(args[0]), 0);
                    break;
                case "wait":
                    // Advances the world by the given seconds itself and returns before the single
                    // frame that the other commands get.
                    World.Run(Number(args[0]));
                    return "";
                case "show":
                    return Show();
                case "hear":
                    NetworkDiscovery.Hear(args[0]);
                    break;
                case "join":
                    output = "slot " + lobby.ConnectRemoteClient();
                    break;
                case "send":
                    lobby.SendCommand(int.Parse(args[0]), args[1], args.Skip(2).ToArray());
                    break;
                case "ready":
                    lobby.ReadyRemoteClient(int.Parse(args[0]));
                    break;
                case "leave":
                    lobby.DisconnectRemoteClient(int.Parse(args[0]));
                    break;
                default:
                    return "unknown command: " + words[0];
            }
            // Lets each handled command's effects play out for one frame before its output is
            // returned.
            World.Frame();
            return output;
        }

        /// <summary>
        /// Parses with the invariant culture, so "0.5" reads as a half whatever the machine's
        /// locale.
        /// </summary>
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// GameObject.Find sees only active objects; a name that isn't found throws with a message
        /// that the host prints.
        /// </summary>
        static T Find<T>(string name) => (GameObject.Find(name) ?? throw new ArgumentException("no active object named " + name)).GetComponent<T>();

        /// <summary>Clicks a button, or flips a toggle, then runs a frame.</summary>
        static string Click(string name)
        {
            var selectable = Find<Selectable>(name);
            // A control that can't be clicked is reported and left untouched, and no frame runs
            // for it.
            if (!selectable.interactable) return name + " can't be clicked";
            // Anything that isn't a Toggle must be a Button, or the cast throws.
            if (selectable is Toggle toggle) toggle.isOn = !toggle.isOn;
            else ((Button)selectable).onClick.Invoke();
            World.Frame();
            return "";
        }

        /// <summary>
        /// Every active text and toggle, every button that can't be clicked, where the camera is and
        /// looks, the pads and the balls.
        /// </summary>
        static string Show()
        {
            var camera = Camera.main.transform;
            // Lines come in this order: texts, with their line breaks shown as " / "; toggle
            // states; controls that can't be clicked; the camera; pads (colliders tagged Player,
            // with the face parent they sit under); then balls.
            var lines = Object.FindObjectsOfType<Text>().Select(t => $"{t.name}: {t.text.Replace("\n", " / ")}")
                .Concat(Object.FindObjectsOfType<Toggle>().Select(t => $"{t.name}: {(t.isOn ? "on" : "off")}"))
                .Concat(Object.FindObjectsOfType<Selectable>().Where(s => !s.interactable).Select(s => $"{s.name}: can't be clicked"))
                .Append($"camera at {camera.position} looking {camera.forward}")
                .Concat(Object.FindObjectsOfType<Collider>().Where(c => c.CompareTag("Player")).Select(p =>
                    $"pad {p.name} on {p.transform.parent?.name ?? "no face"} at {p.transform.position}{(p.GetComponent<Renderer>().enabled ? "" : " (hidden)")}"))
                .Concat(BallController.Balls.Select(b => $"ball at {b.transform.position}"));
            return string.Join("\n", lines);
        }
    }
}
