/*
 * Each Brick2 joins a static list in its constructor, which the base class searches for remaining
 * active bricks and the static Reset walks, so this kind is cleared and reset on its own. Each is
 * worth 20 points, with 200 more for clearing the group.
 */
using System.Collections.Generic;

namespace SilverCircus
{
    public class Brick2: Brick
    {
        private static List<Brick> bricks = new List<Brick>();

        protected override List<Brick> getBricks()
        {
            return bricks;
        }

        // Static Methods
        public static List<Brick> GetBricks()
        {
            return bricks;
        }

        public override int Points
        {
            get { return 20; }
        }

        #region Static Methods
        public static void Reset()
        {
            foreach (Brick b in bricks)
            {
                b.reset();
            }
        }
        #endregion Static Methods

        public Brick2()
        {
            // Add them so resets and other behaviours are available
            bricks.Add(this);
        }
    }
}
