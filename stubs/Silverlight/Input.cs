// Stands in for Silverlight's System.Windows.Input types, with only the members the game calls.
namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
        readonly Point point;

        internal MouseEventArgs(Point point)
        {
            this.point = point;
        }

        // The pointer relative to the element's top left corner, or to the root for null
        public Point GetPosition(UIElement relativeTo)
        {
            var origin = relativeTo == null ? new Point() : relativeTo.Offset();
            return new Point(point.X - origin.X, point.Y - origin.Y);
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point point) : base(point)
        {
        }

        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}
