using Norritia.Flow;


namespace Norritia.DlgFlow
{
	/// <summary>
	/// Edits the properties of a link.
	/// </summary>
	public class LinkPropertyPage : PropertyPage
	{
		public LinkPropertyPage()
		{
			Text = "Link Properties";
		}

		public Link Link
		{
			get { return (Link) propertyGrid.SelectedObject; }
			set { propertyGrid.SelectedObject = value; }
		}

		public AddFlow AddFlow { get; set; }
	}
}
