#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Defines the graphical aspect of the item background.
    /// </summary>
    public enum BackMode
    {
        /// <summary>
        /// The background is transparent, this is the default aspect.
        /// </summary>
        Transparent,
        /// <summary>
        /// The background is opaque.
        /// This is useful when creating items that involve a wider surface than the shape itself (e.g. a node including a shadow).
        /// In such a case, the BackMode attribute allows to limit the area taken by the item to the shape itself (BackMode.Transparent) 
        /// or to define a larger area (e.g. area built around the node when a shadow is included, i.e. BackMode.Opaque).
        /// </summary>
        Opaque
    }
}
