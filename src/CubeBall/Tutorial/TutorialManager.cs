/*
 * Runs a scripted tutorial as one coroutine that steps through its stages in sequence. Each stage
 * shows text on MiddleText and waits on timers or ball events, and at the end the menu scene
 * loads. Stages that watch the ball subscribe a lambda to Ball.Collided. The lambda sets local
 * flags or counters from the colliding object's tag or name, and the stage coroutine polls those
 * locals each physics step. Each such stage unsubscribes before it finishes. The ball is only
 * stopped, demonstrated or launched through BallController calls, and AIPad is activated only at
 * the match stage.
 */
using System.Collections;
using CubeBall.Game;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace CubeBall.Tutorial
{
    public class TutorialManager : MonoBehaviour {

        public Text MiddleText;
        public Text ScoreText;
        public Text FrontScoreText;

        public PlayerPadController Pad;
        public AIPadController AIPad;
        public BallController Ball;

        /// <summary>
        /// Also called when the Tutorial sequence completes; it loads the menu scene by name, which
        /// replaces this scene.
        /// </summary>
        public void ExitTutorial() {
            SceneManager.LoadScene("MenuScene");
        }

        void Start() {
            // The score label stays blank until the match stage writes to it.
            ScoreText.text = string.Empty;
            StartCoroutine(Tutorial());
        }

        /// <summary>
        /// Yielding each nested IEnumerator makes Unity run it to completion before the next line
        /// runs, so stages never overlap.
        /// </summary>
        private IEnumerator Tutorial() {
            yield return IntroductionSpeech();
            yield return PadMoveTutorial();
            yield return BallSpeech();
            yield return BallTouchTutorial();
            yield return BounceSpeech();
            yield return BallTouchesFiveTimesTutorial();
            yield return AIBattleTutorial();
            yield return EndSpeech();
            ExitTutorial();
        }

        private IEnumerator IntroductionSpeech() {
            MiddleText.text =  "Welcome to CubeBall!";
            yield return new WaitForSeconds(5);
        }

        /// <summary>
        /// Shows the template with the remaining seconds once per second, down to 1, then clears
        /// the text. For example, 3 shows 3, 2, 1 over three seconds; 0 only clears the text.
        /// </summary>
        private IEnumerator WaitCountdown(uint seconds, string textTemplate)
        {
            for(var sec = seconds; sec > 0; --sec)
            {
                MiddleText.text = string.Format(textTemplate, sec);
                yield return new WaitForSeconds(1);
            }
            MiddleText.text = string.Empty;
        }

        private IEnumerator PadMoveTutorial() {
            MiddleText.text = "Move your head\nto control the pad.";
            var padInitialPosition = Pad.transform.localPosition;
            // Resumes once the pad's local position is more than 0.4 units from where it was when
            // this stage began.
            yield return new WaitUntil(
                () =>
                    {
                        var distance = Vector3.Distance(padInitialPosition, Pad.transform.localPosition);
                        return distance > 0.4;
                    }
                );
            MiddleText.text = "Good! You now know\nhow to move the pad.";
            yield return new WaitForSeconds(5);
        }

        private IEnumerator BallSpeech() {
            MiddleText.text = "Can you see the\nyellow ball ?";
            yield return new WaitForSeconds(5);
            MiddleText.text = "The ball can move.";
            Ball.MoveDemonstration();
            yield return new WaitForSeconds(8);
            // Ends the eight-second demonstration through CenterStopBall before the touch stage
            // launches the ball.
            Ball.CenterStopBall();
            MiddleText.text = "When it moves towards you,\nstop it with your pad.";
        }

        private IEnumerator BallTouchTutorial() {
            var collisionHappened = false;
            var playerHasBeenTouched = false;
            // Any collision ends a try: the ball is stopped at once, and the text reports whether
            // the collider carried the Player tag.
            System.Action<BallController, ContactPoint, Collision> ballCollisionDelegate = (ball,contact,col) =>
                {
                    collisionHappened = true;
                    playerHasBeenTouched = col.gameObject.CompareTag("Player");
                    Ball.CenterStopBall();
                    MiddleText.text = (playerHasBeenTouched) ? "You did it! Bravo!" : "You missed the ball.";
                };
            Ball.Collided += ballCollisionDelegate;
            // Each pass waits, counts down, launches the ball and waits for one collision; a miss
            // leaves playerHasBeenTouched false, so the pass repeats.
            while(!playerHasBeenTouched)
            {
                yield return new WaitForSeconds(5);
                yield return WaitCountdown(5, "Try to touch the ball!\nIt will move in {0}...");
                Ball.MoveToBack();
                // Cleared after launching, so the inner loop waits for a collision from this
                // launch.
                collisionHappened = false;
                while (!collisionHappened)
                {
                    yield return new WaitForFixedUpdate();
                }
            }
            Ball.Collided -= ballCollisionDelegate;
            yield return new WaitForSeconds(5);
        }

        private IEnumerator BounceSpeech() {
            MiddleText.text = "When the ball touches your pad,\nit will bounce back.";
            yield return new WaitForSeconds(5);
            MiddleText.text = "The part of the pad that\nis touched will influence\nthe ball direction";
            yield return new WaitForSeconds(5);
            MiddleText.text = "When touching the upper\npart of the pad, the\nball will go up.";
            yield return new WaitForSeconds(5);
            MiddleText.text = "When touching the left\npart of the pad, the\nball will go left...";
            yield return new WaitForSeconds(5);
            MiddleText.text = "... and so forth.";
            yield return new WaitForSeconds(5);
        }

        private IEnumerator BallTouchesFiveTimesTutorial() {
            MiddleText.text = "Let's play with the ball!\nTry to touch it 5 times\nand observe how it moves.";
            yield return new WaitForSeconds(5);
            yield return WaitCountdown(5, "The ball will move in {0}...");
            var touchCount = 0;
            var faceHasBeenTouched = false;
            // A Player-tagged hit adds one to the count. A hit on the object named BackFace resets
            // the count to 0 and raises faceHasBeenTouched for the loop below. Every other
            // collision only clears that flag.
            System.Action<BallController, ContactPoint, Collision> ballCollisionDelegate = (ball,contact,col) =>
                {
                    faceHasBeenTouched = (col.gameObject.name == "BackFace");
                    var playerHasBeenTouched = col.gameObject.CompareTag("Player");
                    if(playerHasBeenTouched) {
                        ++touchCount;
                        return;
                    }
                    if(!faceHasBeenTouched) {
                        return;
                    }
                    touchCount = 0;
                };
            Ball.Collided += ballCollisionDelegate;
            Ball.MoveToBack();
            // Ends on the fifth touch without a miss, as the text asks.
            while (touchCount < 5)
            {
                yield return new WaitForFixedUpdate();
                if (!faceHasBeenTouched) {
                    continue;
                }
                // On a miss, the handler has already zeroed the count; here the ball stops, and
                // after ten seconds of waiting and countdown it is relaunched.
                Ball.CenterStopBall();
                MiddleText.text = "Oh crap! You missed the ball.\nLet's Try again.";
                yield return new WaitForSeconds(5);
                yield return WaitCountdown(5, "The ball will move in {0}...");
                Ball.MoveToBack();
                // Cleared after relaunching, so the loop does not treat the same miss as a new
                // one.
                faceHasBeenTouched = false;
            }
            Ball.Collided -= ballCollisionDelegate;
            Ball.CenterStopBall();
            MiddleText.text = "Congratulations!\nIt was easy, right?";
            yield return new WaitForSeconds(5);
        }

        private IEnumerator AIBattleTutorial() {
            AIPad.gameObject.SetActive(true);
            MiddleText.text = "Another pad has appeared!\nIt's driven by an\nartificial intelligence.";
            yield return new WaitForSeconds(5);
            ScoreText.text = "Score: "+ "0";
            FrontScoreText.gameObject.SetActive(true);
            MiddleText.text = "Your score counter is now\nshown on top.";
            yield return new WaitForSeconds(5);
            MiddleText.text = "You have to send the\nball on the face behind\nthe other player to\nscore points.";
            yield return new WaitForSeconds(5);
            MiddleText.text = "Let's try to defeat him!\nDo you feel up to it?";
            yield return new WaitForSeconds(5);
            // lastPlayerTouched holds the instance id of the pad that hit the ball last, or null
            // after a face hit. A point is scored only when a pad's own shot reaches the face
            // behind its opponent. Here the switch matches object names, while the earlier stages
            // check the Player tag.
            int? lastPlayerTouched = null;
            var aiScore = 0;
            var playerScore = 0;
            var ballShouldReset = true;
            var playerHasWon = false;
            System.Action<BallController, ContactPoint, Collision> ballCollisionDelegate = (ball,contact,col) =>
                {
                    switch(col.gameObject.name)
                    {
                        case "BackFace":
                            if(lastPlayerTouched.HasValue && lastPlayerTouched == AIPad.gameObject.GetInstanceID()) {
                                ++aiScore;
                            }
                            // Any face hit stops play for a new serve, whether or not it scored.
                            ballShouldReset = true;
                            lastPlayerTouched = null;
                            break;
                        case "FrontFace":
                            if(lastPlayerTouched.HasValue && lastPlayerTouched == Pad.gameObject.GetInstanceID()) {
                                ++playerScore;
                            }
                            ballShouldReset = true;
                            lastPlayerTouched = null;
                            break;
                        case "AIPlayer":
                            lastPlayerTouched = AIPad.gameObject.GetInstanceID();
                            break;
                        case "Player":
                            lastPlayerTouched = Pad.gameObject.GetInstanceID();
                            break;
                    }
                };
            Ball.Collided += ballCollisionDelegate;
            while (!playerHasWon)
            {
                // True only after a lost round. On the first pass aiScore is 0, and a round the AI
                // ends at 0 is a player win, so the message shows only after a loss; both scores
                // then restart at 0.
                if(aiScore != 0)
                {
                    MiddleText.text = "You have been beaten." + "Try again!\n";
                    yield return new WaitForSeconds(5);
                    aiScore = 0;
                    playerScore = 0;
                }
                // A round lasts until either side passes 3, so the first to 4 ends it. For
                // example, 4 to 2 for the player sets playerHasWon below.
                while (aiScore <= 3 && playerScore <= 3)
                {
                    FrontScoreText.text = aiScore.ToString();
                    ScoreText.text = string.Format("Score: {0}", playerScore);
                    // After each face hit, the ball is stopped, a five-second countdown runs, and
                    // the ball is launched again; the labels refresh every physics step.
                    if(ballShouldReset)
                    {
                        Ball.CenterStopBall();
                        yield return WaitCountdown(5, "{0}");
                        Ball.StartBallMovement();
                        ballShouldReset = false;
                    }
                    yield return new WaitForFixedUpdate();
                }
                if (playerScore > aiScore)
                {
                    playerHasWon = true;
                    // Unsubscribed here, so the ball launched after the win no longer changes the
                    // scores.
                    Ball.Collided -= ballCollisionDelegate;
                }
            }
            MiddleText.text = "Congratulations!\nYou have defeated the AI!";
            yield return new WaitForSeconds(5);
            Ball.StartBallMovement();
        }

        private IEnumerator EndSpeech() {
            MiddleText.text = "You are now\nprepared to play!\nHave fun!";
            yield return new WaitForSeconds(5);
        }
    }
}
