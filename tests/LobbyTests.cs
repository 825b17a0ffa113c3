/*
 * Checks the hosted lobby through its six face buttons, its option controls and the clients'
 * commands, reading each result back from button texts, the lobby manager's fields and the scene
 * that loads. Each test hosts first, so the host is Player 1 on Right. Clients are then added with
 * "join" and "send N CmdInitPlayer", where N is the slot that "join" reports.
 */
using System.Linq;
using CubeBall.NetworkMatch;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LobbyTests : GameTest
    {
        /// <summary>
        /// A button text is the bold face name, a line break, then the occupant. Splitting into at
        /// most two parts keeps everything after the first break, so a two-line label like
        /// "AI\n(easy)" stays whole.
        /// </summary>
        static string Face(string name) => Text(name + "ButtonText").Split('\n', 2)[1];

        [Fact]
        public void FacesCycleSwapFillUpAndAreFreedBySpectatorsAndLeavers()
        {
            Run("click HostGameButton");
            Assert.Equal(new[] { "Player 1", "Empty", "Empty", "Empty", "Empty", "Empty" },
                new[] { "Right", "Left", "Top", "Bottom", "Front", "Back" }.Select(Face));

            // Clicking a face you don't hold cycles it. One click gives the easy AI, two more give
            // the hard AI, and one more moves the clicking host onto it, which empties Right.
            Run("click LeftButton");
            Assert.Equal("AI\n(easy)", Face("Left"));
            Run("click LeftButton LeftButton");
            Assert.Equal("AI\n(hard)", Face("Left"));
            Run("click LeftButton");
            Assert.Equal("Player 1", Face("Left"));
            Assert.Equal("Empty", Face("Right"));

            // The first joiner gets slot 1, but it takes the free Right face only once it sends
            // CmdInitPlayer.
            Assert.Equal("slot 1", Run("join"));
            Run("send 1 CmdInitPlayer");
            Assert.Equal("Player 2", Face("Right"));
            // Clicking a face held by another player swaps the two: the host returns to Right and
            // Player 2 ends up on Left.
            Run("click RightButton");
            Assert.Equal("Player 1", Face("Right"));
            Assert.Equal("Player 2", Face("Left"));

            // Each remaining face now has an AI level, yet the next joiners still land on Top and
            // then on Bottom.
            Run("click TopButton", "click BottomButton BottomButton", "click FrontButton FrontButton FrontButton", "click BackButton BackButton");
            Run("join", "send 2 CmdInitPlayer");
            Assert.Equal("Player 3", Face("Top"));
            Run("join", "send 3 CmdInitPlayer");
            Assert.Equal("Player 4", Face("Bottom"));

            // Turning spectator or leaving frees that player's face back to Empty, and the host
            // keeps Right.
            Run("send 2 CmdToggleSpectatorMode");
            Assert.Equal("Empty", Face("Top"));
            Run("leave 1");
            Assert.Equal("Empty", Face("Left"));
            Assert.Equal("Player 1", Face("Right"));
        }

        [Fact]
        public void AnyPlayerChangesTheOptionsAndTheyAreSentAgainOnReturnToTheLobby()
        {
            Run("click HostGameButton", "join", "send 1 CmdInitPlayer");
            // ResetBall starts on and the others off, so one click on each toggle turns reset off
            // and acceleration on. One click on ArenaTypeButton gives ArenaId 1.
            Run("click ResetBallToggle AccelerateBallToggle ArenaTypeButton", "slide BallSpeedSlider 7.26");
            // A client's command sets an option as well, and the host's toggle follows it.
            Run("send 1 CmdToggleMultiBall true");
            var manager = CustomNetworkLobbyManager.Instance;
            Assert.False(manager.ResetBall);
            Assert.True(manager.AccelerateBall && manager.MultiBall);
            Assert.Equal(1, manager.ArenaId);
            // The manager keeps the exact slider value, 7.26, while the label rounds it to one
            // decimal, giving 7.3.
            Assert.Equal(7.26f, manager.BallSpeed);
            Assert.Equal("7.3", Text("BallSpeedValueText"));
            Assert.True(GameObject.Find("MultiBallToggle").GetComponent<Toggle>().isOn);

            Run("send 1 CmdChangeArenaType", "send 1 CmdChangeBallSpeed 3");
            Assert.Equal("Small", Text("ArenaTypeButtonText"));
            Assert.Equal(3f, GameObject.Find("BallSpeedSlider").GetComponent<Slider>().value);

            // A match is started and readied before SendReturnToLobby. Back in the menu, the
            // controls show the options that were sent again: reset off, multi-ball and
            // acceleration on, speed 3.0, and Player 2 still on Left.
            Run("click StartButton", "ready 1", "wait 1");
            manager.SendReturnToLobby();
            Run("wait 0.1");
            Assert.Equal("MenuScene", Scene);
            Assert.False(GameObject.Find("ResetBallToggle").GetComponent<Toggle>().isOn);
            Assert.True(GameObject.Find("MultiBallToggle").GetComponent<Toggle>().isOn);
            Assert.True(GameObject.Find("AccelerateBallToggle").GetComponent<Toggle>().isOn);
            Assert.Equal("3.0", Text("BallSpeedValueText"));
            Assert.Equal("Player 2", Face("Left"));
        }

        [Fact]
        public void WhenAllAreReadyTheArenaLoadsWithAnAIPerAIFaceAndEachPlayerOnTheirFace()
        {
            // One click on Left, two on Front and three on Back make three AI faces, and the
            // arena-type click selects the big arena.
            Run("click HostGameButton ArenaTypeButton LeftButton", "click FrontButton FrontButton", "click BackButton BackButton BackButton");
            // The joiner turns spectator, and the arena does not load until it is ready, even
            // after a second.
            Run("join", "send 1 CmdInitPlayer", "send 1 CmdToggleSpectatorMode", "click StartButton", "wait 1");
            Assert.Equal("MenuScene", Scene);

            Run("ready 1", "wait 0.1");
            Assert.Equal("BigGameScene", Scene);
            var precisions = Object.FindObjectsOfType<NetworkAIInitializer>().ToDictionary(ai => ai.transform.parent.name, ai => ai.Precision);
            // Precision drops as the clicks rise: 2.5 for one, 2 for two, 1.5 for three. Sorting
            // by value and reversing gives a fixed descending order, so the comparison does not
            // depend on dictionary order.
            Assert.Equal(new[] { ("Left", 2.5f), ("Front", 2f), ("Back", 1.5f) }, precisions.Select(p => (p.Key, p.Value)).OrderBy(p => p.Value).Reverse());
            // In this arena the host's pad stands at x 2.85, against 1.85 in the default arena.
            Assert.Equal(new Vector3(2.85f, 0, 0).ToString(), Pad("Right").position.ToString());
            // The spectator still gets a player object, with FaceId -1 and its renderer turned
            // off.
            var spectator = Object.FindObjectsOfType<NetworkPlayerInitializer>().Single(p => p.FaceId == -1);
            Assert.False(spectator.GetComponent<Renderer>().enabled);
        }
    }
}
