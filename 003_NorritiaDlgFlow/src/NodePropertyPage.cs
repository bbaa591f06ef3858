using Norritia.Flow;


namespace Norritia.DlgFlow
{
	/// <summary>
	/// Edits the properties of a node.
	/// </summary>
	public class NodePropertyPage : PropertyPage
	{
		public NodePropertyPage()
		{
			Text = "Node Properties";
		}

		public Node Node
		{
			get { return (Node) propertyGrid.SelectedObject; }
			set { propertyGrid.SelectedObject = value; }
		}

		public AddFlow AddFlow { get; set; }
	}
}
