#region Using directives


#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Indicates items in a panel to be sent to AddFlow, Graph or GraphTool (e.g. copied, deleted, etc.).
    /// </summary>
    public enum ItemSet
    {
        /// <summary>
        /// All the items in the panel (including Nodes and other Links objects).
        /// </summary>
        Items = 0,
        /// <summary>
        /// All the Nodes in the panel.
        /// </summary>
        Nodes = 1,
        /// <summary>
        /// All the Links in the panel.
        /// </summary>
        Links = 2,
        /// <summary>
        /// All the selectable items in the panel (including Nodes and other Links objects).
        /// </summary>
        SelectableItems = 3,
        /// <summary>
        /// All the selectable Nodes in the panel.
        /// </summary>
        SelectableNodes = 4,
        /// <summary>
        /// All the selectable Links in the panel.
        /// </summary>
        SelectableLinks = 5
    }
}
