namespace Norritia.Flow.Layout.SP
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.Drawing;
	using Norritia.Flow;
	using App.Resources;

	/// <summary>
	/// Represents a Component holding a directed graph layout algorithm based on a 
	///	Series Parallel graphs algorithm.
	/// </summary>
	/// <remarks>
	/// The layout algorithm implemented by this class allows a directed graph to be 
	/// layouted and drawn using a layered drawing. The algorithm requires that the
	/// graph to be layouted must be acyclic. 
	///
	///	For more details, see the SP component documentation.
	/// </remarks>
	[System.ComponentModel.LicenseProvider(typeof(SPFlowLicenseProvider))]
	public class SPFlow : System.ComponentModel.Component
	{

		#region Fields
		/// <summary>
		/// Default distance between two adjacent layers.
		/// </summary>
		private const float defaultLayerDist=80f;

		/// <summary>
		/// Default distance between two adjacent vertices.
		/// </summary>
		private const float defaultVertexDist=80f;

		/// <summary>
		/// Fallback licence text, checked only when the licence manager rejects the component.
		/// </summary>
		private static String licenseText;

		/// <summary>
		/// Distance between two adjacent layers.
		/// </summary>
		private float layerDist=defaultLayerDist;

		/// <summary>
		/// Distance between two adjacent vertices.
		/// </summary>
		private float vertexDist=defaultVertexDist;

		private SizeF vertexSte=new SizeF(20,20);

		private SizeF margin=new SizeF(40,40);

		/// <summary>
		/// Layout orientation.
		/// </summary>
		private Orientation orientation;

		/// <summary>
		/// List of all input vertices.
		/// </summary>
		private ArrayList layers=new ArrayList();

		/// <summary>
		/// Vertices of the current series.
		/// </summary>
		private ArrayList vertices=new ArrayList();

		/// <summary>
		/// Vertex lists of the graph series.
		/// </summary>
		private ArrayList[] layerList;

		/// <summary>
		/// Copy of the graph.
		/// </summary>
		private LayoutNode[] backup;

		/// <summary>
		/// Number of series in input graph.
		/// </summary>
		private int searyCount;

		/// <summary>
		/// Number of vertices already assigned to a series.
		/// </summary>
		private int currentSary;

		/// <summary>
		/// Post-order counter of the cycle check.
		/// </summary>
		private int currentCount;

		/// <summary>
		/// Horizontal space between two series.
		/// </summary>
		private float layerShift=40;

		/// <summary>
		/// Current drawing type.
		/// </summary>
		private DrawingStyle drawingType;

		/// <summary>
		/// Temporary variable.
		/// </summary>
		private NodeLabel spf;

		internal bool licensed=false;

		/// <summary>
		/// Illustrates drawing result.
		/// </summary>
		private RectangleF drawingResult=RectangleF.Empty;

		/// <summary>
		/// Size of the total drawing.
		/// </summary>
		private SizeF lastMargin=SizeF.Empty;

		private System.ComponentModel.Container components;

		internal System.ComponentModel.License license;
		#endregion

		#region Constructors

		static SPFlow()
		{
		}

		/// <summary>
		/// Creates a new SP layouting component.
		/// </summary>
		public SPFlow()
		{
			// This call is required by the Windows.Forms Component Designer.
			InitializeComponent();
			
			// If validation throws, the component still works; it is just marked unlicensed unless
			// the fallback text passes the provider's check.
			try
			{
				this.license=System.ComponentModel.LicenseManager.Validate(
					typeof(SPFlow), this);
				licensed=true;
			}
			catch
			{
				if(licenseText!=null)
					licensed=SPFlowLicenseProvider.IsLicenseValid(licenseText);
				else
					licensed=false;
			}
		}

		/// <summary>
		/// Shows the reminder only when the tick count is divisible by seven, so an unlicensed
		/// Layout call sees it on roughly one call in seven.
		/// </summary>
		private void RemindLicense()
		{
			if(!licensed)
				if(System.DateTime.Now.Ticks%7==0)
				{
					AboutForm dialog=new AboutForm(this);
					DialogResult result=dialog.ShowDialog();
				}
		}
		#endregion

		#region Methods
		
		/// <summary>
		/// Releases the licence obtained in the constructor before the base component disposes.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (license != null)
			{
				license.Dispose();
				license = null;
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Returns/sets the direction of the drawing.
		/// </summary>
		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.DefaultValue(SP.Orientation.North)]
		[System.ComponentModel.Description("Returns/sets the layout orientation.")]
		public Orientation Orientation
		{
			get{return orientation;}
			set{orientation=value;}
		}

		/// <summary>
		/// Returns/sets the drawing style.
		/// </summary>
		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.DefaultValue(SP.DrawingStyle.BusOrthogonalDrawing)]
		[System.ComponentModel.Description(
			 "Returns/sets the  Series Parallel  drawing style.")]
		public DrawingStyle DrawingStyle
		{
			get{return drawingType;}
			set{drawingType=value;}
		}

		/// <summary>
		/// Returns or sets the distance between two adjacent layers.
		/// </summary>
		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.DefaultValue(80f)]
		[System.ComponentModel.Description(
			"Returns or sets the distance between two adjacent layers.")]
		public float LayerDistance
		{
			get{return layerDist;}
			set
			{
				// Zero is rejected here, whereas the size setters below accept zero and reject
				// only negative values.
				if(value<=0)
					throw new SPFlowException(LocalizedStrings.LayerDistanceMustBePositive);
				layerDist=value;
			}
		}


		/// <summary>
		/// Returns or sets the distance between two adjacent vertices.
		/// </summary>
		[System.ComponentModel.Category("Parameters")]
		[System.ComponentModel.DefaultValue(80f)]
		[System.ComponentModel.Description(
			"Returns or sets the distance between two adjacent vertices.")]
		public float VertexDistance
		{
			get{return vertexDist;}
			set
			{
				if(value<=0)
					throw new SPFlowException(LocalizedStrings.VertexDistanceMustBePositive);
				vertexDist=value;
			}
		}

		/// <summary>
		/// Returns/sets the default vertex size.
		/// </summary>
		/// <remarks>
		/// The algorithm uses these values to determine the shift between two
		/// adjacent vertices. The default is 20x20. Node sizes must not be
		/// negative.
		/// </remarks>
		[System.ComponentModel.Description(
			"Returns/sets the horizontal and vertical vertex size.")]
		public SizeF VertexSize
		{
			get{return vertexSte;}
			set
			{
				if(value.Width<0||value.Height<0)
					throw new SPFlowException(LocalizedStrings.NodeSizeMustBePositive);
				vertexSte=value;
			}
		}

		/// <summary>
		/// Returns/sets the horizontal and vertical margin size.
		/// </summary>
		/// <remarks>
		/// By default, the margin size is 40x40.
		/// </remarks>
		[System.ComponentModel.Description(
			"Returns/sets the horizontal and vertical margin size.")]
		public SizeF MarginSize
		{
			get{return margin;}
			set
			{
				if(value.Width<0||value.Height<0)
					throw new SPFlowException(LocalizedStrings.MarginSizeMustBePositive);
				margin=value;
			}
		}

		#endregion

		#region Layout method

		/// <summary>
		/// Performs a layout of a directed graph.
		/// </summary>
		public void Layout(AddFlow addflow)
		{
			RemindLicense();
			Layout2(addflow);
		}

		/// <summary>
		/// Order matters: the internal graph must exist before the cycle check, and series can only
		/// be computed on an acyclic graph. On failure the graph is cleared so a later call starts
		/// empty.
		/// </summary>
		private void Layout2(AddFlow fw)
		{
			// Adds nodes and links.

			AddNodesAndLinks(fw);

			// Checks for a cyclic directed graph.

			if(IsCyclic())
			{
				ClearGraph();
				throw new SPFlowException(LocalizedStrings.Acyclic);	
			}

			// Computes series.

			ComputeSeries();

			// Each series is placed to the right of the previous one, so the running offset
			// restarts at zero for every layout.
			lastMargin=SizeF.Empty;

			// Lanches layout procedure.

			for(int i=0;i<searyCount;i++)
			{
				// Every series is laid out on its own vertex list, one connected component at a
				// time.
				vertices=layerList[i];

				// Series Parallel.
				LayoutSP();
			}

			// Updates Addflow .
			UpdateAddFlow(fw);
		}

		/// <summary>
		/// Reduction removes vertices and links, so the graph is backed up first and restored
		/// before positions and routes are read.
		/// </summary>
		private void LayoutSP()
		{
			// Makes a backup of the graph.
			BackupGraph();

			// Performs a layout using SP algorithm.

			spf=new NodeLabel(layerDist,vertexDist,vertexSte);

			// If no solution was found.
			if(!ReduceSeries())
			{
				ClearGraph();
				throw new SPFlowException(LocalizedStrings.SP);
			}

			RestoreGraph();

			spf.dh();

			// Computes arcs route.

			if(drawingType!=DrawingStyle.VisibilityDrawing)
				RouteArcs();

			// Shifts vertices.

			RectangleF view=RectangleF.Empty;

			// The bounding box of the series is collected so that its left and top edges can be
			// moved to the running offset.
			foreach(LayoutNode node in vertices)
			{
				RectangleF rect=new RectangleF(node.Position.X-node.NodeSize.Width/2,
					node.Position.Y-node.NodeSize.Height/2,node.NodeSize.Width,
					node.NodeSize.Height);
				if(view.IsEmpty)
					view=rect;
				else
					view=RectangleF.Union(view,rect);
			}

			// Moves nodes and their routed link points by the same amount, keeping routes attached
			// to their nodes.
			foreach(LayoutNode node in vertices)
			{
				node.Position.X+=lastMargin.Width-view.Left;
				node.Position.Y+=lastMargin.Height-view.Top;

				foreach(LayoutLink link in node.OutboundList)
				{
					for(int i=0;i<link.Points.Count;i++)
					{
						PointF point=(PointF)link.Points[i];
						point.X+=lastMargin.Width-view.Left;
						point.Y+=lastMargin.Height-view.Top;
						link.Points[i]=point;
					}
				}
			}

			// Updates current margin.
			lastMargin.Width+=layerShift+view.Width;
		}

		/// <summary>
		/// Returns true once the series has been reduced to a two-vertex graph, or is a lone vertex,
		/// and false if a pass removes nothing or the vertices run out.
		/// </summary>
		private bool ReduceSeries()
		{
			// A lone vertex is a series of its own, one vertex in size.
			if(vertices.Count==1)
			{
				((LayoutNode)vertices[0]).NodeSize=vertexSte;
				return true;
			}

			// Adds links constraint.
			foreach(LayoutNode node in vertices)
				foreach(LayoutLink link in node.OutboundList)
				{
					LinkPath path=spf.de(link);
				}

			if(IsReduced())
				return true;

			// Dispatches vertices in layers.
			while(vertices.Count>2)
			{
				bool pu=false;

				for(int i=0;i<vertices.Count;i++)
				{
					LayoutNode node=(LayoutNode)vertices[i];

					// If this vertex can be reduced, it is removed.
					if(node.ej())
					{

						// Updates sery removal status.
						pu=true;
						// A vertex reduced here is taken to have exactly one inbound and one
						// outbound link; only the first of each is used.
						LayoutLink prev=(LayoutLink)node.InboundList[0];
						LayoutLink next=(LayoutLink)node.OutboundList[0];

						// Connects predecessor and successor.
						LayoutLink link=FindLink(prev.Source,next.Target);

						// If the replace link does not exist.
						if(link==null)
						{
							link=CreateLink(prev.Source,next.Target,null);
							LinkPath path=spf.df(prev,next,link);
						}
						else
						{
							spf.dg(prev,next,link);
						}

						// Removes node and links from graph.
						RemoveNode(node);
					}
				}
				// If series was not reduced.
				if(!pu)
					return false;

				if(IsReduced())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Reduced means exactly two vertices remain and at least one of them has a single outbound
		/// link.
		/// </summary>
		private bool IsReduced()
		{
			if(vertices.Count==2)
			{
				LayoutNode prev=(LayoutNode)vertices[0];
				LayoutNode next=(LayoutNode)vertices[1];

				if(prev.OutboundList.Count==1||next.OutboundList.Count==1)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Every link must already hold at least two points. Each route leaves its source straight
		/// down by half a vertex height plus a quarter of the layer distance, and enters its target
		/// the same way. With a 20x20 vertex and a layer distance of 80, a source at Y=0 gives
		/// points at Y=10 and Y=30.
		/// </summary>
		private void RouteArcs()
		{
			// Initializes margin values.
			foreach(LayoutNode node in vertices)
			{
				node.NodeSize=vertexSte;
			}

			// Computes the routing.
			foreach(LayoutNode node in vertices)
			{
				foreach(LayoutLink link in node.OutboundList)
				{
					float space=vertexSte.Height/2;
					float up=layerDist/4;
					LayoutNode succ=link.Target;
					PointF point1=new PointF(node.Position.X,node.Position.Y+space);
					PointF point2=new PointF(node.Position.X,node.Position.Y+space+up);
					PointF point3=(PointF)link.Points[0];
					PointF point4=(PointF)link.Points[1];
					PointF point5=new PointF(succ.Position.X,succ.Position.Y-space-up);
					PointF point6=new PointF(succ.Position.X,succ.Position.Y-space);
					point3.Y=point2.Y;
					point4.Y=point5.Y;

					// Makes path.
					link.Points.Clear();
					// The two end points are always kept; the middle points are added only where
					// the path turns.
					int id=link.Points.Add(point1);

					if(!AreCollinear(point1,point2,point3))
						link.Points.Add(point2);

					if(!AreCollinear(point2,point3,point4))
						link.Points.Add(point3);

					if(!AreCollinear(point3,point4,point5))
						link.Points.Add(point4);

					if(!AreCollinear(point4,point5,point6))
						link.Points.Add(point5);

					link.Points.Add(point6);
				}
			}
		}
		/// <summary>
		/// Only detects points on a shared vertical or horizontal line, which is all the orthogonal
		/// routes need.
		/// </summary>
		internal static bool AreCollinear(PointF p1,PointF p2,PointF p3)
		{
			if(p3.X==p2.X)
				if(p2.X==p1.X)
					return true;

			if(p3.Y==p2.Y)
				if(p2.Y==p1.Y)
					return true;

			return false;
		}
		/// <summary>
		/// Inbound receives a copy of the outbound list and Outbound a copy of the inbound list;
		/// RestoreGraph swaps them back, so the two methods must stay paired.
		/// </summary>
		private void BackupGraph()
		{
			// Backups nodes' arcs.
			backup=new LayoutNode[vertices.Count];
			vertices.CopyTo(backup);

			foreach(LayoutNode node in vertices)
			{
				node.Inbound=new LayoutLink[node.OutboundList.Count];
				node.Outbound=new LayoutLink[node.InboundList.Count];

				node.OutboundList.CopyTo(node.Inbound);
				node.InboundList.CopyTo(node.Outbound);
			}
		}

		private void RestoreGraph()
		{
			// Restores backup.
			vertices=new ArrayList(backup);

			foreach(LayoutNode node in vertices)
			{
				node.OutboundList=new ArrayList(node.Inbound);
				node.InboundList=new ArrayList(node.Outbound);
			}
		}

		/// <summary>
		/// Builds the internal graph from the logical nodes and links of
		/// the AddFlow control.
		/// </summary>
		private void AddNodesAndLinks(AddFlow fw)
		{
			// Parse vertices for adding.
			foreach(Node node in fw.Nodes)
			{
				// While links are built, each logical node's Tag holds its layout node; the
				// original tag is kept and put back afterwards.
				if(node.Logical)
					CreateNode(node);
			}

			// Parse links for adding.
			foreach(Node node in fw.Nodes)
			{
				// Connects predecessors and successors.
				if(node.Logical)
					foreach(Link link in node.OutLinks)
					{
						// Self links and links touching non-logical nodes are not part of the
						// layout graph.
						if(link.Logical)
							// Eliminates easy tests.
							if(link.Org!=link.Dst)
								if(link.Org.Logical)
									if(link.Dst.Logical)
									{

										LayoutNode org=(LayoutNode)link.Org.Tag;
										LayoutNode dst=(LayoutNode)link.Dst.Tag;
										CreateLink(org,dst,link);
									}
					}
			}

			// Restores original tags.
			foreach(LayoutNode node in layers)
			{
				// Must run after every link is created, because link creation reads the layout
				// node from the tag.
				node.Node.Tag=node.Tag;
			}
		}
		
		/// <summary>
		/// Converts layout coordinates into control coordinates: shifts to the origin of the whole
		/// drawing, applies the orientation, and adds the margin.
		/// </summary>
		private void UpdateAddFlow(AddFlow fw)
		{
			fw.BeginUpdate();

			// Gets the dimension of the whole drawing.
			RectangleF view=GetDrawingBounds();

			// Parse nodes.
			foreach(LayoutNode node in layers)
			{
				PointF location=node.Position;
				// Position then holds the previous location, so self links can be moved by the
				// same amount as their node.
				node.Position=new PointF(node.Node.Location.X,node.Node.Location.Y);

				location.X-=view.Left;
				location.Y-=view.Top;

				// North keeps the coordinates. South mirrors both axes: in a 300x200 drawing,
				// (50,20) becomes (250,180). West and East turn the drawing a quarter turn and
				// swap each node's width and height.
				switch(orientation)
				{
					case(Orientation.West):
						float tmp=location.X;
						location.X=location.Y;
						location.Y=view.Width-tmp;

						// Swaps width and height.
						tmp=node.NodeSize.Width;
						node.NodeSize.Width=node.NodeSize.Height;
						node.NodeSize.Height=tmp;
						break;
					case(Orientation.South):
						location.X=view.Width-location.X;
						location.Y=view.Height-location.Y;
						break;
					case(Orientation.East):
						tmp=location.X;
						location.X=view.Height-location.Y;
						location.Y=tmp;

						// Swaps width and height.
						tmp=node.NodeSize.Width;
						node.NodeSize.Width=node.NodeSize.Height;
						node.NodeSize.Height=tmp;
						break;
					default:
						break;
				}

				// Centers the nodes.
				location.X-=node.NodeSize.Width/2;
				location.Y-=node.NodeSize.Height/2;

				location.X+=margin.Width;
				location.Y+=margin.Height;


				// Updates node location.
				node.Node.Rect=new RectangleF(new PointF(location.X,location.Y),node.NodeSize);
			}

			// Parse links.
			foreach(LayoutNode node in layers)
			{
				foreach(Link link in node.Node.OutLinks)
				{
					if(link.Logical)
						if(link.Dst.Logical)
							if(link.Org!=link.Dst)
							{
								link.Line.Style=LineStyle.Polyline;

								// Clears arc.
								if(link.Points.Count>2)
									link.Points.Clear();

								if(drawingType==DrawingStyle.VisibilityDrawing)
								{
									link.AdjustOrg=true;
									link.AdjustDst=true;
								}
								else
								{
									link.AdjustOrg=false;
									link.AdjustDst=false;
								}
							}
							else
							{
								// Self link: moves its points with the node.
								float deltaX=node.Node.Location.X-node.Position.X;
								float deltaY=node.Node.Location.Y-node.Position.Y;

								// Shifts first point.
								if(link.AdjustOrg)
								{
									PointF tmp2=link.Points[0];
									PointF tmp=new PointF(tmp2.X+deltaX,link.Points[0].Y+deltaY);
									link.Points[0]=tmp;
								}

								// Shifts all points.
								for(int counter=1;counter<link.Points.Count-1;counter++)
								{
									PointF tmp2=link.Points[counter];
									PointF tmp=new PointF(tmp2.X+deltaX,link.Points[counter].Y+deltaY);
									link.Points[counter]=tmp;
								}

								// Shifts last point.
								if(link.AdjustDst)
								{
									PointF tmp2=link.Points[link.Points.Count-1];
									PointF tmp=new PointF(tmp2.X+deltaX,link.Points[link.Points.Count-1].Y+deltaY);
									link.Points[link.Points.Count-1]=tmp;
								}
							}
				}
			}

			// Only the bends are appended to the control's links; the end points are replaced only
			// in visibility drawing, where the control adjusts both ends itself.
			if(drawingType!=DrawingStyle.StraightLine)
			{
				foreach(LayoutNode node in layers)
				{
					foreach(LayoutLink arc in node.OutboundList)
					{
						if(arc.Points.Count>0)
						{
							Link link=arc.Link;

							// Stores arc path.
							for(int counter=0;counter<arc.Points.Count;counter++)
							{
								PointF point=(PointF)arc.Points[counter];

								// Works with absolute origin.
								point.X-=view.Left;
								point.Y-=view.Top;

								switch(orientation)
								{
									case(Orientation.West):
										float tmp=point.X;
										point.X=point.Y;
										point.Y=view.Width-tmp;
										break;
									case(Orientation.South):
										point.X=view.Width-point.X;
										point.Y=view.Height-point.Y;
										break;
									case(Orientation.East):
										tmp=point.X;
										point.X=view.Height-point.Y;
										point.Y=tmp;
										break;
									default:
										break;
								}

								point.X+=margin.Width;
								point.Y+=margin.Height;

								// Source point.
								if(counter==0)
								{
									if(drawingType==DrawingStyle.VisibilityDrawing)
										link.Points[0]=point;
								}
								// Destination point.
								else if(counter==arc.Points.Count-1)
								{
									if(drawingType==DrawingStyle.VisibilityDrawing)
										link.Points[link.Points.Count-1]=point;
								}
								else
									link.Points.Add(point);
							}
						}
					}
				}
			}

			layers.Clear();
			fw.EndUpdate();
		}

		/// <summary>
		/// Covers the node rectangles and grows to include any routed link points outside them.
		/// </summary>
		private RectangleF GetDrawingBounds()
		{
			// Gets the rectangle containing all vertices.
			RectangleF view=RectangleF.Empty;

			// Parse nodes.
			foreach(LayoutNode node in layers)
			{
				RectangleF rect=new RectangleF(
					node.Position.X-node.NodeSize.Width/2,
					node.Position.Y-node.NodeSize.Height/2,
					node.NodeSize.Width,
					node.NodeSize.Height);

				if(view.IsEmpty)
					view=rect;
				else
					view=RectangleF.Union(view,rect);
			}

			// Parse links.
			foreach(LayoutNode node in layers)
			{
				foreach(LayoutLink link in node.OutboundList)
				{
					foreach(PointF point in link.Points)
					{
						if(point.X<view.Left)
						{
							view.Width+=view.Left-point.X;
							view.X=point.X;
						}
						else if(point.X>view.Right)
						{
							view.Width+=point.X-view.Right;
						}

						if(point.Y<view.Top)
						{
							view.Height+=view.Top-point.Y;
							view.Y=point.Y;
						}
						else if(point.Y>view.Bottom)
						{
							view.Height+=point.Y-view.Bottom;
						}
					}
				}
			}
			return view;
		}

		#endregion

		#region Utilities
		private LayoutNode CreateNode(Node node)
		{
			LayoutNode n=new LayoutNode();
			n.Node=node;

			// Stores original data.
			if(node!=null)
			{
				n.Tag=node.Tag;
				node.Tag=n;
			}

			// Every created node is added to layers, which later drives tag restoring, bounds and
			// updates.
			int oldCount=layers.Add(n);
			return n;
		}

		private LayoutLink CreateLink(LayoutNode org,LayoutNode dst,Link data)
		{
			// Eliminates easy tests.
			if(org==null||dst==null)
				return null;
			// Self links and duplicate links are refused, so at most one link runs between any
			// ordered pair of nodes.
			if(org==dst)
				return null;

			// Checks if link does not already exit.
			if(FindLink(org,dst)!=null)
				return null;

			LayoutLink l=new LayoutLink();
			l.Source=org;
			l.Target=dst;
			l.Link=data;
			org.OutboundList.Add(l);
			int oldCount=dst.InboundList.Add(l);

			return l;
		}

		private void RemoveNode(LayoutNode node)
		{
			// Runs backwards because RemoveLink removes the entry from the list being indexed.
			for(int counter=node.OutboundList.Count-1;counter>=0;counter--)
			{
				LayoutLink arc=(LayoutLink)node.OutboundList[counter];
				RemoveLink(arc);
			}

			for(int counter=node.InboundList.Count-1;counter>=0;counter--)
			{
				LayoutLink arc=(LayoutLink)node.InboundList[counter];
				RemoveLink(arc);
			}

			// Removes node from graph.
			vertices.Remove(node);
		}

		private void RemoveLink(LayoutLink link)
		{
			link.Source.OutboundList.Remove(link);
			link.Target.InboundList.Remove(link);
		}

		private void ClearGraph()
		{
			foreach(LayoutNode node in layers)
			{
				node.InboundList.Clear();
				node.OutboundList.Clear();
			}
			layers.Clear();
		}

		private LayoutLink FindLink(LayoutNode org,LayoutNode dst)
		{
			foreach(LayoutLink link in org.OutboundList)
			{
				if(link.Target==dst)
				{
					return link;
				}
			}
			return null;
		}
		#endregion

		#region Sseies parallel algorithms
		/// <summary>
		/// Checks whether the graph is cyclic. Returns true if it is.
		/// </summary>
		private bool IsCyclic()
		{
			// Stores result.
			bool result=false;

			currentCount=0;

			// First, numbers the nodes in post order.
			foreach(LayoutNode source in layers)
			{
				if(source.IsMarked==false)
				{
					NumberNodes(source);
				}
			}

			// Then, looks for a link leading to a node numbered later.
			foreach(LayoutNode node in layers)
			{
				foreach(LayoutLink link in node.OutboundList)
				{
					if(link.Target.Row>link.Source.Row)
					{
						result=true;
						break;
					}
				}
				if(result)
					break;
			}

			// Returns result value.
			return result;
		}

		private void NumberNodes(LayoutNode node)
		{
			node.IsMarked=true;
			foreach(LayoutLink arc in node.OutboundList)
			{
				// Each link is followed once; IsHidden marks links already walked.
				if(arc.Source==node)
				{
					if(arc.IsHidden==false)
					{
						arc.IsHidden=true;
						LayoutNode succ=arc.Target;
						if(succ.IsMarked==false)
							NumberNodes(succ);
					}
				}
			}
			node.Row=currentCount++;
		}

		/// <summary>
		/// Computes the series list of the input graph.
		/// </summary>
		private void ComputeSeries()
		{
			currentSary=0;
			searyCount=0;

			// Ends when every node has been assigned, as currentSary counts the nodes MarkSeries
			// has marked.
			while(currentSary<layers.Count)
			{
				LayoutNode source=null;
				foreach(LayoutNode node in layers)
				{
					if(node.Column==0)
					{
						searyCount++;
						source=node;
						break;
					}
				}
				if(source!=null)
					MarkSeries(source);
			}

			BuildSeriesLists();
		}

		private void MarkSeries(LayoutNode srcNode)
		{
			srcNode.Column=searyCount;
			currentSary++;

			foreach(LayoutLink arc in srcNode.OutboundList)
			{
				LayoutNode target=arc.Target;
				if(target.Column==0)
				{
					MarkSeries(target);
				}
			}
			foreach(LayoutLink arc in srcNode.InboundList)
			{
				LayoutNode target=arc.Source;
				if(target.Column==0)
				{
					MarkSeries(target);
				}
			}
		}

		private void BuildSeriesLists()
		{
			layerList=new ArrayList[searyCount];

			// Init series.
			for(int counter=0;counter<searyCount;counter++)
				layerList[counter]=new ArrayList();

			// Adds series.
			foreach(LayoutNode node in layers)
				layerList[node.Column-1].Add(node);
		}

		#endregion
	}
}
