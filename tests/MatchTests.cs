/*
 * Plays matches from the lobby, steps the game clock with "wait", and places the ball with Throw
 * to cause touches, misses and points. The tests then read the scores, the countdown text, ball
 * velocities and pad and camera positions. Most tests go through StartMatch, which hosts, applies
 * the given lobby clicks and waits past the first 5-second countdown, so the ball is already
 * flying when the test body begins.
 */
using System.Linq;
using CubeBall.Game;
using CubeBall.NetworkMatch;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class MatchTests : GameTest
    {
        /// <summary>
        /// Reads only the first ball; the multi-ball tests read BallController.Balls themselves.
        /// </summary>
        static Vector3 Velocity() => BallController.Balls[0].GetComponent<Rigidbody>().velocity;

        [Fact]
        public void TheMatchWaitsForReadyClientsThenCountsDownAndLaunchesAtTheLobbySpeed()
        {
            // The lobby "ready" alone is not enough. Two seconds later there is still no ball and
            // no countdown until the client also sends CmdSetClientReady.
            Run("click HostGameButton", "join", "send 1 CmdInitPlayer", "slide BallSpeedSlider 8", "click StartButton", "ready 1", "wait 2");
            Assert.Empty(BallController.Balls);
            Assert.Equal("", Text("MiddleText"));

            Run("send 1 CmdSetClientReady", "wait 0.1");
            // The countdown starts at 5. Only occupied faces show a score, so Left (Player 2)
            // shows 0 and the empty Front shows nothing.
            Assert.Equal("5", Text("MiddleText"));
            Assert.Equal("Score: 0", Text("ScoreText"));
            Assert.Equal("0", Text("LeftScoreText"));
            Assert.Equal("", Text("FrontScoreText"));
            Run("wait 1");
            Assert.Equal("4", Text("MiddleText"));
            // The ball stays still during the countdown and, once it ends, leaves at the slider
            // speed of 8.
            Assert.Equal(Vector3.zero, Velocity());
            Run("wait 4");
            Assert.Equal("", Text("MiddleText"));
            Assert.Equal(8f, Velocity().magnitude, 3);
        }

        [Fact]
        public void MissesPointsAndTheWinnerFollowTheLastTouch()
        {
            // Front becomes an easy AI and the host plays Right. Setting ScoreToWin to 1 lets a
            // single point end the match.
            StartMatch("click FrontButton");
            NetworkGameManager.Instance.ScoreToWin = 1;

            // No pad touched it: only a miss for Front, and a new round.
            Throw(new Vector3(0, 1.5f, 1.5f), new Vector3(0, 0, 5));
            // A miss nobody touched leaves Front at 0 points and restarts the 5-second countdown,
            // which the wait below lets run out.
            Assert.Equal("0", Text("FrontScoreText"));
            Assert.Equal("5", Text("MiddleText"));
            Run("wait 5.1");

            // Touched by Right's pad, then Right's own face: no point.
            Throw(new Vector3(1.2f, 0, 0), new Vector3(5, 0, 0));
            Throw(new Vector3(1.5f, 1.5f, 1.5f), new Vector3(5, 0, 0));
            Assert.Equal("Score: 0", Text("ScoreText"));
            Run("wait 5.1");

            // Touched by Right's pad, then Front's face: Right scores and wins.
            Throw(new Vector3(1.2f, 0, 0), new Vector3(5, 0, 0));
            Throw(new Vector3(0, 1.5f, 1.5f), new Vector3(0, 0, 5));
            // Worked totals at the win. Right has 1 point, 1 miss (its own face in the second
            // round) and 2 touches (one pad touch per round). Front has 2 misses, from the first
            // and third rounds.
            Assert.Equal("Winner\nscore: 1\nmissed: 1\ntouched: 2", Text("ScoreText"));
            Assert.Equal("score: 0\nmissed: 2\ntouched: 0", Text("FrontScoreText"));
            // The ball stops when the match is won.
            Assert.Equal(Vector3.zero, Velocity());

            // About 20 seconds after the win, play returns to the menu and Front keeps its easy AI
            // setting.
            Run("wait 20");
            Assert.Equal("MenuScene", Scene);
            Assert.EndsWith("AI\n(easy)", Text("FrontButtonText"));
        }

        [Fact]
        public void MultiBallSpawnsTwoBalls()
        {
            StartMatch("click MultiBallToggle");
            Assert.Equal(2, BallController.Balls.Count);
            // Both balls launch at the default speed of 5.
            Assert.All(BallController.Balls, b => Assert.Equal(5f, b.GetComponent<Rigidbody>().velocity.magnitude, 3));
        }

        [Fact]
        public void AccelerateSpeedsTheBallUpAndWithoutResetItFliesOn()
        {
            // With reset off and acceleration on, the throw toward Front comes back at 5.5 instead
            // of 5. It heads back with negative z, and no new countdown appears.
            StartMatch("click FrontButton ResetBallToggle AccelerateBallToggle");
            Throw(new Vector3(0, 1.5f, 1.5f), new Vector3(0, 0, 5));
            Assert.Equal(5.5f, Velocity().magnitude, 3);
            Assert.True(Velocity().z < 0);
            Assert.Equal("", Text("MiddleText"));
        }

        [Fact]
        public void ThePadFollowsTheGazeOnItsFaceWithTheCameraBehindIt()
        {
            // The joiner readies in the lobby but never sends CmdSetClientReady.
            StartMatch("join", "send 1 CmdInitPlayer", "ready 1");
            var pad = Pad("Right");
            // The host's pad sits at x 1.85 on Right, and the camera sits 0.45 behind it at x
            // 2.30.
            Assert.Equal("(1.85, 0.00, 0.00)", pad.position.ToString());
            Assert.Equal("(2.30, 0.00, 0.00)", Camera.main.transform.position.ToString());
            // A gaze of yaw 45 and pitch -45 slides the pad across the face to y -0.35, z 0.25,
            // while x stays 1.85.
            Run("look 45 -45");
            Assert.Equal("(1.85, -0.35, 0.25)", pad.position.ToString());
            // Only the local pad gets the LocalPlayer material; Player 2's pad on Left has none.
            Assert.Equal("LocalPlayer", pad.GetComponent<Renderer>().material.name);
            Assert.Null(Pad("Left").GetComponent<Renderer>().material);
            // The display for face 0 (Right, the host's face) is the local-player kind, and the
            // other faces' score holders are turned, so their rotation w is not 1.
            Assert.IsType<LocalPlayerScoreDisplay>(AbstractScoreDisplay.ScoreDisplaysPerFace[0]);
            Assert.NotEqual(1f, GameObject.Find("FrontScoreHolder").transform.localRotation.w);
        }

        [Fact]
        public void ASpectatorsPadIsHiddenAndTheCameraOrbitsTheArena()
        {
            // As a spectator the host's pad is the only PlayerPadController, and it is hidden.
            StartMatch("click SpectatorButton FrontButton");
            Assert.False(Object.FindObjectsOfType<PlayerPadController>().Single().GetComponent<Renderer>().enabled);
            // The camera orbits 15 units from the centre; a yaw of 90 swings it from -z to -x.
            Assert.Equal("(0.00, 0.00, -15.00)", Camera.main.transform.position.ToString());
            Run("look 90 0");
            Assert.Equal("(-15.00, 0.00, 0.00)", Camera.main.transform.position.ToString());
            // A spectator has no own score text and no ground canvas.
            Assert.Equal("", Text("ScoreText"));
            Assert.Null(GameObject.Find("GroundCanvasPrefab"));
        }

        [Fact]
        public void TheAIPadChasesTheNearestBallFasterWithALowerPrecision()
        {
            // Front gets one click (precision 2.5) and Back three (precision 1.5), then each ball
            // is set near one of them.
            Run("click HostGameButton MultiBallToggle FrontButton", "click BackButton BackButton BackButton", "click StartButton", "wait 1");
            BallController.Balls[0].transform.position = new Vector3(1.5f, 1.5f, 1);
            BallController.Balls[1].transform.position = new Vector3(-1.5f, -1.5f, -1);
            Run("wait 0.2");
            // Each pad heads for its nearer ball. After 0.2 s Back, with the lower precision, has
            // covered more ground toward its ball: 1.17 against Front's 0.90, out of 1.5.
            Assert.Equal("(0.90, 0.90, 1.85)", Pad("Front").position.ToString());
            Assert.Equal("(-1.17, -1.17, -1.85)", Pad("Back").position.ToString());
        }

        [Fact]
        public void ExitStopsTheMatchAndReturnsToTheMenu()
        {
            StartMatch();
            // Exit from a hosted match stops the server and restores the main menu.
            Run("click ExitButton", "wait 0.1");
            Assert.Equal("MenuScene", Scene);
            Assert.Equal("Host game", Text("HostGameButtonText"));
            Assert.False(NetworkServer.active);

            Run("click JoinGameButton 1 . 2 . 3 . 4 ConnectButton StartButton", "wait 1", "click ExitButton", "wait 0.1");
            Assert.Equal("Host game", Text("HostGameButtonText"));
            Assert.False(NetworkServer.active);
        }
    }
}
