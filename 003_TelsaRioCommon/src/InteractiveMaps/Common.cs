/*
 * Enumerations for map editing: the shape kind of a drawn zone and which part of a polygon a
 * marker controls.
 */
namespace TelsaRio.Common.InteractiveMaps
{
    public enum GuiType
    {
        Rect,
        Polygon,
        GuardianZone
    }

    public enum MarkFunction
    {
        // PolygonAR
        Inside,
        Right,
        Bottom,
        Left,

        // PolygonRA
        CornerLeftUp,
        CornerRightUp,
        CornerLeftDown,
        CornerRightDown,
        Outside,
    }
}
