/*
 * Each attached element joins a shared static list of obstacles that Paddle scans on every mouse
 * move. On every render frame a block recomputes its box from the element's position relative to
 * the root visual, so it follows animated containers. If that box overlaps the paddle, the block
 * pushes the paddle out sideways. Detaching removes the block from the list and stops the
 * per-frame updates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using System.Collections.Generic;

namespace SilverCircus
{
	public class SolidBlock : Behavior<FrameworkElement>
	{
		/// <summary>
		/// One list shared by all blocks; GetBlocks returns the list itself, so callers see blocks
		/// added or removed later.
		/// </summary>
		static List<SolidBlock> blockList = new List<SolidBlock>();
		public static List<SolidBlock> GetBlocks() { return blockList; }	
	
		Rect boundingBox = new Rect();

		public Rect BoundingBox { get { return boundingBox; } }
	
		protected override void OnAttached()
		{
			base.OnAttached();
			
			// This initial box uses canvas coordinates; the Rendering handler replaces it with
			// root-relative ones each frame.
			boundingBox.X = Canvas.GetLeft(AssociatedObject);
			boundingBox.Y = Canvas.GetTop(AssociatedObject);
			blockList.Add(this);
			
			AssociatedObject.Loaded += new RoutedEventHandler(Loaded);
			CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
		}

		void Loaded(object sender, RoutedEventArgs e)
		{
			boundingBox.Width = AssociatedObject.ActualWidth;
			boundingBox.Height = AssociatedObject.ActualHeight;
		}

		void CompositionTarget_Rendering(object sender, EventArgs e)
		{
			// coordinate may have moved if game board is animated 
			var transform = this.AssociatedObject.TransformToVisual(Application.Current.RootVisual);
			// Transforming the origin gives the element's top-left corner in root coordinates, the
			// same space as the pointer-based paddle x.
			var point = transform.Transform(new Point(0, 0));			
			boundingBox.X = point.X;
			boundingBox.Y = point.Y;
			boundingBox.Width = AssociatedObject.ActualWidth;
			boundingBox.Height = AssociatedObject.ActualHeight;

			// if block overlaps paddle, move paddle                
			Paddle paddle = Paddle.GetInstance();
			if(Utilities.AreColliding(boundingBox, paddle.BoundingBox))
			{
				// A block at or left of the paddle pushes it right, to the block's right edge;
				// otherwise the paddle moves left until its right edge meets the block. A block at
				// X 100 with width 50 and a paddle at X 120 sends the paddle to 150, still subject
				// to SetX's edge clamping.
				if(boundingBox.X <= paddle.BoundingBox.X)
					paddle.SetX(boundingBox.X + boundingBox.Width);
				else
					paddle.SetX(boundingBox.X - paddle.BoundingBox.Width);
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			blockList.Remove(this);
			AssociatedObject.Loaded -= new RoutedEventHandler(Loaded);
			CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
	
		}
	}
}
