/*
 * Three orientation values: CW, CCW and Collinear, in that order.
 */
namespace Poly2Tri
{
  public enum Orientation
  {
    CW, CCW, Collinear
  }
}
