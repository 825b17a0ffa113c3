/*
 * Covers the main menu: its starting state and options, the VR toggle, the recenter countdown,
 * hosting, joining by a typed or a broadcast address, and leaving the lobby. Keypad digits and
 * dots are clicked as buttons named by the characters themselves. A button that can't be clicked
 * is reported by Run as text, which the tests compare.
 */
using CubeBall.NetworkMatch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void StartShowsTheMainMenuWithASpinningCubeAndDefaultOptions()
        {
            // At start the menu scene is active, the server list is hidden, the cube turns within
            // a second, and the options are at their defaults: reset on, multi-ball and
            // acceleration off, speed 5.
            Assert.Equal("MenuScene", Scene);
            Assert.Equal("Host game", Text("HostGameButtonText"));
            Assert.Null(GameObject.Find("SelectServerMenu"));
            var cube = GameObject.Find("Cube").transform;
            var before = cube.rotation;
            Run("wait 1");
            Assert.NotEqual(before.x, cube.rotation.x);
            var manager = CustomNetworkLobbyManager.Instance;
            Assert.True(manager.ResetBall);
            Assert.False(manager.MultiBall || manager.AccelerateBall);
            Assert.Equal(5f, manager.BallSpeed);
        }

        [Fact]
        public void VrModeFollowsTheButtonAndIsAppliedWhenTheMenuOpensAgain()
        {
            Assert.Equal("Enable VR", Text("ToggleVRButtonText"));
            Assert.False(GvrViewer.Instance.VRModeEnabled);
            Assert.Null(GameObject.Find("GvrReticle"));

            // Turning VR on also switches on head rotation tracking, the reticle and the gaze
            // input module.
            Run("click ToggleVRButton");
            Assert.Equal("Disable VR", Text("ToggleVRButtonText"));
            Assert.True(GvrViewer.Instance.VRModeEnabled);
            Assert.True(Camera.main.GetComponent<GvrHead>().trackRotation);
            Assert.NotNull(GameObject.Find("GvrReticle"));
            Assert.True(EventSystem.current.GetComponent<GazeInputModule>().enabled);

            // After going into the tutorial and back, VR is still on when the menu opens again.
            Run("click TutorialButton", "click ExitButton", "wait 0.1");
            Assert.Equal("MenuScene", Scene);
            Assert.Equal("Disable VR", Text("ToggleVRButtonText"));
            Assert.True(GvrViewer.Instance.VRModeEnabled);
        }

        [Fact]
        public void RecenterCountsDownThenRecentersAndTheTutorialRecentersOnStart()
        {
            // Recenter counts 3, 2, 1 over three seconds and can't be clicked during the count.
            // The head keeps its turn, so w is not 1, until the count ends and it becomes
            // identity.
            Run("look 30 10", "click RecenterButton");
            Assert.Equal("3", Text("RecenterButtonText"));
            Assert.Equal("RecenterButton can't be clicked", Run("click RecenterButton"));
            Run("wait 1");
            Assert.Equal("2", Text("RecenterButtonText"));
            Run("wait 1");
            Assert.Equal("1", Text("RecenterButtonText"));
            Assert.NotEqual(1f, GvrViewer.HeadRotation.w);
            Run("wait 1");
            Assert.Equal("Recenter", Text("RecenterButtonText"));
            Assert.Equal(1f, GvrViewer.HeadRotation.w);

            // Starting the tutorial recenters at once, with no count.
            Run("look 30 10", "click TutorialButton", "wait 0.1");
            Assert.Equal(1f, GvrViewer.HeadRotation.w);
        }

        [Fact]
        public void HostingOpensTheLobbyWithThisMachinesAddressAndBroadcasts()
        {
            Run("click JoinGameButton 1 0 . 0 . 0 . 7 ConnectButton", "click MainMenuButton HostGameButton");
            Assert.Equal("<b>Right</b>\nPlayer 1", Text("RightButtonText"));
            Assert.Matches(@"^Server IP: (\d+\.){3}\d+$", Text("ServerIPText"));
            Assert.NotEqual("Server IP: 10.0.0.7", Text("ServerIPText"));
            Assert.True(AutoconnectNetworkDiscovery.Instance.isServer);
        }

        [Fact]
        public void JoiningByIpSavesTheAddressAndConnectsToIt()
        {
            // Backspace drops the final 2, leaving "127.0.0.", which is incomplete and can't
            // connect.
            Run("click JoinGameButton 1 2 7 . 0 . 0 . 2 BackspaceButton");
            Assert.Equal("127.0.0.", Text("IPAddressText"));
            Assert.Equal("ConnectButton can't be clicked", Run("click ConnectButton"));

            Run("click 2 ConnectButton");
            Assert.Equal("Server IP: 127.0.0.2", Text("ServerIPText"));
            Assert.EndsWith("Player 1", Text("RightButtonText"));

            // After a trip through the tutorial, the join menu shows the saved address again.
            Run("click MainMenuButton TutorialButton ExitButton", "wait 0.1", "click JoinGameButton");
            Assert.Equal("127.0.0.2", Text("IPAddressText"));
        }

        [Theory]
        [InlineData("255.255.255.255", true)]
        [InlineData("010.0.09.199", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData("1.2.3", false)]
        public void OnlyAWholeIpv4AddressCanBeConnected(string address, bool accepted)
        {
            // Each character is clicked as its own button. Four dot-separated parts from 0 to 255
            // are accepted, leading zeros included; 256 or a three-part address is refused.
            Run("click JoinGameButton " + string.Join(" ", address.ToCharArray()));
            Assert.Equal(accepted ? "" : "ConnectButton can't be clicked", Run("click ConnectButton"));
        }

        [Fact]
        public void TheFirstBroadcastHeardOnTheJoinMenuConnectsToItsSender()
        {
            // A broadcast heard outside the join menu does nothing. On the join menu the first one
            // heard connects to its sender, and discovery then stops.
            Run("hear 127.0.0.4");
            Assert.False(NetworkServer.active);

            Run("click JoinGameButton", "hear 127.0.0.3");
            Assert.Equal("Server IP: 127.0.0.3", Text("ServerIPText"));
            Assert.False(AutoconnectNetworkDiscovery.Instance.running);
        }

        [Fact]
        public void BackToTheMainMenuStopsServerClientAndDiscovery()
        {
            // Leaving the lobby after a change clears its players, so hosting again starts fresh
            // with Left back to Empty.
            Run("click HostGameButton LeftButton MainMenuButton");
            Assert.Equal("Host game", Text("HostGameButtonText"));
            Assert.False(NetworkServer.active);
            Assert.False(AutoconnectNetworkDiscovery.Instance.running);
            Assert.Empty(CustomNetworkLobbyManager.Instance.LobbyPlayers);

            Run("click HostGameButton");
            Assert.EndsWith("Player 1", Text("RightButtonText"));
            Assert.EndsWith("Empty", Text("LeftButtonText"));
        }
    }
}
