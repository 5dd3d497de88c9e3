namespace EvbeVo.v2.Client.Controls.Canvas
{
    /// <summary>
    /// A point on the floor-plan image, in image units (not zoomed).
    /// </summary>
    public class Coordinate
    {
        public int X { get; set; }

        public int Y { get; set; }
    }
}
