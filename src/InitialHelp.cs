/*
 * Turns elements into help overlays that vanish on any left click over the root visual and come
 * back together through Show. Each instance joins a static list on attach and leaves it on detach;
 * the click handler goes on only after the element has loaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Input;

namespace SilverCircus
{
    public class InitialHelp: Behavior<FrameworkElement>
    {
        public static List<InitialHelp> instances = new List<InitialHelp>();

        public InitialHelp()
        {
        }
 
        // Attach 
        protected override void OnAttached()
        {
            base.OnAttached();
            instances.Add(this);
            AssociatedObject.Loaded += new RoutedEventHandler(AssociatedObject_Loaded);
        }
 
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Hook up the mouse event so we know when mouse is down
            Application.Current.RootVisual.MouseLeftButtonDown += new MouseButtonEventHandler(parent_MouseLeftButtonDown);
        }
 
        private void parent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The same click that launches a flea also hides the overlay.
            AssociatedObject.Visibility = Visibility.Collapsed;
        }
 
        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Remove instance
            instances.Remove(this);
            AssociatedObject.Loaded -= new RoutedEventHandler(AssociatedObject_Loaded);
            Application.Current.RootVisual.MouseLeftButtonDown -= new MouseButtonEventHandler(parent_MouseLeftButtonDown);
        }

        #region Static Methods
        public static void Show() 
        {
            // Called after a flea dies and on replay, so every attached overlay reappears for the
            // next try.
            foreach (InitialHelp i in instances)
            {
                i.AssociatedObject.Visibility = Visibility.Visible;
            }
        }
        #endregion Static Methods
   }
}
