#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Specifies connection attachment style of links to nodes. This attribute is effective only when using mouse live editing. Default value is ConnectionStyle.EveryWhere.
    /// Active setting in the diagrams is done with AddFlow.ConnectionStyle attribute.
    /// </summary>
    public enum ConnectionStyle
    {
        /// <summary>
        /// Connection possible with links even if the mouse is not on the circular boundary (handhold) provided for this purpose.
        /// </summary>
        EveryWhere,
        /// <summary>
        /// Connection possible with links only if the mouse is inside handholds. Handhold allows a smaller interaction area so that new links cannot be attached by mistake to a node.
        /// </summary>
        Inside
    }
}
