/*
 * Drives the tutorial from the menu to its end. It checks the middle text at each step and which
 * faces hold pads, then keeps the gaze on the ball until the scene returns to the menu.
 */
using System;
using System.Globalization;
using CubeBall.Game;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TutorialTests : GameTest
    {
        /// <summary>Looks where the ball is, as a player following it would: the pad then stands in its way.</summary>
        static void FollowTheBall()
        {
            var ball = BallController.Balls[0].transform.position;
            // Aims from a point 0.25 along z, with 0.0625 being 0.25 squared. For example, a ball
            // at x 0.25 gives a yaw of 45 degrees.
            var yaw = Math.Atan2(ball.x, 0.25) * 180 / Math.PI;
            var pitch = Math.Atan2(ball.y, Math.Sqrt(ball.x * ball.x + 0.0625)) * 180 / Math.PI;
            Run(string.Format(CultureInfo.InvariantCulture, "look {0} {1}", yaw, pitch));
        }

        [Fact]
        public void EveryStepRunsAgainstTheAIAndEndsInTheMenu()
        {
            Run("click TutorialButton", "wait 3");
            Assert.Equal("Welcome to CubeBall!", Text("MiddleText"));
            // The tutorial starts with a pad on Back.
            Assert.Equal("Back", Pad("Back").parent.name);

            // Turning 70 degrees moves the pad far enough to pass the movement step.
            Run("wait 3", "look 70 0", "wait 0.1");
            Assert.Equal("Good! You now know\nhow to move the pad.", Text("MiddleText"));

            Run("look 0 0", "wait 26");
            Assert.Equal("Try to touch the ball!\nIt will move in 2...", Text("MiddleText"));
            Run("wait 2.5");
            Assert.Equal("You did it! Bravo!", Text("MiddleText"));

            Run("wait 48");
            Assert.Equal("Congratulations!\nIt was easy, right?", Text("MiddleText"));
            Run("wait 5.1");
            // After the congratulations, a pad appears on Front for the final play.
            Assert.Equal("Front", Pad("Front").parent.name);

            // The loop stops early once the scene changes, and the 20000-pass cap ends it even if
            // the menu never loads.
            for (var frame = 0; frame < 20000 && Scene == "TutorialScene"; frame++) FollowTheBall();
            Assert.Equal("MenuScene", Scene);
        }
    }
}
