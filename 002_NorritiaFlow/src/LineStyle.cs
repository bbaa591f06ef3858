#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies the style of a Link.
    /// </summary>
    public enum LineStyle
    {
        /// <summary>
        /// Use polyline.
        /// </summary>
        Polyline,
        /// <summary>
        /// Use Bézier curves.
        /// </summary>
        Bezier,
        /// <summary>
        /// Use spline interpolation.
        /// </summary>
        Spline,
        /// <summary>
        /// Use the shape defined in the database specified in Graph.AutoDefinition attribute.
        /// </summary>
        Database,
        /// <summary>
        /// Orthogonal line with the first segment as a vertical one.
        /// </summary>
        VH,
        /// <summary>
        /// Orthogonal line with the first segment as an horizontal one.
        /// </summary>
        HV,
        /// <summary>
        /// Orthogonal line with 2 vertical segments and the middle horizontal segment as the longest one.
        /// </summary>
        VHV,
        /// <summary>
        /// Orthogonal line with 2 horizontal segments and the middle vertical segment as the longest one.
        /// </summary>
        HVH,
        /// <summary>
        /// Orthogonal line with 3 vertical segments and the segments of increasing length in both extremities.
        /// </summary>
        VHVH,
        /// <summary>
        /// Orthogonal line with 3 horizontal segments and the segments of increasing length in both extremities.
        /// </summary>
        HVHV,
        /// <summary>
        /// Orthogonal line with 3 vertical segments and the longest segments in both extremities.
        /// </summary>
        VHVHV,
        /// <summary>
        /// Orthogonal line with 3 horizontal segments and the longest segments in both extremities.
        /// </summary>
        HVHVH,
        /// <summary>
        /// Orthogonal line with 4 vertical segments with the central one as a vertical segment and the segments of increasing length in both extremities.
        /// </summary>
        VHVHVH,
        /// <summary>
        /// Orthogonal line with 4 horizontal segments with the central one as a horizontal segment and the segments of increasing length in both extremities.
        /// </summary>
        HVHVHV,
        /// <summary>
        /// Orthogonal line with 4 vertical segments with the central one as a vertical segment and the longest segments in both extremities.
        /// </summary>
        VHVHVHV,
        /// <summary>
        /// Orthogonal line with 4 horizontal segments with the central one as a horizontal segment and the longest segments in both extremities.
        /// </summary>
        HVHVHVH,
        /// <summary>
        /// Orthogonal line with 8 segments, the first one vertical.
        /// </summary>
        VHVHVHVH,
        /// <summary>
        /// Orthogonal line with 8 segments, the first one horizontal.
        /// </summary>
        HVHVHVHV,
        /// <summary>
        /// Orthogonal line with 9 segments, the first one vertical.
        /// </summary>
        VHVHVHVHV,
        /// <summary>
        /// Orthogonal line with 9 segments, the first one horizontal.
        /// </summary>
        HVHVHVHVH
    }
}
