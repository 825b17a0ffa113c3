using System.Linq;
using CubeBall.Game;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts the program afresh and drives it through the example's commands, as a
    /// user does, then reads what the screen shows.
    /// </summary>
    public abstract class GameTest
    {
        static GameTest() => Scenes.Register();

        protected GameTest()
        {
            World.Reset();
            Commands.Start();
        }

        protected static string Run(params string[] lines) => string.Join("\n", lines.Select(Commands.Run).Where(o => o != ""));

        protected static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

        protected static string Scene => SceneManager.GetActiveScene().name;

        protected static Transform Pad(string faceName) =>
            Object.FindObjectsOfType<Collider>().Single(c => c.CompareTag("Player") && c.transform.parent?.name == faceName).transform;

        /// <summary>Hosts, runs the lobby's commands, then starts and waits out the first countdown.</summary>
        protected static void StartMatch(params string[] lobby)
        {
            Run("click HostGameButton");
            Run(lobby);
            Run("click StartButton", "wait 5.2");
        }

        /// <summary>Puts the ball somewhere with a velocity, as if it had bounced there, and lets it fly.</summary>
        protected static void Throw(Vector3 from, Vector3 velocity)
        {
            var ball = BallController.Balls[0];
            ball.transform.position = from;
            ball.GetComponent<Rigidbody>().velocity = velocity;
            World.Run(0.1f);
        }
    }
}
