using System;
using System.ComponentModel;
using Norritia.Flow;


namespace Norritia.DlgFlow
{
	/// <summary>
	/// Edits the grid of the control: the grid shows only its properties of the Grid category.
	/// </summary>
	public class GridPropertyPage : PropertyPage
	{
		private AddFlow addflow;

		public GridPropertyPage()
		{
			Text = "Grid Properties";
		}

		public AddFlow AddFlow
		{
			get { return addflow; }
			set
			{
				addflow = value;
				propertyGrid.SelectedObject = new GridProperties(value);
			}
		}

		/// <summary>
		/// Shows the control with its Grid properties alone, and hands their changes to the
		/// control. (The grid's BrowsableAttributes would filter them under .NET, but Mono's
		/// PropertyGrid does not apply them.)
		/// </summary>
		private class GridProperties : CustomTypeDescriptor
		{
			private AddFlow addflow;

			public GridProperties(AddFlow addflow) : base(TypeDescriptor.GetProvider(addflow).GetTypeDescriptor(addflow))
			{
				this.addflow = addflow;
			}

			public override PropertyDescriptorCollection GetProperties()
			{
				return GetProperties(null);
			}

			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				return TypeDescriptor.GetProperties(addflow, new Attribute[] { new CategoryAttribute("Grid") });
			}
		}
	}
}
