using System;
using System.Drawing;

namespace Library
{
    public static class Functions
    {
        /// <summary>Steps between two cells when a step may be diagonal.</summary>
        public static int Distance(Point a, Point b) => Math.Max(Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));

        /// <summary>The direction to face from one cell toward another (Up when they are the same).</summary>
        public static MirDirection DirectionFromPoint(Point source, Point dest)
        {
            int x = Math.Sign(dest.X - source.X), y = Math.Sign(dest.Y - source.Y);
            if (y < 0) return x < 0 ? MirDirection.UpLeft : x > 0 ? MirDirection.UpRight : MirDirection.Up;
            if (y > 0) return x < 0 ? MirDirection.DownLeft : x > 0 ? MirDirection.DownRight : MirDirection.Down;
            return x < 0 ? MirDirection.Left : x > 0 ? MirDirection.Right : MirDirection.Up;
        }
    }
}
