// The game as the stand-in's plug-in starts App, once for all the tests that play it: Silverlight allows one
// Application, and the behaviours keep static lists.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using Silverlight;
using Xunit;

namespace SilverCircus.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<Game>
    {
    }

    public class Game
    {
        public const double WaitingTop = 80, SittingTop = 570;

        public Game()
        {
            Plugin.Start<App>();
            StartScreen = Plugin.Screen();
            Plugin.Frame();
        }

        public string StartScreen { get; }

        public static MainPage Page => (MainPage)Application.Current.RootVisual;
        public static Paddle Seesaw => Paddle.GetInstance();
        public static FrameworkElement SeesawElement => Find<FrameworkElement>("Seesaw");
        public static string Score => Find<TextBlock>("Score").Text;
        public static string Lives => Find<TextBlock>("Lives").Text;
        public static MediaElement[] Channels => Enumerable.Range(1, 8).Select(i => Find<MediaElement>("Channel" + i)).ToArray();
        public static Brick[] Balloons => Brick1.GetBricks().Concat(Brick2.GetBricks()).Concat(Brick3.GetBricks()).ToArray();

        public static T Find<T>(string name)
        {
            return (T)Page.FindName(name);
        }

        // Between games the fleas swap roles: the one on the seesaw and the one waiting in the air
        public static FrameworkElement WaitingFlea => Fleas.Single(f => Canvas.GetTop(f) == WaitingTop);
        public static FrameworkElement SittingFlea => Fleas.Single(f => f != WaitingFlea);
        static FrameworkElement[] Fleas => new[] { Find<FrameworkElement>("SittingFlea"), Find<FrameworkElement>("FlyingFlea") };

        public static bool UpsideDown(UIElement element)
        {
            return element.RenderTransform is ScaleTransform scale && scale.ScaleY < 0;
        }

        public static void Click(double x, double y)
        {
            Plugin.Press(x, y);
            Plugin.Release(x, y);
        }

        // A new game through Replay, once a flea lying on the floor has had its second to die
        public static void Fresh()
        {
            if (Fleas.Any(UpsideDown))
                Plugin.Run(TimeSpan.FromSeconds(1.1));
            Replay();
        }

        // Shows the game over dialog and clicks its Replay
        public static void Replay()
        {
            Page.ShowGameOverDialog();
            Click(400, 360);
            Plugin.Frame();
        }

        // Two moves to the same point centre the seesaw there and leave it no speed
        public static void PlaceSeesaw(double x)
        {
            Plugin.Move(x, 300);
            Thread.Sleep(5);
            Plugin.Move(x, 300);
        }

        // Drops the waiting flea on the raised left half of the seesaw, which stands against the right pedestal
        public static void DropOnSeesaw()
        {
            Fresh();
            PlaceSeesaw(660);
            Plugin.Press(400, 300);
            if (Seesaw.State != PaddleState.LeftUp)
                Plugin.Press(400, 300);
        }

        // Attaches the behaviour to an element that joins the page, detaches it, loads the element once more and
        // takes it off; returns what the game's handlers throw in a frame, a press and a Replay after that
        public static Exception[] PlayAfterDetaching(Behavior behavior)
        {
            var element = new Canvas { Width = 30, Height = 30 };
            var page = (Canvas)Page.Content;
            Interaction.GetBehaviors(element).Add(behavior);
            page.Children.Add(element);
            Interaction.GetBehaviors(element).Remove(behavior);
            page.Children.Remove(element);
            page.Children.Add(element);
            page.Children.Remove(element);

            var errors = new List<Exception>();
            EventHandler<ApplicationUnhandledExceptionEventArgs> record = (sender, e) => errors.Add(e.ExceptionObject);
            Application.Current.UnhandledException += record;
            Plugin.Frame();
            Plugin.Press(400, 300);
            Replay();
            Application.Current.UnhandledException -= record;
            return errors.ToArray();
        }

        public static bool RunUntil(Func<bool> done, double seconds)
        {
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; )
            {
                if (done())
                    return true;
                Plugin.Run(TimeSpan.FromSeconds(0.025));
            }
            return done();
        }
    }
}
