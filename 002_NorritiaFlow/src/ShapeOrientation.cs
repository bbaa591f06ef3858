#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies shape orientation of link separators.
    /// </summary>
    public enum ShapeOrientation
    {
        /// <summary>
        /// No rotation. The separator is horizontal and its shape is not reversed. 
        /// </summary>
        so_0,
        /// <summary>
        /// 90 degrees rotation. The separator is vertical and its shape upside down. 
        /// </summary>
        so_90,
        /// <summary>
        /// 180 degrees rotation. The separator is horizontal and its shape reversed. 
        /// </summary>
        so_180,
        /// <summary>
        /// 270 degrees rotation. The separator is vertical and its shape not reversed.  
        /// </summary>
        so_270
    }
}
