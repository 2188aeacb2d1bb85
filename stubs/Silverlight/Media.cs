// Stands in for Silverlight's System.Windows.Media types, with only the members the game calls; it draws nothing.
namespace System.Windows.Media
{
    public static class CompositionTarget
    {
        public static event EventHandler Rendering;

        internal static void OnRendering()
        {
            Rendering?.Invoke(null, EventArgs.Empty);
        }
    }

    public class GeneralTransform
    {
        readonly double offsetX, offsetY;

        internal GeneralTransform(double offsetX, double offsetY)
        {
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        public Point Transform(Point point)
        {
            return new Point(point.X + offsetX, point.Y + offsetY);
        }
    }

    public abstract class Transform
    {
    }

    public class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public enum MediaElementState
    {
        Closed,
        Playing,
        Paused,
        Stopped
    }
}

namespace System.Windows.Media.Animation
{
    // The stand-in animates nothing
    public class Storyboard
    {
        /// <summary>
        /// Empty here, so nothing animates, whereas Silverlight's Begin starts the storyboard.
        /// </summary>
        public void Begin()
        {
        }
    }
}
