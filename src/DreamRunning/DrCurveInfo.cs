/*
 * Plain data record holding a Time with Horizontal, Hoffset, Vertical and Voffset values.
 */
namespace Zensator.DreamRunning
{
    public class DrCurveInfo
    {
        public float Time;
        public float Horizontal;
        public float Hoffset;
        public float Vertical;
        public float Voffset;
    }
}
