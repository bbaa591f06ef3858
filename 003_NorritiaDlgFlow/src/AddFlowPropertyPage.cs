using Norritia.Flow;


namespace Norritia.DlgFlow
{
	/// <summary>
	/// Edits the properties of the control.
	/// </summary>
	public class AddFlowPropertyPage : PropertyPage
	{
		public AddFlowPropertyPage()
		{
			Text = "AddFlow Properties";
		}

		public AddFlow AddFlow
		{
			get { return (AddFlow) propertyGrid.SelectedObject; }
			set { propertyGrid.SelectedObject = value; }
		}
	}
}
