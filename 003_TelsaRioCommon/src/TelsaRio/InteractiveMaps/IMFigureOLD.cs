/*
 * Abstract map figure with two coordinate pairs, name, zone type and mark function; subclasses
 * implement hit testing and dragging.
 */
namespace TelsaRio.InteractiveMaps
{
    public abstract class IMFigureOld
    {
        public float _x, _y;
        public float _x2;
        public float _y2;

        public string Name;
        public int ZoneType;
        public int MarkFunction;

        abstract public int Inside(float x, float y);

        abstract public void Move(float dragX, float dragY);
    }
}
