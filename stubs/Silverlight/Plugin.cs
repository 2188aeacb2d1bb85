// Stands in for the Silverlight plug-in's own part: it starts the application, runs its frames, routes the
// mouse and, drawing nothing, prints the screen as text.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;

namespace Silverlight
{
    public static class Plugin
    {
        static FrameworkElement Root => (FrameworkElement)Application.Current.RootVisual;

        public static T Start<T>() where T : Application, new()
        {
            var application = new T();
            Guard(application.OnStartup);
            return application;
        }

        public static void Exit()
        {
            Guard(Application.Current.OnExit);
        }

        // One frame: Rendering, then the timers that are due, the queued actions and the clips that ended
        public static void Frame()
        {
            Guard(CompositionTarget.OnRendering);
            foreach (var timer in DispatcherTimer.Running.ToList())
                Guard(timer.TickIfDue);
            foreach (var action in Deployment.Current.Dispatcher.TakeQueued())
                Guard(action);
            var playing = FrameworkElement.Tree(Root, 0).Select(e => e.Element).OfType<MediaElement>()
                .Where(m => m.CurrentState == MediaElementState.Playing).ToList();
            foreach (var media in playing)
                Guard(media.End);
        }

        // Runs the frames of that long, at least one, paced in real time at the host's MaxFrameRate
        public static void Run(TimeSpan duration)
        {
            var clock = Stopwatch.StartNew();
            var frame = TimeSpan.FromSeconds(1.0 / Application.Current.Host.Settings.MaxFrameRate);
            for (int count = 1; count <= Math.Max(1, Math.Round(duration / frame)); count++)
            {
                Frame();
                var wait = frame * count - clock.Elapsed;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
            }
        }

        public static void Move(double x, double y)
        {
            Route(new MouseEventArgs(new Point(x, y)), (element, e) => element.RaiseMouseMove(e));
        }

        public static void Press(double x, double y)
        {
            Route(new MouseButtonEventArgs(new Point(x, y)), (element, e) => element.RaiseMouseLeftButtonDown((MouseButtonEventArgs)e));
        }

        public static void Release(double x, double y)
        {
            Route(new MouseButtonEventArgs(new Point(x, y)), (element, e) => element.RaiseMouseLeftButtonUp((MouseButtonEventArgs)e));
        }

        // The topmost visible element whose box holds the point gets the event, then its parents up to the root,
        // until one marks it handled; the root gets every event inside its bounds
        static void Route(MouseEventArgs e, Action<UIElement, MouseEventArgs> raise)
        {
            var point = e.GetPosition(null);
            if (!Holds(Root, point))
                return;
            FrameworkElement target = Root;
            foreach (var (element, _) in FrameworkElement.Tree(Root, 0))
                if (Holds(element, point) && Shown(element))
                    target = element;
            for (var element = target; element != null && !(e is MouseButtonEventArgs button && button.Handled); element = element.Parent)
                Guard(() => raise(element, e));
        }

        static bool Holds(FrameworkElement element, Point point)
        {
            var at = element.Offset();
            return point.X >= at.X && point.X < at.X + element.ActualWidth && point.Y >= at.Y && point.Y < at.Y + element.ActualHeight;
        }

        static bool Shown(FrameworkElement element)
        {
            for (; element != null; element = element.Parent)
                if (element.Visibility != Visibility.Visible)
                    return false;
            return true;
        }

        // What a handler throws goes to Application.UnhandledException, and on up when that leaves it unhandled
        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                var e = new ApplicationUnhandledExceptionEventArgs(exception);
                Application.Current.OnUnhandledException(e);
                if (!e.Handled)
                    throw;
            }
        }

        // One line an element: type, name, behaviours, position in the root, size and what it shows
        public static string Screen()
        {
            var text = new StringBuilder();
            foreach (var (element, depth) in FrameworkElement.Tree(Root, 0))
            {
                var at = element.Offset();
                text.Append(' ', depth * 2).Append(element.GetType().Name);
                if (!string.IsNullOrEmpty(element.Name))
                    text.Append(' ').Append(element.Name);
                foreach (var behavior in element.Behaviors ?? Enumerable.Empty<Behavior>())
                    text.Append(" [").Append(behavior.GetType().Name).Append(']');
                text.Append($" at {at.X:0},{at.Y:0} size {element.ActualWidth:0}x{element.ActualHeight:0}");
                if (element.Visibility != Visibility.Visible)
                    text.Append(' ').Append(element.Visibility);
                if (element is TextBlock textBlock)
                    text.Append(" \"").Append(textBlock.Text).Append('"');
                if (element is MediaElement media)
                    text.Append(media.Source == null ? "" : " " + media.Source).Append(' ').Append(media.CurrentState).Append(media.IsMuted ? " muted" : "");
                if (element is HyperlinkButton link)
                    text.Append(' ').Append(link.NavigateUri);
                if (element.RenderTransform is ScaleTransform scale)
                    text.Append(scale.ScaleX < 0 ? " mirrored" : "").Append(scale.ScaleY < 0 ? " upside-down" : "");
                text.AppendLine();
            }
            return text.ToString();
        }
    }
}
