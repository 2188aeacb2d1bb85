/*
 * Turns elements into paddle hints that follow the paddle every frame, vanish on any left click
 * over the root visual and come back together through the static Show. Instances join a static
 * list on attach and leave it on detach, where all three handlers are removed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace SilverCircus
{
    public class PaddleHelp: Behavior<FrameworkElement>
    {
         public static List<PaddleHelp> instances = new List<PaddleHelp>();

         public PaddleHelp()
         {
         }
 
        // Attach 
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += new RoutedEventHandler(AssociatedObject_Loaded);
            System.Windows.Media.CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
            instances.Add(this);
        }

         private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Hook up the mouse event so we know when mouse is down
            Application.Current.RootVisual.MouseLeftButtonDown += new MouseButtonEventHandler(parent_MouseLeftButtonDown);
         }
 
        private void parent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.Visibility = Visibility.Collapsed;
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            Paddle paddle = Paddle.GetInstance();
            // The hint's left edge, not its center, goes to the paddle's midpoint: a paddle at 260
            // that is 80 wide puts it at 300.
            double x = paddle.BoundingBox.X + paddle.BoundingBox.Width/2;
  
            Canvas.SetLeft(AssociatedObject, x);
        }
 
        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Remove instance
            instances.Remove(this);
            System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
            AssociatedObject.Loaded -= new RoutedEventHandler(AssociatedObject_Loaded);
            // The removals match the added handlers because delegates for the same method on the
            // same instance compare equal.
            Application.Current.RootVisual.MouseLeftButtonDown -= new MouseButtonEventHandler(parent_MouseLeftButtonDown);
        }

        #region Static Methods
        public static void Show() 
        {
            foreach (PaddleHelp i in instances)
            {
                // Called from the replay handler alongside InitialHelp.Show.
                i.AssociatedObject.Visibility = Visibility.Visible;
            }
        }
        #endregion Static Methods
    }
}
