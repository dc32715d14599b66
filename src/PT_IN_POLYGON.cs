/*
 * Names the values that Point3dInPolygonXY returns for a point and a polygon.
 */
namespace SolriRa
{
    enum PT_IN_POLYGON
    {
        PT_IN_POLYGON_OUTSIDE = -1,
        PT_IN_POLYGON_ON = 0,
        PT_IN_POLYGON_INSIDE = 1
    }
}
