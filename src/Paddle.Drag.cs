/*
 * Lets the player drag the paddle sideways and flip it by clicking its trigger areas. A left press
 * first tests the two visible triggers; each hit toggles the state and collapses that trigger. The
 * same press starts a drag only when it falls inside boundingBox, recording the grab point in
 * lastMove and zeroing vx. Moves turn horizontal travel over elapsed time into vx. Each Rendering
 * frame shifts boundingBox by vx, keeps it within 0..Utilities.WIDTH-1, applies friction according
 * to the state, and copies X to Canvas.Left. lastMove.X of -1 means no drag.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace SilverCircus
{
    public partial class Paddle: Behavior<FrameworkElement>
    {
        // Graphical
        private Rect lastMove = new Rect(new Point(-1, -1), new Size());    // -1: no push
        /// <summary>
        /// Areas on the paddle that switch its state; once hit, each is collapsed, and the press
        /// handler then skips it.
        /// </summary>
        private FrameworkElement leftTrigger, rightTrigger;
        /// <summary>
        /// Taken off vx as friction/30 each frame, about 10.7 px/s per frame, so 320 px/s falls to
        /// 0 in 30 frames.
        /// </summary>
        private double friction = 320; // px/second^2

        // both the trigger rectangles and the paddle itself
        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Press point in the paddle's own coordinates. The trigger tests use a 1x1 box here,
            // while the drag test below uses the root position against boundingBox.
            Point p = e.GetPosition(AssociatedObject);

            // On paddle rotation
            if (this.rightTrigger.Visibility==Visibility.Visible && 
                Utilities.AreColliding(new Rect(p, new Size(1,1)), rightTrigger))
            {
                ToggleState();
                rightTrigger.Visibility = Visibility.Collapsed;
                // Marked handled so the press is not acted on again further up the element tree.
                e.Handled = true;
            }
            if(this.leftTrigger.Visibility==Visibility.Visible &&
                Utilities.AreColliding(new Rect(p, new Size(1,1)), this.leftTrigger))
            {
                ToggleState();
                leftTrigger.Visibility = Visibility.Collapsed;
                e.Handled = true;
            }

            // Control movement
            if (Utilities.AreColliding(new Rect(e.GetPosition(null), new Size(1, 1)), boundingBox))
            {
                // Starts a drag by remembering where the paddle was grabbed, in its own
                // coordinates.
                lastMove.X = p.X;
                lastMove.Y = p.Y;
            }
            else
            {
                // Stops both the move handler and the per-frame movement.
                lastMove.X = -1;
                lastMove.Y = -1;
            }

            // The first move of a drag measures its time from the press, and the drag starts from
            // rest.
            last = DateTime.Now;
            vx = 0;
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (lastMove.X != -1)
            {
                Point p = e.GetPosition(AssociatedObject);

                // X displacement and time
                if (lastMove.X != -1)
                {
                    // vx is replaced by this step's travel over its time, not averaged with
                    // earlier steps.
                    double dx = p.X - lastMove.X;
                    // Ticks are 100 ns. For example, 12 px in 200,000 ticks (0.02 s) gives vx =
                    // 600 px/s.
                    long dt = (DateTime.Now - last).Ticks;
                    last = DateTime.Now;

                    // Transform to pixels and seconds; no time passed, no new speed
                    if (dt > 0)
                        vx = dx / (dt/10000000.0);
                }

                lastMove.X = p.X;
                lastMove.Y = p.Y;
            }
        }

        // Called every frame so we can draw properly.  At modern monitor frame rates, this
        // is way faster than any human can see or need to update the graphics.
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            FrameworkElement parent = this.AssociatedObject;

            // The box takes the paddle's current size each frame, so the edge clamp below uses its
            // present width.
            boundingBox.Width = parent.ActualWidth;
            boundingBox.Height = parent.ActualHeight;

            if (lastMove.X != -1)
            {
                // Movement
                double moveX = vx * 30/1000;
                // vx is scaled by 0.03 s per frame, so at 600 px/s the paddle steps 18 px.
                double x = boundingBox.X + moveX;
                // A step is taken only if the whole box stays inside; an overshooting step is
                // dropped, not shortened.
                if ( x >=0 && x + boundingBox.Width <= Utilities.WIDTH-1)
                {
                    // True movement
                    lastMove.X += moveX;
                    boundingBox.X = x;
                }
                else 
                {
                    // Reached the ends, no movement available
                    if ( boundingBox.X + boundingBox.Width > Utilities.WIDTH-1)
                    {
                         // These snaps act only when the box is already past an edge, such as
                         // after it grew wider; otherwise it stays put this frame. lastMove.X
                         // shifts by the same amount as the box.
                         lastMove.X += Utilities.WIDTH-1-boundingBox.X-boundingBox.Width;
                         boundingBox.X = Utilities.WIDTH-1-boundingBox.Width;
                    }
                    if ( boundingBox.X < 0)
                    {
                        // A negative X is undone the same way: lastMove.X rises by the overshoot
                        // and the box returns to 0.
                        lastMove.X -= boundingBox.X;
                        boundingBox.X = 0;
                    }
                }

                // Friction
                if (state == PaddleState.LeftUp)
                {
                    // In LeftUp only rightward speed survives, and a leftward vx is zeroed at
                    // once; RightUp mirrors this. Any other state keeps vx.
                    vx -= friction / 30;
                    if (vx < 0) vx = 0;
                }
                else if (state == PaddleState.RightUp)    
                {
                    vx += friction / 30;
                    if (vx > 0) vx = 0;
                }
            }

            // Set the visual position
            Canvas.SetLeft(parent, boundingBox.X);
        }
    }
}
