using System.Drawing;
using System.Windows.Forms;


namespace Norritia.DlgFlow
{
	/// <summary>
	/// A modal dialog that edits an object in a property grid and closes with OK. Each page
	/// hands the grid the object it edits; a change takes effect as soon as the grid makes it.
	/// </summary>
	public class PropertyPage : Form
	{
		protected PropertyGrid propertyGrid;
		private Button okButton;

		public PropertyPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			propertyGrid = new PropertyGrid();
			okButton = new Button();
			SuspendLayout();

			// The button docks first, at the bottom, and the grid takes the rest.
			propertyGrid.Dock = DockStyle.Fill;
			okButton.Dock = DockStyle.Bottom;
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;

			AcceptButton = okButton;
			ClientSize = new Size(320, 400);
			Controls.Add(propertyGrid);
			Controls.Add(okButton);
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}
	}
}
