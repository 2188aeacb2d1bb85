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
            UIElement root = Application.Current.RootVisual as UIElement;

            // Hook up the mouse event so we know when mouse is down
            root.MouseLeftButtonDown += new MouseButtonEventHandler(parent_MouseLeftButtonDown);
         }
 
        private void parent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UIElement parent = AssociatedObject as UIElement;
            parent.Visibility = Visibility.Collapsed;
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            UIElement parent = AssociatedObject as UIElement;

            Paddle paddle = Paddle.GetInstance();
            double x = paddle.BoundingBox.X + paddle.BoundingBox.Width/2;
  
            Canvas.SetLeft(parent, x);
        }
 
        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Remove instance
            instances.Remove(this);
            System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
            AssociatedObject.Loaded -= new RoutedEventHandler(AssociatedObject_Loaded);
            Application.Current.RootVisual.MouseLeftButtonDown -= new MouseButtonEventHandler(parent_MouseLeftButtonDown);
        }

        #region Static Methods
        public static void Show() 
        {
            foreach (PaddleHelp i in instances)
            {
                UIElement parent = i.AssociatedObject as UIElement;
                parent.Visibility = Visibility.Visible;
            }
        }
        #endregion Static Methods
    }
}
