// Stands in for Silverlight's System.Windows.Controls types, with only the members the game calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
        public UIElement Content { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren => Content == null ? base.VisualChildren : new[] { (FrameworkElement)Content };
    }

    public class Canvas : FrameworkElement
    {
        public Canvas()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        internal override IEnumerable<FrameworkElement> VisualChildren => Children.Cast<FrameworkElement>();

        public static double GetLeft(UIElement element)
        {
            return element.Left;
        }

        public static void SetLeft(UIElement element, double length)
        {
            element.Left = length;
        }

        public static double GetTop(UIElement element)
        {
            return element.Top;
        }

        public static void SetTop(UIElement element, double length)
        {
            element.Top = length;
        }
    }

    // An element added to a canvas on screen is loaded; a removed one leaves the tree
    public class UIElementCollection : Collection<UIElement>
    {
        readonly Canvas canvas;

        internal UIElementCollection(Canvas canvas)
        {
            this.canvas = canvas;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            // Silverlight throws when the element already has a parent, while this stub simply
            // reparents it.
            base.InsertItem(index, item);
            var element = (FrameworkElement)item;
            element.Parent = canvas;
            if (canvas.IsOnScreen)
                FrameworkElement.Load(element);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class HyperlinkButton : FrameworkElement
    {
        public object Content { get; set; }
        public Uri NavigateUri { get; set; }
    }

    // No audio is decoded: a clip that plays ends at the plug-in's next frame
    public class MediaElement : FrameworkElement
    {
        public Uri Source { get; set; }
        public TimeSpan Position { get; set; }
        public bool AutoPlay { get; set; } = true;
        public bool IsMuted { get; set; }
        public MediaElementState CurrentState { get; private set; } = MediaElementState.Closed;

        public event RoutedEventHandler MediaEnded;

        public void Play()
        {
            CurrentState = MediaElementState.Playing;
        }

        public void Stop()
        {
            // Position is left unchanged here, whereas Silverlight's Stop also returns the media
            // to its start.
            CurrentState = MediaElementState.Stopped;
        }

        internal void End()
        {
            CurrentState = MediaElementState.Paused;
            MediaEnded?.Invoke(this, new RoutedEventArgs());
        }

        internal override void OnLoaded()
        {
            if (AutoPlay && Source != null)
                Play();
            base.OnLoaded();
        }
    }
}
