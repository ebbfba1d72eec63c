namespace Nav
{
    using Util;

    /// <summary>
    /// The cell itself (MAIN) and its eight neighbours, named by the short codes of the area
    /// descriptions ("M", "U", "DR"...). Rows grow downwards, as NavGrid's up_/down_ links.
    /// </summary>
    public class CellDirection : CustomEnum<CellDirection>
    {
        public static readonly CellDirection MAIN = new CellDirection("M", 0, 0);
        public static readonly CellDirection UP = new CellDirection("U", 0, -1);
        public static readonly CellDirection UP_RIGHT = new CellDirection("UR", 1, -1);
        public static readonly CellDirection RIGHT = new CellDirection("R", 1, 0);
        public static readonly CellDirection DOWN_RIGHT = new CellDirection("DR", 1, 1);
        public static readonly CellDirection DOWN = new CellDirection("D", 0, 1);
        public static readonly CellDirection DOWN_LEFT = new CellDirection("DL", -1, 1);
        public static readonly CellDirection LEFT = new CellDirection("L", -1, 0);
        public static readonly CellDirection UP_LEFT = new CellDirection("UL", -1, -1);
        public static readonly CellDirection SIZE = new CellDirection(null, 0, 0);

        internal readonly int xDiff_;
        internal readonly int yDiff_;

        private CellDirection(string name, int xDiff, int yDiff) : base(name)
        {
            this.xDiff_ = xDiff;
            this.yDiff_ = yDiff;
        }

        public static CellDirection GetCellDirection(string name)
        {
            return Parse(name);
        }
    }
}
