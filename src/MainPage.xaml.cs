/*
 * Keeps the page's score, lives and audio, offering them through public methods that update the
 * on-screen text on every change. Sound effects go to the first free of eight channel elements,
 * while the music element moves on to the next of three tracks whenever one ends. Replay hides the
 * game-over dialog, restores the counters and resets the fleas, the three brick groups and both
 * help overlays.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using System.Windows.Browser;

namespace SilverCircus
{
    public partial class MainPage : UserControl
    {
        int score = 0;
        int lives = 3;
        int musicIndex = 0;

        public MainPage()
        {
            InitializeComponent();
            RotateWheel.Begin();

            Replay.MouseLeftButtonUp += new MouseButtonEventHandler(Replay_MouseLeftButtonUp);
            Music.MediaEnded += new RoutedEventHandler(Music_MediaEnded);
            AudioState.MouseLeftButtonDown += new MouseButtonEventHandler(AudioState_MouseLeftButtonDown);
        }

        bool audioOn = true;
        private void AudioState_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ( audioOn)
            {
                audioOn = false;
                MuteAudio(true);
                AudioOff.Visibility = Visibility.Visible;
            }
            else 
            {
                audioOn = true;
                MuteAudio(false);
                AudioOff.Visibility = Visibility.Collapsed;
            }
            // Marking the click handled stops it bubbling to the root visual, where the paddle,
            // fleas and help overlays listen for clicks, so toggling audio does not also act on
            // the game.
            e.Handled = true;
        }

        private void MuteAudio(bool mute)
        {
            Music.IsMuted = mute;
            // Channels are looked up by the names Channel1 to Channel8 on every call, and the
            // music is muted along with them.
            for (int i = 1; i <= 8; i++)
            {
                MediaElement m = FindName("Channel" + i) as MediaElement;
                m.IsMuted = mute;
            }
        }

        /// <summary>
        /// musicIndex is raised before use, so tracks run 2, 3, 1, 2 and on: the first ending makes
        /// it 1, and 1 % 3 + 1 gives 2.
        /// </summary>
        private void Music_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Select next song
            int index = (++musicIndex) % 3 +1;

            // Begin again
            Music.Source = new Uri("/Kids_Music_" + index+".wma", UriKind.Relative);
            Music.Position = new TimeSpan(0);
            Music.Play();
        }

        private void Replay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Pressed replay!
            GameOverDialog.Visibility = Visibility.Collapsed;
            // The page counters go back to zero points and three lives before the other groups
            // reset.
            Reset();
            Jumper.Reset();
            Brick1.Reset();
            Brick2.Reset();
            Brick3.Reset();

            InitialHelp.Show();
            PaddleHelp.Show();
        }

        #region Business Logic API
        public int GetScore() 
        {
            return score;
        }

        public void Reset() 
        {
            score = 0;
            lives = 3;
            Score.Text = score.ToString();
            Lives.Text = lives.ToString();
        }

        public void IncrementScore(int value)
        {
            score += value;
            Score.Text = score.ToString();
        }

        public int DecrementLives()
        {
            // Lives stop at zero; the returned count is what remains after this call, e.g. 1
            // becomes 0 and 0 stays 0.
            if (lives > 0)
                lives--;
            Lives.Text = lives.ToString();
            return lives;
        }

        // Very simple sound manager
        public void PlaySound(string name)
        {
            bool played = false;
            for (int i=1; i<=8; i++) 
            {
                MediaElement m = FindName("Channel"+i) as MediaElement;
                // A channel is free when stopped, closed or paused; one in any other state is
                // passed over.
                if (m.CurrentState == MediaElementState.Stopped ||
                    m.CurrentState == MediaElementState.Closed ||
                    m.CurrentState == MediaElementState.Paused )
                {
                    m.Source = new Uri("/" + name, UriKind.Relative);
                    m.Position = new TimeSpan(0);
                    played = true;
                    m.Play();
                    break;
                }
            }

            // If not played, then override the sound (two or more jumpers dying)
            if (!played)
            {
                // With all eight busy, Channel1 is cut off and reused, so a new sound always
                // plays.
                MediaElement m = FindName("Channel1") as MediaElement;
                m.Stop();
                m.Source = new Uri("/" + name, UriKind.Relative);
                m.Position = new TimeSpan(0);
                m.Play();
            }
        }

        public void ShowGameOverDialog() 
        {
            FinalScores.Text = score.ToString();


            // Both share links carry the page's own address and the final score in their query
            // text.
            FacebookButton.NavigateUri = new Uri("http://www.facebook.com/sharer.php?u=" + HtmlPage.Document.DocumentUri.AbsoluteUri + "&t=Please Save the Great Flea Circus(My score: " + score + ")");
            TwitterButton.NavigateUri = new Uri("http://twitter.com/home?status=Please Save the Great Flea Circus! " + HtmlPage.Document.DocumentUri.AbsoluteUri + " Scored:" + score + " %23pstgfc");
            // Show
            GameOverDialog.Visibility = Visibility.Visible;
        }

        #endregion Business Logic API

    }
}
