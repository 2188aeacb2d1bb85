/*
 * Checks how the pointer places and flips the seesaw, how a pushed seesaw slides and slows, and
 * where the seesaw help sits and when it hides. It shares the Game fixture, so the seesaw starts
 * where earlier tests left it. The expected lefts follow from a 160 pixel seesaw on an 800 pixel
 * page with pedestals at both ends.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Silverlight;
using Xunit;

namespace SilverCircus.Tests
{
    [Collection("Game")]
    public class SeesawTests
    {
        [Fact]
        public void SeesawCentresUnderThePointerOutsideBlocksAndInsideThePage()
        {
            Plugin.Move(300, 300);
            // Centred under 300, the 160 pixel seesaw starts at 300 - 80 = 220.
            Assert.Equal(220, Canvas.GetLeft(Game.SeesawElement));

            // The pedestals stand on the floor at 0 to 60 and 740 to 800
            Plugin.Move(30, 300);
            // A pointer at 30 would give a left of -50; the left pedestal's edge at 60 stops it.
            Assert.Equal(60, Canvas.GetLeft(Game.SeesawElement));
            Plugin.Move(790, 300);
            Assert.Equal(580, Canvas.GetLeft(Game.SeesawElement));

            // SetX keeps the seesaw inside the page, 0 to 640, without a frame to push it out of
            // the pedestals.
            Game.Seesaw.SetX(-50);
            Assert.Equal(0, Canvas.GetLeft(Game.SeesawElement));
            Game.Seesaw.SetX(900);
            Assert.Equal(640, Canvas.GetLeft(Game.SeesawElement));
        }

        [Fact]
        public void PressFlipsTheSeesawAndATriggerFlipsItOnceWithoutLaunching()
        {
            Game.Fresh();
            Game.PlaceSeesaw(400);
            var flea = Game.WaitingFlea;
            var state = Game.Seesaw.State;

            // PaddleRight is the seesaw's right end, from 450 to 480
            Plugin.Press(465, 565);
            Assert.NotEqual(state, Game.Seesaw.State);
            Assert.Equal(Visibility.Collapsed, Game.Find<UIElement>("PaddleRight").Visibility);
            Plugin.Run(TimeSpan.FromSeconds(0.2));
            // Flipping with the end does not drop the waiting flea.
            Assert.Equal(Game.WaitingTop, Canvas.GetTop(flea));

            Plugin.Press(400, 300);
            Assert.Equal(state, Game.Seesaw.State);
            var mirror = Game.SeesawElement.RenderTransform as ScaleTransform;
            // LeftUp is drawn as the seesaw mirrored by a ScaleX of -1.
            Assert.Equal(state == PaddleState.LeftUp, mirror != null && mirror.ScaleX == -1);
        }

        [Fact]
        public void PushedSeesawSlidesOnTowardItsLowEndUntilFrictionStopsIt()
        {
            Game.Fresh();
            Game.PlaceSeesaw(400);
            Plugin.Press(400, 575);
            // 1 when the right end is low, -1 when the left one is.
            int lowEnd = Game.Seesaw.State == PaddleState.LeftUp ? 1 : -1;
            Thread.Sleep(50);
            // A 5 pixel move 50 ms later toward the low end gives the seesaw its speed.
            Plugin.Move(400 + 5 * lowEnd, 575);

            double left = Canvas.GetLeft(Game.SeesawElement), speed = Game.Seesaw.VelocityX;
            Plugin.Frame();
            Assert.True(lowEnd * (Canvas.GetLeft(Game.SeesawElement) - left) > 0);
            // One frame moves it toward the low end and cuts its speed by at least 1 without
            // reversing it.
            Assert.InRange(lowEnd * Game.Seesaw.VelocityX, 0, lowEnd * speed - 1);

            Assert.True(Game.RunUntil(() => Game.Seesaw.VelocityX == 0, 2));
            left = Canvas.GetLeft(Game.SeesawElement);
            Plugin.Run(TimeSpan.FromSeconds(0.1));
            Assert.Equal(left, Canvas.GetLeft(Game.SeesawElement));
        }

        [Fact]
        public void SeesawHelpKeepsOverItsCentreAndHelpHidesOnAPress()
        {
            Game.Fresh();
            Game.PlaceSeesaw(300);
            Plugin.Frame();
            var initialHelp = Game.Find<UIElement>("StartHelp");
            var seesawHelp = Game.Find<UIElement>("SeesawHelp");
            // The seesaw help's left follows the seesaw's centre, 300.
            Assert.Equal(300, Canvas.GetLeft(seesawHelp));
            Assert.Equal(Visibility.Visible, initialHelp.Visibility);

            Plugin.Press(400, 300);
            Assert.Equal(Visibility.Collapsed, initialHelp.Visibility);
            Assert.Equal(Visibility.Collapsed, seesawHelp.Visibility);

            Assert.Empty(Game.PlayAfterDetaching(new PaddleHelp()));
            Assert.Empty(Game.PlayAfterDetaching(new InitialHelp()));
        }
    }
}
