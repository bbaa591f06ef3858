/*
 * Opens modal property dialogs for a flow diagram's nodes, links, grid and the diagram itself,
 * giving each dialog the diagram and, for nodes and links, the item to edit. Node and link dialogs
 * run between BeginAction and EndAction on the diagram; the grid and diagram dialogs do not.
 */
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Forms;
using Norritia.Flow;


namespace Norritia.DlgFlow
{
	public class DlgFlow : Component
	{
		private System.ComponentModel.Container components = null;

		public DlgFlow()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		public void NodePropertyPage(AddFlow addflow, Node node)
		{
			addflow.BeginAction(1001);
			NodePropertyPage nodepropertypage = new NodePropertyPage();
			nodepropertypage.Node = node;
			nodepropertypage.AddFlow = addflow;
			// ShowDialog blocks until the dialog closes, so EndAction runs only after editing
			// ends.
			nodepropertypage.ShowDialog();
			// A form shown modally is not disposed when it closes, so Dispose is called here.
			nodepropertypage.Dispose();
			addflow.EndAction();
		}

		public void LinkPropertyPage(AddFlow addflow, Link link)
		{
			addflow.BeginAction(1002);
			LinkPropertyPage linkpropertypage = new LinkPropertyPage();
			linkpropertypage.Link = link;
			linkpropertypage.AddFlow = addflow;
			linkpropertypage.ShowDialog();
			linkpropertypage.Dispose();
			addflow.EndAction();
		}

		public void GridPropertyPage(AddFlow addflow)
		{
			GridPropertyPage gridpropertypage = new GridPropertyPage();
			gridpropertypage.AddFlow = addflow;
			gridpropertypage.ShowDialog();
			gridpropertypage.Dispose();
		}

		public void AddFlowPropertyPage(AddFlow addflow)
		{
			AddFlowPropertyPage addflowpropertypage = new AddFlowPropertyPage();
			addflowpropertypage.AddFlow = addflow;
			addflowpropertypage.ShowDialog();
			addflowpropertypage.Dispose();
		}
	}
}
