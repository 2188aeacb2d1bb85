/*
 * Moves each flea's element on every rendered frame, either locked to one end of the paddle or
 * flying under gravity, bouncing off walls, solid blocks and bricks, and dying on the floor. All
 * fleas share a static list: the first one created starts on the paddle, and any later one waits
 * at its start point until a click launches it. When a flying flea lands on the raised half of the
 * paddle, it takes its partner's place and the partner is launched. A floor hit starts a
 * one-second timer that turns a dying flea into a dead one, which the next click returns to its
 * start point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Threading;

namespace SilverCircus
{
    public class Jumper: Behavior<FrameworkElement>
    {
        // Bouncing physics
        private bool isOnPaddle = true;
        /// <summary>
        /// Only a moving flea runs the physics; a free flea that is not moving stays put until a
        /// click sets this.
        /// </summary>
        private bool isMoving = false;
        /// <summary>
        /// Set on a floor hit while lives remain and cleared by the timer tick, which sets isDead;
        /// clicks do nothing during this phase.
        /// </summary>
        private bool isDying = false;    // in transition - liquid floor
        private bool isDead = false;     // bottom of liquid floor
        /// <summary>
        /// Set when DecrementLives returns zero; clicks are then ignored until the static Reset
        /// clears it.
        /// </summary>
        private bool isGameOver = false;
        /// <summary>
        /// Shared by the paddle mirroring and the upside-down death pose, so each use sets both
        /// ScaleX and ScaleY.
        /// </summary>
        private ScaleTransform flipTransform = new ScaleTransform();

        // Static
        private static List<Jumper> jumpers = new List<Jumper>();
        /// <summary>
        /// Start point of the free flea, taken once in Loaded; the pair 0,0 counts as not yet
        /// taken, and ResetJumper returns the free flea here.
        /// </summary>
        private static double initialX = 0, initialY = 0;
        private static Random rand = new Random(DateTime.Now.Second);

        // Dynamic data
        private double vx= 0, vy = 0;
        private Rect boundingBox = new Rect();

        // Timer
        private DateTime last = DateTime.MinValue;    // Last time that a frame was rendere
        /// <summary>
        /// Started on a death with lives left and stopped on its first tick, so it fires once, one
        /// second later.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();


        #region Static methods
        public static List<Jumper> GetJumpers() 
        {
            return jumpers;
        }
        #endregion Static methods

        /// <summary>
        /// Creation order sets the roles: the first flea sits on the paddle and any later one
        /// starts free.
        /// </summary>
        public Jumper()
        {
            // If a jumper already exists, this one is born out of the paddle
            if (jumpers.Count>0)
                isOnPaddle= false;

            // Accumulate
            jumpers.Add(this);

            // Timer
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick +=  new EventHandler(timer_Tick);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // One second after the floor hit the flea counts as dead, and the next click revives
            // it through ResetJumper.
            isDying = false;
            isDead = true;

            InitialHelp.Show();

            timer.Stop();
        }

        // Attach the event and start running at the rendering frame rate
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += new RoutedEventHandler(Loaded);
            System.Windows.Media.CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
        }


        private void Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement parent = this.AssociatedObject;
            boundingBox.X = Canvas.GetLeft(parent);
            boundingBox.Y = Canvas.GetTop(parent);

            // Store the initial position for subsequent resets
            if (!isOnPaddle && initialX==0 && initialY==0)
            {
                // A nonzero pair is never overwritten, so only the first free flea to load sets
                // the start point.
                initialX = boundingBox.X;
                initialY = boundingBox.Y;
            }
            

            // Hook up the mouse event so we know when mouse is down
            Application.Current.RootVisual.MouseLeftButtonDown += new MouseButtonEventHandler(MouseLeftButtonDown);
 
        }

        #region Static Methods
        public static void Reset() 
        {
            // Every flea leaves game over, but ResetJumper moves only whichever flea is off the
            // paddle at the time.
            foreach (Jumper j in jumpers)
            {
                j.isGameOver = false;
                j.ResetJumper();
            }
        }
        #endregion Static Methods

        private void ResetJumper() 
        {
            // Roles swap on every catch, so this resets whichever flea is currently free; the flea
            // on the paddle keeps following the paddle.
            if (!isOnPaddle)
            {
                boundingBox.X = initialX;
                boundingBox.Y = initialY;
                vx = 0;
                vy = 0;
                
                AssociatedObject.RenderTransform = null;

                isOnPaddle = false;
                isDead = false;
                isDying = false;
                isMoving = false;
            }
        }
 
        // Occurs when the left mouse button is pressed.
        private void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // After game over, clicks do nothing until the static Reset runs.
            if (isGameOver) return;

            // A waiting free flea starts flying; a dead one goes back to its start point and needs
            // another click to fly; a click does not launch the flea on the paddle.
            if (!isOnPaddle && !isDead && !isDying) 
            {
                isMoving = true;
            }
            else if (isDead)
                ResetJumper();
        }

        /// <summary>
        /// Returns the first listed flea other than this one, or null if there is none.
        /// </summary>
        private Jumper getOtherJumper()
        {
            foreach (Jumper j in jumpers)
                if (j!=this)
                    return j;
            return null;
        }


        /// <summary>
        /// Scales the partner's launch by how far the lander's outer edge lies from the catch box's
        /// center: under an eighth of its width gives 0.9, under a quarter 1, up to seven
        /// sixteenths 1.1, beyond that 1.2. A box from 100 to 140 and a flea spanning 140 to 160 on
        /// the right give d = 40, so 1.2.
        /// </summary>
        private double getBoost(Rect boundingBox, Rect paddleBox, bool left) 
        {
            double center = paddleBox.X + paddleBox.Width / 2;
            double d;
            if (left)
                d = center - boundingBox.X;
            else
                d = boundingBox.X + boundingBox.Width - center;

            double boost = 0;
            if ( d < paddleBox.Width / 8)
                boost = 0.9;
            else if ( d < paddleBox.Width / 4)
                boost = 1;
            else if (d < paddleBox.Width * 3 / 8)
                boost = 1.1;
            else if (d < paddleBox.Width * 7 / 16)
                boost = 1.1;
            else
                boost = 1.2;

            return boost;
        }

        // Called every frame so we can draw properly.  At modern monitor frame rates, this
        // is way faster than any human can see or need to update the graphics.
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            FrameworkElement parent = this.AssociatedObject;

            boundingBox.Width = parent.ActualWidth;
            boundingBox.Height = parent.ActualHeight;

        
            DateTime now = DateTime.Now;
            if (last == DateTime.MinValue)
            {
                last = now;
            }

            // Move the bouncing ellipse
            if (isOnPaddle)
            {
                // Lock the ellipse to the paddle
                Paddle paddle = Paddle.GetInstance();
                Rect paddleBox = paddle.BoundingBox;
                // With RightUp the flea sits unflipped at the paddle's left edge; otherwise it is
                // mirrored about its own center at the right edge, bottom aligned with the
                // paddle's bottom.
                if (paddle.State == PaddleState.RightUp)
                {
                    parent.RenderTransform = null;
                    boundingBox.X = paddleBox.X;
                    boundingBox.Y = paddleBox.Y + paddleBox.Height - parent.ActualHeight;
                }
                else
                {
                    flipTransform.ScaleX = -1;
                    flipTransform.ScaleY = 1;
                    flipTransform.CenterX = parent.ActualWidth/2;
                    parent.RenderTransform = flipTransform;
                    boundingBox.X = paddleBox.X + paddleBox.Width - boundingBox.Width;
                    boundingBox.Y = paddleBox.Y + paddleBox.Height - boundingBox.Height;
                }
            } 
            else if (isMoving)
            {
                parent.RenderTransform = null;
                // The step is whole seconds plus milliseconds, capped at 0.1 s so a stall moves
                // the flea little. Gravity adds 300 times the step to vy first: at 0.1 s, vy 200
                // becomes 230 and y grows by 23.
                double seconds = (now - last).Seconds + (now - last).Milliseconds / 1000.0;

                // Limit the time step to a tenth of a second
                if (seconds > 0.1)
                    seconds = 0.1;

                // Update the velocity of the ball
                vy += 300 * seconds;
                
                // Compute the next position based on the current velocity
                double lastX = boundingBox.X;
                double lastY = boundingBox.Y;
                double x = lastX;
                double y = lastY;

                x = x + vx * seconds;
                y = y + vy * seconds;

                // Hit the side or the end?
                if( x < 0 ) 
                {
                    // Walls and ceiling clamp the position and reflect the speed at 80 percent: vx
                    // of -200 at the left wall becomes 160.
                    x = 0;
                    vx = -0.8 * vx;
                    Utilities.PlaySound("cartoon118.wma");
                }

                if( y < 0)
                {
                    y = 0;
                    vy = -0.8 * vy;
                    Utilities.PlaySound("cartoon118.wma");
                }

                if( x+boundingBox.Width > Utilities.WIDTH)
                {
                    x = Utilities.WIDTH - boundingBox.Width;
                    vx = -0.8 * vx;
                    Utilities.PlaySound("cartoon118.wma");
                }

                // Set position
                boundingBox.X = x;
                boundingBox.Y = y;


                // Finish the game?
                if ( y+boundingBox.Height > Utilities.HEIGHT) 
                {
                    // Touching the floor ends the flight: the flea is pinned to the bottom and
                    // flipped upside down about its middle, then either ends the game or starts
                    // the dying timer.
                    isMoving = false;
                    boundingBox.Y = Utilities.HEIGHT - boundingBox.Height;
                    
                    // Flip the jumper upside down
                    flipTransform.ScaleX = 1;
                    flipTransform.ScaleY = -1;
                    flipTransform.CenterY = boundingBox.Height / 2;
                    parent.RenderTransform = flipTransform;

                    // No lives left, then game over
                    if (Utilities.DecrementLives() == 0)
                    {
                        isGameOver = true;
                        Utilities.ShowGameOverDialog();
                    }
                    else 
                    {
                        isDying = true;
                        timer.Start();
                    }

                    // sound
                    Utilities.PlaySound("cartoon004.wma");
                    // Returning skips the paddle and brick tests and the position write; the next
                    // frame, with isMoving cleared, falls through to the position write and places
                    // the element on the floor.
                    return;
                }

                // Middle point of the paddle hit?
                // Paddle Up
                Paddle paddle = Paddle.GetInstance();
                // Only the raised half catches: the paddle's right half when RightUp, its left
                // half otherwise, each using the top half of the paddle's height.
                if (paddle.State == PaddleState.RightUp)
                {
                    Rect paddleBox = new Rect();
                    paddleBox.X = paddle.BoundingBox.X + paddle.BoundingBox.Width/2;
                    paddleBox.Y = paddle.BoundingBox.Y;
                    paddleBox.Width = paddle.BoundingBox.Width/2;
                    paddleBox.Height = paddle.BoundingBox.Height/2;
                    if( Utilities.AreColliding(boundingBox, paddleBox) ) 
                    {
                        // A catch tips the paddle and parks this flea on it, then launches the
                        // partner with this flea's vy reversed and boosted, capped at -800, and
                        // its vx plus an eighth of the paddle's speed, raised to at least 80
                        // either way. For vy 500 and boost 1.2 the partner gets -600; vx 30 plus
                        // paddle speed 160 gives 50, which becomes 80.
                        paddle.ToggleState();

                        isMoving = false;
                        isOnPaddle = true;
                        Jumper oj = getOtherJumper();
                        oj.vy = -vy * getBoost(boundingBox, paddleBox, false);   // Paddle lift
                        if (oj.vy < -800) oj.vy = -800;  // !force max jump

                        oj.vx = vx + paddle.VelocityX/8;  // Paddle movement
                        // Force movement in paddle
                        if (Math.Abs(oj.vx)<80)
                            oj.vx = (oj.vx < 0 ? -80 : 80);

                        // The partner starts one pixel above the paddle top, clear of the catch
                        // box; each catch scores one point.
                        oj.boundingBox.Y = paddle.BoundingBox.Y - oj.boundingBox.Height - 1;
                        oj.isMoving = true;
                        oj.isOnPaddle = false;

                        Utilities.IncrementScore(1);
                        Utilities.PlaySound("cartoon059.wma");
                    }
                }
                else
                {
                    Rect paddleBox = new Rect();
                    paddleBox.X = paddle.BoundingBox.X;
                    paddleBox.Y = paddle.BoundingBox.Y;
                    paddleBox.Width = paddle.BoundingBox.Width/2;
                    paddleBox.Height = paddle.BoundingBox.Height/2;
                    if( Utilities.AreColliding(boundingBox, paddleBox) ) 
                    {
                        // Mirrors the RightUp branch, with the left half as catch box and the
                        // boost measured from the lander's left edge.
                        paddle.ToggleState();

                        isMoving = false;
                        isOnPaddle = true;
                        Jumper oj = getOtherJumper();
                        oj.vy = -vy * getBoost(boundingBox, paddleBox, true);
                        if (oj.vy < -800) oj.vy = -800;  // ! force max jump
                        oj.vx = vx + paddle.VelocityX/8;

                        // Force min movement
                        if (Math.Abs(oj.vx)<80)
                            oj.vx = (oj.vx < 0 ? -80 : 80);

                        oj.boundingBox.Y = paddle.BoundingBox.Y - oj.boundingBox.Height - 1;
                        oj.isMoving = true;
                        oj.isOnPaddle = false;

                        Utilities.IncrementScore(1);
                        Utilities.PlaySound("cartoon059.wma");
                    }
                }

                // Bricks
                foreach (SolidBlock s in SolidBlock.GetBlocks())
                {
                    // Only the first overlapping solid block is handled. A flea wholly above it
                    // last frame bounces off the top with 5 percent more speed and is snapped onto
                    // it; otherwise it is pushed out sideways with vx reversed.
                    if (Utilities.AreColliding(boundingBox, s.BoundingBox))
                    {
                        // Lastly at bottom?  Then bounce
                        if (lastY+boundingBox.Height<=s.BoundingBox.Y)
                        {
                            vy = -1.05 * vy;
                            // Movement in x
                            int n = rand.Next(2);
                            // rand.Next(2) gives 0 or 1: with 1 a flea slower than 80 sideways is
                            // sent right at 80, with 0 left at 85; a faster one simply reverses.
                            if (n == 1)
                            {
                                if (Math.Abs(vx) < 80)
                                    vx = 80;
                                else
                                    vx = -vx;
                            }
                            else
                            {
                                if (Math.Abs(vx) < 80)
                                    vx = -85;
                                else
                                    vx = -vx;
                            }

                            boundingBox.Y = s.BoundingBox.Y - boundingBox.Height;
                            Utilities.PlaySound("cartoon006.wma");
                        }
                        else // Came from the side
                        {
                            vx = -vx;
                            if (boundingBox.X > s.BoundingBox.X)
                                boundingBox.X = s.BoundingBox.X + s.BoundingBox.Width;
                            else
                                boundingBox.X = s.BoundingBox.X - boundingBox.Width;

                            Utilities.PlaySound("cartoon118.wma");
                        }

                        break;
                    }
                }

                // Each group is walked in full, so one frame can hit several bricks, each of them
                // scoring.
                foreach (Brick1 b in Brick1.GetBricks())
                {
                    checkBrickCollision(b, lastX, lastY);
                }

                foreach (Brick2 b in Brick2.GetBricks())
                {
                    checkBrickCollision(b, lastX, lastY);
                }

                foreach (Brick3 b in Brick3.GetBricks())
                {
                    checkBrickCollision(b, lastX, lastY);
                }
            }

            // Set the visual position
            Canvas.SetLeft(parent, boundingBox.X);
            Canvas.SetTop(parent, boundingBox.Y);

            last = now;
        }

        /// <summary>
        /// Inactive bricks are skipped. The approach side comes from last frame's position: from
        /// below or above reverses vy at 80 percent, from left or right sends vx away at 80
        /// percent, and a diagonal approach can do one of each. An overlap that already existed
        /// last frame changes no speed but still scores.
        /// </summary>
        private void checkBrickCollision( Brick b, double lastX, double lastY) {

            if (!b.IsActive) return;

            if (Utilities.AreColliding( b.BoundingBox, boundingBox)) 
            {
                // Lastly at the bottom?  Then bounce back
                if (lastY>=b.BoundingBox.Y+b.BoundingBox.Height ) 
                {
                    vy = -0.8 * vy;
                }

                // Lastly at bottom of the bricks? Then bounce back too
                if (lastY+boundingBox.Height <= b.BoundingBox.Y)
                {
                    vy = -0.8 * vy;
                }

                // Lastly at the left?  Then bounce back
                if ( lastX+boundingBox.Width <= b.BoundingBox.X)
                {
                     // Math.Abs fixes the direction: a flea coming from the left always leaves
                     // moving left, whatever the sign of vx.
                     vx = -0.8*Math.Abs(vx);
                }

                // Lastly at the right? Then bounce back too
                if ( lastX >= b.BoundingBox.X+b.BoundingBox.Width)
                {
                     vx = 0.8*Math.Abs(vx);
                }

                // Points are added first; ToggleState then deactivates the brick, and if it was
                // the last active one of its kind, adds ten times Points and brings the whole
                // group back.
                Utilities.IncrementScore(b.Points);
                b.ToggleState();
                Utilities.PlaySound("cartoon121.wma");
            }
        }

        /// <summary>
        /// The removals use new delegates, which match the added ones because they wrap the same
        /// method on the same instance.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Dispose, remove flea
            jumpers.Remove(this);
            AssociatedObject.Loaded -= new RoutedEventHandler(Loaded);
            System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
            Application.Current.RootVisual.MouseLeftButtonDown -= new MouseButtonEventHandler(MouseLeftButtonDown);
        }
    }
}
