/*
 * A rectangle overlap test plus static pass-throughs that cast the root visual to MainPage and
 * forward score, lives, dialog and sound calls. The pass-throughs need Startup to have set a
 * MainPage as the root visual first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace SilverCircus
{
	public class Utilities
	{
		public static bool AreColliding(Rect box1, Rect box2)
		{
			// Rect is a struct passed by value, so Intersect changes only this local copy; it
			// becomes Empty when the two boxes do not overlap.
			box1.Intersect(box2);
			return box1 != Rect.Empty;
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
