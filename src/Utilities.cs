/*
 * A rectangle overlap test plus static pass-throughs that cast the root visual to MainPage and
 * forward score, lives, dialog and sound calls. The pass-throughs need Startup to have set a
 * MainPage as the root visual first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SilverCircus
{
	public class Utilities
	{
		// The play area's size, the same as MainPage.xaml's Width and Height
		public const double WIDTH = 800;
		public const double HEIGHT = 600;

		public static bool AreColliding(Rect box1, Rect box2)
		{
			// Rect is a struct passed by value, so Intersect changes only this local copy; it
			// becomes Empty when the two boxes do not overlap.
			box1.Intersect(box2);
			return box1 != Rect.Empty;
		}

		// The element's box is its Canvas offsets and its size, in its parent's coordinates
		public static bool AreColliding(Rect box, FrameworkElement element)
		{
			return AreColliding(box, new Rect(new Point(Canvas.GetLeft(element), Canvas.GetTop(element)), new Size(element.ActualWidth, element.ActualHeight)));
		}

		public static int GetScore()
		{
			var page = (MainPage)Application.Current.RootVisual;
			return page.GetScore();
		}

		public static void IncrementScore(int value)
		{
			var page = (MainPage)Application.Current.RootVisual;
			page.IncrementScore(value);
		}

		public static int DecrementLives()
		{
			var page = (MainPage)Application.Current.RootVisual;
			return page.DecrementLives();
		}

		public static void ShowGameOverDialog()
		{
			var page = (MainPage)Application.Current.RootVisual;
			page.ShowGameOverDialog();
		}
		public static void PlaySound(string name)
		{
			var page = (MainPage)Application.Current.RootVisual;
			page.PlaySound(name);
		}
	}
}
