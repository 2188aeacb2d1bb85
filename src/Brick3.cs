/*
 * Gathers every Brick3 into a static list on construction; the base ToggleState checks only this
 * list, and Reset revives only these. Hits score 10 points, and the last one of the group adds 100
 * and revives the whole group.
 */
using System.Collections.Generic;

namespace SilverCircus
{
    public class Brick3: Brick
    {
        private static List<Brick> bricks = new List<Brick>();

        protected override List<Brick> getBricks()
        {
            return bricks;
        }
        public static List<Brick> GetBricks()
        {
            return bricks;
        }

        public override int Points
        {
            get { return 10; }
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
        public Brick3()
        {
            // Add them so resets and other behaviours are available
            bricks.Add(this);
        }
    }
}
