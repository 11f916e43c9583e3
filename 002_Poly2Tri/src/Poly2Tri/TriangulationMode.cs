/// <summary>
/// Enum of the various triangulation modes.
/// </summary>
namespace Poly2Tri
{
  /// <summary>
  /// Modes of triangulation.
  /// </summary>
  /// <remarks> 
  /// Each can produce vastly different results with different characteristics. Refer
  /// to the algorithm description for each to get a proper understanding of the differences.
  /// </remarks>
  public enum TriangulationMode
  {
    /// <summary> Conforming Delaunay Triangulation </summary>
    Unconstrained,

    /// <summary> Constrained Delaunay Triangulation </summary>
    Constrained,

    /// <summary> Fast polygon-only constrained Delaunay Triangulation </summary>
    Polygon                   
  }
}
