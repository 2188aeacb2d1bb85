using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SilverCircus
{
    public class Brick: Behavior<FrameworkElement>
    {
        public Rect BoundingBox 
        {
            get { return boundingBox;  }
        }

        // To be implemented by inherited classes
        protected virtual List<Brick> getBricks() { return new List<Brick>() ; }
        public virtual int Points
        {
            get { return 0; }
        }

        // Graphical
        private Rect boundingBox = new Rect();
        private DateTime last = DateTime.MinValue;    // Last time that a frame was rendere

        // State
        public bool IsActive = true;

        public Brick()
        {
            // Auto-instantiated
        }
 
        // Attach the event and start running at the rendering frame rate
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += new RoutedEventHandler(AssociatedObject_Loaded);
            System.Windows.Media.CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
        }

        // Called every frame so we can draw properly.  At modern monitor frame rates, this
        // is way faster than any human can see or need to update the graphics.
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            if (last == DateTime.MinValue)
                last = now;

            double seconds = (now - last).Seconds + (now - last).Milliseconds / 1000.0;

            boundingBox.X += seconds * 48;
            // Set the visual position
            FrameworkElement parent = this.AssociatedObject;

            // If reach the end, continue 
            if (boundingBox.X > Utilities.WIDTH)
            {
                boundingBox.X = -boundingBox.Width + (boundingBox.X - Utilities.WIDTH);
            }

            Canvas.SetLeft(parent, boundingBox.X);

            last = now;

            if (!IsActive) 
            {
                parent.Visibility = Visibility.Collapsed;
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Local shortcut
            FrameworkElement parent = this.AssociatedObject;

            boundingBox.X = Canvas.GetLeft(parent);
            boundingBox.Y = Canvas.GetTop(parent);
            boundingBox.Width = parent.ActualWidth;
            boundingBox.Height = parent.ActualHeight;
        }
 
        protected override void OnDetaching()
        {
            base.OnDetaching();
            getBricks().Remove(this);
            AssociatedObject.Loaded -= new RoutedEventHandler(AssociatedObject_Loaded);
            System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
        }

        public void ToggleState()
        {
            IsActive = false;
            bool allDestroyed = true;
            foreach(Brick b in getBricks()) 
            {
                if (b.IsActive)
                {
                    allDestroyed = false;
                    break;
                }
            }
            if (allDestroyed)
            {
                Utilities.IncrementScore(this.Points*10);
                Utilities.PlaySound("applause.wma");

                foreach (Brick b in getBricks())
                {
                    b.IsActive = true;
                    b.AssociatedObject.Visibility = Visibility.Visible;
                }
            }
        }

        public void reset() 
        {
            // If it is not active, enable
            IsActive= true;
            AssociatedObject.Visibility = Visibility.Visible;
        }
   }
}
