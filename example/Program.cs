/*
 * Builds a four-node flowchart on an AddFlow control that fills a window, then runs the window's
 * message loop until the window closes. The nodes are added to af.Nodes before the links between
 * them are made, and the control joins the form before Application.Run starts the loop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Norritia.Flow;

namespace Example
{
	/// <summary>
	/// A window holding an AddFlow control with a small diagram built through its public API.
	/// </summary>
	class Program
	{
		/// <summary>
		/// Windows Forms controls are run on a single-threaded apartment thread, which this
		/// attribute gives the main thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			AddFlow af = new AddFlow();
			af.Dock = DockStyle.Fill;

			// The numbers are x, y, width and height, so Start spans from (30,30) to (130,80).
			Node start = new Node(30, 30, 100, 50, "Start", af.DefNode);
			start.Shape = new Shape(ShapeStyle.Termination, ShapeOrientation.so_0);
			start.FillColor = Color.LightGreen;
			Node check = new Node(200, 120, 120, 70, "Valid?", af.DefNode);
			check.Shape = new Shape(ShapeStyle.Decision, ShapeOrientation.so_0);
			check.FillColor = Color.LightYellow;
			Node work = new Node(400, 30, 110, 50, "Process", af.DefNode);
			work.Shape = new Shape(ShapeStyle.Rectangle, ShapeOrientation.so_0);
			work.FillColor = Color.LightBlue;
			Node end = new Node(400, 240, 100, 60, "End", af.DefNode);
			end.FillColor = Color.MistyRose;
			af.Nodes.Add(start);
			af.Nodes.Add(check);
			af.Nodes.Add(work);
			af.Nodes.Add(end);

			start.OutLinks.Add(check);
			// The second argument is the link's text; the returned link is kept so that its
			// destination arrow can be set.
			Link yes = check.OutLinks.Add(work, "yes");
			yes.ArrowDst = new Arrow(ArrowStyle.Arrow, ArrowSize.Medium, ArrowAngle.deg30, true);
			// The decision node has two outgoing links, labelled yes and no, and both branches
			// reach End.
			check.OutLinks.Add(end, "no");
			work.OutLinks.Add(end);

			Form form = new Form();
			form.Text = "Norritia Flow example";
			form.ClientSize = new Size(560, 340);
			form.Controls.Add(af);
			Application.Run(form);
		}
	}
}
