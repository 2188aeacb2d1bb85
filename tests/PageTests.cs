/*
 * Checks the page itself: start-up settings and the first screen, Replay, the audio toggle, the
 * music rotation, the sound channels and the reporting of handler errors. It shares the Game
 * fixture with the other test classes, taking the StartScreen text captured when the App started,
 * before any test ran. Tests that need a clean board start with Game.Fresh, and some assert right
 * after a press with no time step.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Silverlight;
using Xunit;

namespace SilverCircus.Tests
{
    [Collection("Game")]
    public class PageTests
    {
        /// <summary>
        /// Injected by xUnit from the collection fixture; only its StartScreen is read.
        /// </summary>
        readonly Game game;

        public PageTests(Game game)
        {
            this.game = game;
        }

        /// <summary>
        /// Picks the one screen line naming the element between spaces; Single throws if none or
        /// several match, so a missing element fails the test.
        /// </summary>
        static string Line(string screen, string name)
        {
            return screen.Split('\n').Single(l => l.Contains(" " + name + " "));
        }

        [Fact]
        public void StartShowsANewGameWithMusicAndHelp()
        {
            // App's start-up asks for 40 frames a second and auto zoom.
            Assert.Equal(40, Application.Current.Host.Settings.MaxFrameRate);
            Assert.True(Application.Current.Host.Settings.EnableAutoZoom);
            Assert.IsType<MainPage>(Application.Current.RootVisual);

            Assert.EndsWith("\"0\"", Line(game.StartScreen, "Score").Trim());
            Assert.EndsWith("\"3\"", Line(game.StartScreen, "Lives").Trim());
            Assert.EndsWith("Kids_Music_1.wma Playing", Line(game.StartScreen, "Music").Trim());
            Assert.DoesNotContain("Collapsed", Line(game.StartScreen, "StartHelp"));
            Assert.DoesNotContain("Collapsed", Line(game.StartScreen, "SeesawHelp"));
        }

        [Fact]
        public void ReplayStartsANewGame()
        {
            Game.Fresh();
            Game.Page.IncrementScore(5);
            Game.Page.DecrementLives();
            Brick2.GetBricks()[0].ToggleState();
            var flea = Game.WaitingFlea;
            Plugin.Press(400, 300);
            Plugin.Run(TimeSpan.FromSeconds(0.2));
            // The flea has left its waiting top, so Replay has a moved flea to put back.
            Assert.NotEqual(Game.WaitingTop, Canvas.GetTop(flea));

            Game.Replay();
            Assert.Equal(Visibility.Collapsed, Game.Find<UIElement>("GameOverDialog").Visibility);
            Assert.Equal("0", Game.Score);
            Assert.Equal("3", Game.Lives);
            Assert.All(Game.Balloons, b => Assert.True(b.IsActive));
            // The same element is back at the waiting top, so the fleas' roles are reset as well.
            Assert.Equal(Game.WaitingTop, Canvas.GetTop(flea));
            Assert.Equal(Visibility.Visible, Game.Find<UIElement>("StartHelp").Visibility);
            Assert.Equal(Visibility.Visible, Game.Find<UIElement>("SeesawHelp").Visibility);
        }

        [Fact]
        public void AudioStateMutesAndUnmutesWithoutLaunching()
        {
            Game.Fresh();
            var flea = Game.WaitingFlea;
            var music = Game.Find<MediaElement>("Music");
            var off = Game.Find<UIElement>("AudioOff");

            // The press lands on the audio toggle; the unchanged flea top shows it does not also
            // drop the waiting flea.
            Plugin.Press(780, 95);
            Plugin.Run(TimeSpan.FromSeconds(0.1));
            Assert.True(music.IsMuted);
            Assert.All(Game.Channels, c => Assert.True(c.IsMuted));
            Assert.Equal(Visibility.Visible, off.Visibility);
            Assert.Equal(Game.WaitingTop, Canvas.GetTop(flea));

            // The toggle acts on the press itself, with no time step before the checks.
            Plugin.Press(780, 95);
            Assert.False(music.IsMuted);
            Assert.All(Game.Channels, c => Assert.False(c.IsMuted));
            Assert.Equal(Visibility.Collapsed, off.Visibility);
        }

        [Fact]
        public void EndedSongIsFollowedByTheNextOfThreeInTurn()
        {
            var music = Game.Find<MediaElement>("Music");
            for (int i = 0; i < 4; i++)
            {
                // The digit just before ".wma" is the song number, such as 2 from
                // "/Kids_Music_2.wma".
                int song = int.Parse(music.Source.OriginalString.Substring(music.Source.OriginalString.Length - 5, 1));
                Plugin.Frame();
                // The next song is song % 3 + 1, so 3 is followed by 1; four passes go past that
                // wrap at least once.
                Assert.Equal("/Kids_Music_" + (song % 3 + 1) + ".wma", music.Source.OriginalString);
                Assert.Equal(MediaElementState.Playing, music.CurrentState);
            }
        }

        [Fact]
        public void SoundTakesAFreeChannelOrElseChannel1()
        {
            // A frame first lets earlier sounds settle so the eight channels start free.
            Plugin.Frame();
            for (int i = 1; i <= 8; i++)
                Utilities.PlaySound("sound" + i + ".wma");
            Assert.All(Game.Channels, c => Assert.Equal(MediaElementState.Playing, c.CurrentState));
            // Sounds take the channels in order and each source gains a leading slash.
            Assert.Equal(Enumerable.Range(1, 8).Select(i => "/sound" + i + ".wma"), Game.Channels.Select(c => c.Source.OriginalString));

            Utilities.PlaySound("sound9.wma");
            // With all eight busy, the ninth replaces channel 1 and leaves the others as they
            // were.
            Assert.Equal("/sound9.wma", Game.Channels[0].Source.OriginalString);
            Assert.Equal(MediaElementState.Playing, Game.Channels[0].CurrentState);
            Assert.Equal("/sound2.wma", Game.Channels[1].Source.OriginalString);
        }

        [Fact]
        public void HandlerErrorIsHandledAndReportedToTheBrowser()
        {
            MouseEventHandler fail = (sender, e) => throw new InvalidOperationException("bad \"quote\" in C:\\path");
            // Console.Error is swapped for a StringWriter to capture the report, and restored in
            // the finally block so later tests write to the real stream.
            var error = Console.Error;
            var report = new StringWriter();
            Console.SetError(report);
            Game.Page.MouseMove += fail;
            try
            {
                Plugin.Move(400, 300);
                Plugin.Frame();
            }
            finally
            {
                Game.Page.MouseMove -= fail;
                Console.SetError(error);
            }
            // The report is a JavaScript throw statement: double quotes in the message become
            // single quotes and the backslash is doubled.
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application bad 'quote' in C:\\\\path", report.ToString());
        }
    }
}
