/*
 * Lets one element act as the paddle and keeps a static reference to it, with a bounding box built
 * from its canvas position and size. Once the element has loaded, mouse moves anywhere over the
 * root control center the paddle under the pointer and estimate its sideways speed. Each move also
 * pushes the paddle out of any overlapping solid block, and SetX then clamps it to the play width.
 * Clicks mirror the element. SolidBlock reads BoundingBox and calls SetX every frame, so both
 * paths share oldX and the box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;

namespace SilverCircus
{
	public enum PaddleState
	{
		LeftUp,
		RightUp
	}

	public partial class Paddle : Behavior<FrameworkElement>
	{
		/// <summary>
		/// Only one Paddle may be attached at a time: OnAttached throws if this is already set,
		/// OnDetaching clears it, and SolidBlock reads it on every frame.
		/// </summary>
		static Paddle instance = null;
		public static Paddle GetInstance() { return instance; }
		public Rect BoundingBox { get { return boundingBox; } }
		public double VelocityX { get { return vx; } }
		public PaddleState State { get { return state; } set { state = value; } }

		bool active = false;
		Rect boundingBox = new Rect();
		/// <summary>
		/// MinValue means no mouse move has been seen yet, so the first move only records the time
		/// and computes no speed.
		/// </summary>
		DateTime last = DateTime.MinValue;     // can record old mouse position and time
		/// <summary>
		/// Holds the x last written by SetX; both the speed and the side a block snaps the paddle
		/// to are measured from it.
		/// </summary>
		double oldX = 0;
		double vx = 0;
		PaddleState state = PaddleState.RightUp;

		/// <summary>
		/// Set up in Loaded with ScaleX -1 about the element's horizontal center, so the element
		/// flips in place: a width of 80 gives CenterX 40.
		/// </summary>
		ScaleTransform flipTransform = new ScaleTransform();

		protected override void OnAttached()
		{
			base.OnAttached();

			if(instance != null)
				throw new Exception("Cannot have more than one Paddle objects(yet)");

			instance = this;

			AssociatedObject.Loaded += new RoutedEventHandler(Loaded);
			// Width and height are not known yet; Loaded and SizeChanged fill them in.
			oldX = boundingBox.X = Canvas.GetLeft(AssociatedObject);
			boundingBox.Y = Canvas.GetTop(AssociatedObject);
			AssociatedObject.SizeChanged += new SizeChangedEventHandler(SizeChanged);
			AssociatedObject.MouseLeftButtonDown +=new MouseButtonEventHandler(AssociatedObject_MouseLeftButtonDown);
			// Register the event so we process pending moves
			AssociatedObject.MouseMove += new MouseEventHandler(AssociatedObject_MouseMove);
		}

		void SizeChanged(object sender, SizeChangedEventArgs e)
		{
			boundingBox.Width = AssociatedObject.ActualWidth;
			boundingBox.Height = AssociatedObject.ActualHeight;
		}

		void Loaded(object sender, RoutedEventArgs e)
		{
			boundingBox.Width = AssociatedObject.ActualWidth;
			boundingBox.Height = AssociatedObject.ActualHeight;
			// Handlers go on the root control rather than the paddle, so the pointer is tracked
			// over the whole page; active records that they were added so OnDetaching removes them
			// only then.
			var parent = Application.Current.RootVisual as UserControl;
			parent.MouseMove += new MouseEventHandler(parent_MouseMove);
			parent.MouseLeftButtonDown += new MouseButtonEventHandler(MouseLeftButtonDown);
			active = true;
			System.Windows.Media.CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);

			// The triggers are looked up in the page, which is the root visual by now
			this.leftTrigger = parent.FindName("PaddleLeft") as FrameworkElement;
			this.rightTrigger = parent.FindName("PaddleRight") as FrameworkElement;

			flipTransform.ScaleX = -1;
			flipTransform.CenterX = AssociatedObject.ActualWidth / 2;
		}

		void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			ToggleState();
		}

		public void ToggleState()
		{
			// LeftUp shows the mirrored element and RightUp the unmodified one.
			if (state == PaddleState.RightUp)
			{
				state = PaddleState.LeftUp;
				AssociatedObject.RenderTransform = flipTransform;
			}
			else
			{
				state = PaddleState.RightUp;
				AssociatedObject.RenderTransform = null;
			}

		}

		void parent_MouseMove(object sender, MouseEventArgs e)
		{
			// Paddle follows mouse pointer
			double x = e.GetPosition(null).X - boundingBox.Width / 2;
			// Subtracting half the width centers the paddle under the pointer: a pointer at 300
			// with width 80 gives a left edge of 260. The box is updated first so the block test
			// uses the new position.
			boundingBox.X = x;

			// how fast is pointer moving?
			DateTime now = DateTime.Now;
			if (last == DateTime.MinValue)
				last = now;
			else
			{
				// The elapsed time is taken in whole milliseconds. Moving from
				// 260 to 270 in 25 ms gives vx = 10 / 0.025 = 400 pixels per second. A zero dt
				// keeps the previous vx, and vx is taken before any block or edge clamping.
				double dt = Math.Floor((now - last).TotalMilliseconds) / 1000.0;
				if (dt > 0)
					vx = (x - oldX) / dt;

				last = now;
			}

			// prevent paddle from entering any solid blocks
			foreach (var block in SolidBlock.GetBlocks())
			{
				var blockBox = block.BoundingBox;

				if (Utilities.AreColliding(blockBox, boundingBox))
				{
					// The side comes from where the paddle was before this move. If oldX lies
					// right of the block's left edge, the paddle goes against the block's right
					// side; otherwise it goes against the left side. Only the first overlapping
					// block is handled.
					x = oldX > blockBox.X ? blockBox.Right : blockBox.Left - boundingBox.Width;
					break;
				}
			}

			// limit window so paddle doesn't move off left or right
			SetX(x);
		}

		/// <summary>
		/// Clamps x to the range from 0 to the root width minus the paddle width, then stores it in
		/// oldX and the box and moves the element. Both mouse moves and block pushes end here.
		/// </summary>
		public void SetX(double x)
		{
			if (x < 0)
				x = 0;

			var parent = Application.Current.RootVisual as UserControl;
			// Uses the root control's Width property as the right edge of the play area.
			if (x + boundingBox.Width > parent.Width)
				x = parent.Width - boundingBox.Width;

			oldX = boundingBox.X = x;
			Canvas.SetLeft(AssociatedObject, x);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			// Cleared so that another Paddle can attach later.
			instance = null;

			// remove event
			AssociatedObject.Loaded -= new RoutedEventHandler(Loaded);
			AssociatedObject.SizeChanged -= new SizeChangedEventHandler(SizeChanged);
			AssociatedObject.MouseLeftButtonDown -= new MouseButtonEventHandler(AssociatedObject_MouseLeftButtonDown);
			AssociatedObject.MouseMove -= new MouseEventHandler(AssociatedObject_MouseMove);
			System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);

			if (active)
			{
				var parent = Application.Current.RootVisual as UserControl;
				parent.MouseMove -= new MouseEventHandler(parent_MouseMove);
				parent.MouseLeftButtonDown -= new MouseButtonEventHandler(MouseLeftButtonDown);
				active = false;
			}
		}
	}
}
