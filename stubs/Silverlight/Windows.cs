// Stands in for Silverlight's System.Windows types, with only the members the game calls.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        UIElement rootVisual;

        // Setting the root visual puts its tree on screen: each element gets SizeChanged, then Loaded
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                rootVisual = value;
                FrameworkElement.Load((FrameworkElement)value);
            }
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal void OnStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        internal void OnExit()
        {
            Exit?.Invoke(this, EventArgs.Empty);
        }

        internal void OnUnhandledException(ApplicationUnhandledExceptionEventArgs e)
        {
            UnhandledException?.Invoke(this, e);
        }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class UIElement
    {
        internal double Left, Top;
        internal BehaviorCollection Behaviors;

        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }
        public FrameworkElement Parent { get; internal set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;

        /// <summary>
        /// Built only from Canvas offsets; unlike Silverlight, any RenderTransform is ignored, so a
        /// scaled or mirrored element maps as if untransformed.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual)
        {
            Point from = Offset(), to = visual.Offset();
            return new GeneralTransform(from.X - to.X, from.Y - to.Y);
        }

        // The element's top left corner in the root, from the Canvas offsets up the tree
        internal Point Offset()
        {
            var point = new Point(Left, Top);
            for (var parent = Parent; parent != null; parent = parent.Parent)
            {
                point.X += parent.Left;
                point.Y += parent.Top;
            }
            return point;
        }

        internal void RaiseMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            MouseLeftButtonDown?.Invoke(this, e);
        }

        internal void RaiseMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            MouseLeftButtonUp?.Invoke(this, e);
        }

        internal void RaiseMouseMove(MouseEventArgs e)
        {
            MouseMove?.Invoke(this, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        /// <summary>
        /// This is just Width, or 0 when unset. Silverlight measures actual size through layout, so
        /// an element with no Width, such as a TextBlock holding text, gets a nonzero size there
        /// but 0 here.
        /// </summary>
        public double ActualWidth => double.IsNaN(Width) ? 0 : Width;
        public double ActualHeight => double.IsNaN(Height) ? 0 : Height;

        public event RoutedEventHandler Loaded;
        public event SizeChangedEventHandler SizeChanged;

        public object FindName(string name)
        {
            return NameScope != null && NameScope.TryGetValue(name, out var found) ? found : null;
        }

        internal virtual IEnumerable<FrameworkElement> VisualChildren => Enumerable.Empty<FrameworkElement>();

        internal virtual void OnLoaded()
        {
            SizeChanged?.Invoke(this, new SizeChangedEventArgs());
            Loaded?.Invoke(this, new RoutedEventArgs());
        }

        internal bool IsOnScreen
        {
            get
            {
                var element = this;
                while (element.Parent != null)
                    element = element.Parent;
                return element == Application.Current?.RootVisual;
            }
        }

        // Puts the element and all under it on screen
        internal static void Load(FrameworkElement root)
        {
            foreach (var element in Tree(root, 0).Select(e => e.Element).ToList())
                element.OnLoaded();
        }

        // Every element under root, root first, in drawing order, with its depth
        internal static IEnumerable<(FrameworkElement Element, int Depth)> Tree(FrameworkElement root, int depth)
        {
            yield return (root, depth);
            foreach (var child in root.VisualChildren)
                foreach (var item in Tree(child, depth + 1))
                    yield return item;
        }
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        public Rect(Point location, Size size)
        {
            X = location.X;
            Y = location.Y;
            Width = size.Width;
            Height = size.Height;
        }

        public static Rect Empty { get; } = new Rect
        {
            X = double.PositiveInfinity,
            Y = double.PositiveInfinity,
            Width = double.NegativeInfinity,
            Height = double.NegativeInfinity
        };

        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// Any value is accepted here, while Silverlight throws for a negative width or height,
        /// except on Empty.
        /// </summary>
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left => X;
        public double Right => X + Width;

        // Becomes the overlap of the two boxes; boxes that only touch give a box of no size, and boxes apart give Empty
        public void Intersect(Rect rect)
        {
            if (rect.X > Right || X > rect.Right || rect.Y > Y + Height || Y > rect.Y + rect.Height)
            {
                this = Empty;
                return;
            }
            double x = Math.Max(X, rect.X), y = Math.Max(Y, rect.Y);
            Width = Math.Min(Right, rect.Right) - x;
            Height = Math.Min(Y + Height, rect.Y + rect.Height) - y;
            X = x;
            Y = y;
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        }

        public static bool operator !=(Rect a, Rect b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Rect rect && this == rect;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Width, Height);
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableAutoZoom { get; set; }
        public int MaxFrameRate { get; set; } = 60;
    }
}
