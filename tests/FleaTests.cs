/*
 * Plays the running game through simulated pointer presses and moves, wall-clock sleeps and
 * stepped game time, then checks flea flights, seesaw throws, balloon rows, pedestal collisions,
 * lives and the game over dialog. The class is in the Game collection, so its tests share one
 * started App and the behaviours' static lists, and most first reset the board with Game.Fresh or
 * Game.DropOnSeesaw. Game.RunUntil advances time in 0.025 s steps until its condition holds or its
 * wall-clock limit passes, and assertions read positions straight from Canvas attached properties.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Silverlight;
using Xunit;

namespace SilverCircus.Tests
{
    /// <summary>
    /// Membership in the Game collection gives this class the single Game fixture, and xUnit runs
    /// no two tests of one collection in parallel, which the shared page needs.
    /// </summary>
    [Collection("Game")]
    public class FleaTests
    {
        [Fact]
        public void DroppedFleaLandingOnTheRaisedHalfFlipsTheSeesawAndThrowsTheOtherUp()
        {
            // DropOnSeesaw leaves the seesaw LeftUp, so the landing tested here is on its raised
            // left half.
            Game.DropOnSeesaw();
            // The fleas swap roles between games, so the roles are captured before the drop
            // changes the tops they are found by.
            var falling = Game.WaitingFlea;
            var sitting = Game.SittingFlea;
            Plugin.Run(TimeSpan.FromSeconds(0.2));
            Assert.True(Canvas.GetTop(falling) > Game.WaitingTop);

            // The first point is scored when the falling flea lands and throws the other one.
            Assert.True(Game.RunUntil(() => Game.Score == "1", 3));
            Assert.Equal(PaddleState.RightUp, Game.Seesaw.State);
            // The thrown flea's top is taken just after the flip, so a smaller top 0.2 s later
            // means it is rising.
            double top = Canvas.GetTop(sitting);
            Plugin.Run(TimeSpan.FromSeconds(0.2));
            Assert.True(Canvas.GetTop(sitting) < top);
            Assert.Equal(Game.SittingTop, Canvas.GetTop(falling));

            // An empty array means no handler threw after a Jumper was attached and detached.
            Assert.Empty(Game.PlayAfterDetaching(new Jumper()));
        }

        [Fact]
        public void ThrownFleaBouncesOffBothSidesAndTheTop()
        {
            Game.DropOnSeesaw();
            var thrown = Game.SittingFlea;
            // No balloons in the way to the top; a fast move against the pedestal gives the seesaw speed
            foreach (var balloon in Game.Balloons)
                balloon.IsActive = false;
            // A 139 pixel move 2 ms after the first gives the seesaw speed, and the right pedestal
            // stops it.
            Plugin.Move(660, 300);
            Thread.Sleep(2);
            Plugin.Move(799, 300);

            Assert.True(Game.RunUntil(() => Game.Score == "1", 3));
            // Each wall is reached in a different frame, so the flags are ORed in and only have to
            // be true once each.
            bool left = false, right = false, top = false;
            Game.RunUntil(() =>
            {
                left |= Canvas.GetLeft(thrown) == 0;
                // WIDTH - 30 is the left a 30 pixel flea has when flush with the right edge; the
                // test expects exact contact values at each wall.
                right |= Canvas.GetLeft(thrown) == Utilities.WIDTH - 30;
                top |= Canvas.GetTop(thrown) == 0;
                return left && right && top;
            }, 3);
            Assert.True(left);
            Assert.True(right);
            Assert.True(top);
        }

        /// <summary>
        /// Returns the page's direct children whose behaviour collection holds a T, which is how
        /// the balloons of one row are found as elements.
        /// </summary>
        static UIElement[] Attached<T>() where T : Behavior
        {
            var page = (Canvas)Game.Page.Content;
            return page.Children.Where(e => Interaction.GetBehaviors(e).OfType<T>().Any()).ToArray();
        }

        [Fact]
        public void BalloonRowsDriftAndWrapAndScoreWhenHitOrCleared()
        {
            // The rightmost element of the top row is followed, since it is the first to wrap.
            var last = Attached<Brick1>().OrderBy(Canvas.GetLeft).Last();
            double left = Canvas.GetLeft(last);
            // Each step the element either moved right or wrapped to a negative left, which the
            // inner Assert checks; the loop ends on the first wrap.
            Assert.True(Game.RunUntil(() =>
            {
                double now = Canvas.GetLeft(last);
                bool wrapped = now < left;
                Assert.True(wrapped ? now < 0 : now >= left);
                left = now;
                return wrapped;
            }, 3));

            // The thrown flea hits one or two balloons of the lowest row
            Game.DropOnSeesaw();
            // Above 1 means at least one balloon was hit after the landing point.
            Assert.True(Game.RunUntil(() => int.Parse(Game.Score) > 1, 4));
            Plugin.Frame();
            // After a frame for the visibilities, each collapsed lowest-row balloon accounts for
            // 10 points of what remains after the landing point: a score of 21 means two were hit.
            Assert.Equal(int.Parse(Game.Score) - 1, 10 * Attached<Brick3>().Count(b => b.Visibility == Visibility.Collapsed));

            // Clearing a row, however many of its balloons were already down, adds ten times that
            // row's points: 500, 200 and 100.
            foreach (var (row, points) in new[] { (Brick1.GetBricks(), 50), (Brick2.GetBricks(), 20), (Brick3.GetBricks(), 10) })
            {
                int score = int.Parse(Game.Score);
                row.Where(b => b.IsActive).ToList().ForEach(b => b.ToggleState());
                Assert.Equal(score + 10 * points, int.Parse(Game.Score));
                Assert.Contains(Game.Channels,
                    c => c.Source.OriginalString == "/applause.wma" && c.CurrentState == System.Windows.Media.MediaElementState.Playing);
                // A cleared row comes back at once with all its balloons active.
                Assert.All(row, b => Assert.True(b.IsActive));
            }
            Plugin.Frame();
            Assert.All(Attached<Brick3>(), b => Assert.Equal(Visibility.Visible, b.Visibility));

            Assert.Empty(Game.PlayAfterDetaching(new Brick1()));
        }

        [Fact]
        public void BlocksBounceFleasFromAboveAndFromTheSideAndPushTheSeesawOut()
        {
            // Centred at 700 the 160 pixel seesaw would start at 620; a frame pushes it out of the
            // pedestal at 740 to 580.
            Game.PlaceSeesaw(400);
            Game.Seesaw.SetX(700);
            Plugin.Frame();
            Assert.Equal(580, Canvas.GetLeft(Game.SeesawElement));

            // Dropped straight down on the right pedestal, moved under it, the flea bounces off its top
            Game.Fresh();
            Game.PlaceSeesaw(200);
            // The last SolidBlock is the right pedestal, moved under the falling flea's path.
            var pedestal = Attached<SolidBlock>().Last();
            Canvas.SetLeft(pedestal, 560);
            var flea = Game.WaitingFlea;
            Plugin.Press(400, 300);
            // The flea's bottom meets the pedestal top at 520.
            Assert.True(Game.RunUntil(() => Canvas.GetTop(flea) == 520 - 30, 5));
            Plugin.Run(TimeSpan.FromSeconds(0.1));
            Canvas.SetLeft(pedestal, 740);
            // Once the pedestal is moved back, the flea's top already above 490 shows it bounced
            // up.
            Assert.True(Canvas.GetTop(flea) < 520 - 30);

            // Thrown right, it hits the pedestal's side at once and comes back
            Game.DropOnSeesaw();
            var thrown = Game.SittingFlea;
            // The 20 ms gap makes the 40 pixel move to 700 fast enough to give the seesaw
            // rightward speed.
            Thread.Sleep(20);
            Plugin.Move(700, 300);
            Assert.True(Game.RunUntil(() => Game.Score == "1", 3));
            Plugin.Run(TimeSpan.FromSeconds(0.2));
            // 710 is the left of a 30 pixel flea touching the pedestal side at 740, so anything
            // less means it came back.
            Assert.True(Canvas.GetLeft(thrown) < 710);
        }

        [Fact]
        public void BoxesCollideWhenTheyOverlapOrTouchButNotWhenApart()
        {
            // The box spans 10 to 30 on both axes; a second box starting at 30 touches and counts,
            // one starting at 31 does not.
            var box = new Rect(new Point(10, 10), new Size(20, 20));
            Assert.True(Utilities.AreColliding(box, new Rect(new Point(25, 25), new Size(20, 20))));
            Assert.True(Utilities.AreColliding(box, new Rect(new Point(30, 10), new Size(20, 20))));
            Assert.False(Utilities.AreColliding(box, new Rect(new Point(31, 10), new Size(20, 20))));
        }

        [Fact]
        public void FleaOnTheFloorTakesALifeDiesASecondLaterAndAPressBringsItBack()
        {
            Game.Fresh();
            Game.PlaceSeesaw(200);
            var flea = Game.WaitingFlea;
            double startLeft = Canvas.GetLeft(flea);
            Plugin.Press(400, 300);
            // Centred at 200 the seesaw is away from the drop, so the flea reaches the floor and
            // is shown upside down.
            Assert.True(Game.RunUntil(() => Game.UpsideDown(flea), 3));
            Plugin.Frame();
            Assert.Equal(Utilities.HEIGHT - 30, Canvas.GetTop(flea));
            Assert.Equal("2", Game.Lives);

            var help = Game.Find<UIElement>("StartHelp");
            Assert.Equal(Visibility.Collapsed, help.Visibility);
            // Once the flea's second to die has passed, the start help is shown again.
            Plugin.Run(TimeSpan.FromSeconds(1.1));
            Assert.Equal(Visibility.Visible, help.Visibility);

            Plugin.Press(400, 300);
            Plugin.Frame();
            Assert.False(Game.UpsideDown(flea));
            // The next press puts the flea back at its starting position rather than launching it.
            Assert.Equal(startLeft, Canvas.GetLeft(flea));
            Assert.Equal(Game.WaitingTop, Canvas.GetTop(flea));
        }

        [Fact]
        public void LastLifeShowsGameOverWithScoreAndShareLinks()
        {
            Game.Fresh();
            // Score 7 with one life left makes the next miss end the game.
            Game.Page.IncrementScore(7);
            Game.Page.DecrementLives();
            Game.Page.DecrementLives();
            Game.PlaceSeesaw(200);
            Plugin.Press(400, 300);
            var dialog = Game.Find<UIElement>("GameOverDialog");
            Assert.True(Game.RunUntil(() => dialog.Visibility == Visibility.Visible, 3));

            Assert.Equal("0", Game.Lives);
            Assert.Equal("7", Game.Find<TextBlock>("FinalScores").Text);
            string page = System.Windows.Browser.HtmlPage.Document.DocumentUri.AbsoluteUri;
            foreach (var link in new[] { "FacebookButton", "TwitterButton" })
            {
                string uri = Game.Find<HyperlinkButton>(link).NavigateUri.ToString();
                Assert.Contains(page, uri);
                // The score is looked for only after the page address, so digits inside the
                // address can't satisfy the check.
                Assert.Contains("7", uri.Substring(uri.IndexOf(page) + page.Length));
            }

            // Lives never go below 0
            Assert.Equal(0, Game.Page.DecrementLives());
            Assert.Equal("0", Game.Lives);
        }
    }
}
