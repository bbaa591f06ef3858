using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using Norritia.Flow.Layout.Symmetric;
using System.Diagnostics.CodeAnalysis;

namespace A {

	public class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(string str) {}
	}

	partial class AboutForm : Form {
		Button okButton;

		public AboutForm(SFlow e) {
			Assembly assembly = Assembly.GetExecutingAssembly();
			string versionText = Resources2.Version + LicenseData.ch(48) + assembly.GetName().Version.ToString();

			// Read some informations from the assembly
			string copyright =  "";
			string product =  "";
			object[] attributes = assembly.GetCustomAttributes(false);
				
			for (int index = 0; index < attributes.Length; index++) {
				
				string typeName = attributes[index].GetType().ToString();

				if (typeName == LicenseData.ch(51)) {
					AssemblyCopyrightAttribute copyrightAttribute = (AssemblyCopyrightAttribute) attributes[index];
					copyright = copyrightAttribute.Copyright.ToString();
				}
				else if (typeName == LicenseData.ch(140)) {
					AssemblyProductAttribute productAttribute = (AssemblyProductAttribute) attributes[index];
					product = productAttribute.Product.ToString();
				}
				
			}
			
			// Window title
			this.Text = Resources2.About;

			// Center the window
			this.StartPosition = FormStartPosition.CenterParent;

			// Prevent resizing
			this.FormBorderStyle = FormBorderStyle.FixedDialog;

			// Remove windows buttons of the titlebar
			this.MaximizeBox = false;
			this.MinimizeBox = false;

			// Remove from the taskbar
			this.ShowInTaskbar = false;

			// Remove the system menu
			this.ControlBox = false;

			// Form label
			Label titleLabel = new Label();
			titleLabel.Parent = this;

			titleLabel.Font = new Font( LicenseData.ch(225), 14.0f);
			titleLabel.AutoSize = true;
			titleLabel.TextAlign = ContentAlignment.MiddleCenter;
			titleLabel.Text = LicenseData.ch(48) + product + LicenseData.ch(48);

			// Widget logo
			Icon icon = Resources2.SFlow;
			PictureBox logo = new PictureBox();
			logo.Parent = this;

			logo.Image = icon.ToBitmap();
			logo.SizeMode = PictureBoxSizeMode.AutoSize;

			logo.Location = new Point( titleLabel.Font.Height / 2, titleLabel.Font.Height / 2);
			titleLabel.Location = new Point( logo.Right, titleLabel.Font.Height/2);

			int width = titleLabel.Right;

			// Version label
			Label label = new Label();
			label.Parent = this;

			label.Font = new Font( LicenseData.ch(225), 8.0f);
			label.Location = new Point( 0, titleLabel.Bottom + label.Font.Height / 2);
			label.Size = new Size( width, label.Font.Height);
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = versionText;

			// Copyright label
			Label label1 = new Label();
			label1.Parent = this;

			label1.Font = new Font( LicenseData.ch(225), 8.0f);
			label1.Location = new Point( 0, label.Bottom + label1.Font.Height / 2);
			label1.Size = new Size( width, label1.Font.Height);
			label1.TextAlign = ContentAlignment.MiddleCenter;
			label1.Text = copyright;

			// Web label
			LinkLabel linkLabel = new LinkLabel();
			linkLabel.Parent = this;

			linkLabel.Font = new Font( LicenseData.ch(225), 8.0f);
			linkLabel.Location = new Point( 0, label1.Bottom + linkLabel.Font.Height / 2);
			linkLabel.Size = new Size( width, linkLabel.Font.Height);
			linkLabel.TextAlign = ContentAlignment.MiddleCenter;
			linkLabel.Text = Resources2.Web;
			linkLabel.LinkClicked+=new LinkLabelLinkClickedEventHandler(k);
			linkLabel.TabStop = false;

			// License number label
			Label label2 = new Label();
			label2.Parent = this;

			label2.Font = new Font( LicenseData.ch(225), 8.0f);
			label2.Location = new Point( 0, linkLabel.Bottom + label2.Font.Height / 2);
			label2.Size = new Size( width, label2.Font.Height);
			label2.TextAlign = ContentAlignment.MiddleCenter;
			string keyToUse = e.licensed? e.license.LicenseKey : null;
			if(keyToUse!=null)
			{
				label2.Text = Resources2.LicenseNumberLabel + keyToUse;
			}
			else
			{
				label2.ForeColor = Color.Red;
				label2.Text = Resources2.NoLicenseWarning;				
			}

			// OK button
			okButton = new Button();
			okButton.Parent = this;
			okButton.Text = LicenseData.ch(240);
			okButton.Size = new Size( 5 * okButton.Font.Height, 2 * okButton.Font.Height);
			okButton.Location = new Point( (width - okButton.Size.Width) /2, label2.Bottom + 2 * okButton.Font.Height);
			okButton.DialogResult = DialogResult.OK;

			// Keyboard
			CancelButton = okButton;
			AcceptButton = okButton;

			// Resize the window
			ClientSize = new Size( width, okButton.Bottom + okButton.Font.Height);

			// Unlicensed: disable the OK button and start a timer
			if(keyToUse==null)
			{
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 1000;	// 1s
				timer.Tick+=new EventHandler(j);
				timer.Start();
				okButton.Enabled = false;
			}

		}

	}


}



namespace Norritia.Flow.Layout.Symmetric {

	/// <summary>
	/// SFlowException class.
	/// If a fatal error occurs during layout algorithm, an exception of that type
	/// is thrown.
	/// </summary>
	public class SFlowException : System.ApplicationException {
		public SFlowException(string message) : base(message) {
		}
	}

	/// <summary> 
	/// License for SFlow
	/// </summary>
	public class SFlowLicenseProvider : System.ComponentModel.LicFileLicenseProvider {
		private string key;

		public SFlowLicenseProvider() : base () {}

		protected override bool IsKeyValid(string key, Type type) {
			this.key = key;
			if (key == null) {
				return false;
			}
			return A.LicenseValidator.di(key);
		}

		protected override string GetKey(Type type) {
			return key;
		}

		internal static bool ValidateKey(string e) {
			return A.LicenseValidator.di(e);
		}

	}


	/// <summary>
	/// <para> SFlow is a force directed layout.</para>
	/// </summary>
	[System.ComponentModel.LicenseProvider(typeof(SFlowLicenseProvider))]
	public class SFlow : System.ComponentModel.Component {

	#region Private Fields
		private const float DefaultVertexDistance = 30f;
		private const int MaxIterationCount = 1000;
		private const int IterationFactor = 3;
		private const float MaxDisplacementFactor = 1.5f;
		private const float InitialDisplacementFactor = 0.06f;
		private const float DefaultEnergyFactor = 0.055f;
		private const float DefaultAcceleration = 0.4f;
		private const float DefaultRotation = 0.9f;
		private const float DefaultSpeedReduction = 1f;
		private const float DefaultGravity = 0.01f;
		private const float DefaultJitter = 0.005f;
		private const float DefaultDisplacementSpeed = 1f;

		private System.Drawing.SizeF marginSize = new System.Drawing.SizeF(40,40);
		private bool animation = false;
		private bool unmoveableNodesAccepted = false;
		private bool randomStart = true;
		private bool sendStepEvent = false;
		private float vertexDistance = DefaultVertexDistance; //default distance between vertices
		private System.Drawing.RectangleF bounds = System.Drawing.RectangleF.Empty;
		private A.LayoutNode[] layoutNodes = null;
		private A.NodeGroup[] groups = null;
		private A.NodeGroup currentGroup = null;
		private int processedCount;	// counts processed vertices.
		private int groupCount;	// counts layout groups
		private int groupSize;	// Vertex number per layout group
		private int[] order = null;
		private System.Random random = null;
		//*************************
		// Magnetic effect
		//*************************
		private float groupOffset;	// layout position.
		private float squaredDistance;	// Squared nodes distance
		private float displacementSpeed;	// Displacement speed
		private float accelerationFactor;
		private float rotationFactor;
		private float speedReduction;	// Speed reduction
		private float gravityFactor;
		private float jitterFactor;	// Small random displacement
		private float maxDisplacement;	// Maximum displacement
		private float initialDisplacement;	// Init displacement
		private float energyThreshold;	// Total kinematic energy threshold

		private float energyFactor;
		private float totalEnergy;	// Total kinematic energy
		private int maxIterations;	// Iteration maximum number
		private System.Drawing.PointF positionSum;
		private AddFlow addFlow = null;
		internal bool licensed = false;
		private static string licenseKey = null;
		#endregion Private Fields

		#region Public Properties

		#region VertexDistance

		/// <summary>
		/// Returns/sets the distance between two vertices.
		/// </summary>
		[
		System.ComponentModel.DefaultValue(30.0f),
		System.ComponentModel.Description( "Returns or sets the distance between two vertices."),
		System.ComponentModel.Category("Parameters")
		]
		public float VertexDistance {
			get { return vertexDistance; }
			set {
				if (value <= 0.0f) {
					throw new SFlowException(A.Resources2.DistanceMustBePositive);
				}
				vertexDistance = value;
			}
		}

		#endregion VertexDistance

		#region UnmoveableNodesAccepted
		[
		System.ComponentModel.DefaultValue(false),
		System.ComponentModel.Category( "Parameters"),
		System.ComponentModel.Description("Determines whether the layout takes account of the XMoveable and YMoveable properties of the nodes.")
		]
		public bool UnmoveableNodesAccepted {
			get { return unmoveableNodesAccepted; }
			set { unmoveableNodesAccepted = value; }
		}
		#endregion UnmoveableNodesAccepted
		
		#region RandomStart

		[
		System.ComponentModel.DefaultValue(true),
		System.ComponentModel.Description("Determines whether the nodes are placed randomly at the beginning of the layout."),
		System.ComponentModel.Category( "Parameters")
		]
		public bool RandomStart {
			get { return randomStart; }
			set { randomStart = value; }
		}

		#endregion Random Placement

		#region Animation

		[
		System.ComponentModel.DefaultValue(false),
		System.ComponentModel.Category( "Parameters"),
		System.ComponentModel.Description("Determines whether the animation mode is set or not.")
		]
		public bool Animation {
			get { return animation; }
			set { animation = value; }
		}

		#endregion Animation
		
		#region SendStepEvent
		[
		System.ComponentModel.DefaultValue(false),
		System.ComponentModel.Description( "Determines whether the Step event is fired at each step.")
		]
		public bool SendStepEvent {
			get { return sendStepEvent; }
			set { sendStepEvent = value; }
		}
		#endregion
		
		#region MarginSize
		
		[
		System.ComponentModel.Description("Returns/sets the horizontal and vertical margin size.")
		]
		public System.Drawing.SizeF MarginSize {
			get { return this.marginSize; }
			set { 
				if (value.Width < 0.0f || value.Height < 0.0f) {
					throw new SFlowException(A.Resources2.MarginSizeMustBePositive);
				}
				this.marginSize = value;
			}
		}
		#endregion Public Properties


		#endregion
		
		#region Public Methods
		public void Layout (AddFlow addflow) {
			ShowAboutIfUnlicensed();
			DoLayout(addflow);
		}
		#endregion

		#region Events
		public delegate void StepEventHandler(object sender, StepEventArgs e);
		public event StepEventHandler Step;

		/// <summary>
		/// Raises the <see cref="Step"/> event
		/// </summary>
		/// <param name="e">
		/// A <see cref="StepEventArgs"/> that contains event data.
		/// </param>
		protected virtual void OnStep(StepEventArgs e) {
			if (Step != null)
				Step(this, e);
		}
		#endregion

		private void DoLayout(AddFlow e) {
			this.CreateLayoutNodes(e);
			this.ComputeLayout(e);
			this.ApplyLayout(e);
	}

		private void CreateLayoutNodes(AddFlow addflow) {
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			int index = 0;
			foreach (Node node in addflow.Nodes) {
				if (node.Logical) {
					list.Add(CreateLayoutNode(node, index));
					index++;
				}
			}
			layoutNodes = (A.LayoutNode[])list.ToArray(typeof(A.LayoutNode));

			foreach (Node node in addflow.Nodes) {
				if (node.Logical) {
					System.Collections.ArrayList neighbors = new System.Collections.ArrayList();
					foreach (Link link in node.Links) {
						if (link.Logical && link.Org != link.Dst) {
							Node linkedNode = node.GetLinkedNode(link);
							if (linkedNode.Logical) {
								neighbors.Add((A.LayoutNode)linkedNode.Tag);
							}
						}
					}
					A.LayoutNode layoutNode = (A.LayoutNode)node.Tag;
					layoutNode.neighbors = (A.LayoutNode[])neighbors.ToArray(typeof(A.LayoutNode));
					layoutNode.linkCount = layoutNode.neighbors.Length;
				}
			}
		}

		private void ApplyLayout(AddFlow addflow) {
			addflow.BeginUpdate();
			foreach (A.LayoutNode layoutNode in layoutNodes) {
				PointF center = layoutNode.position;
				layoutNode.position = new PointF(layoutNode.graphNode.Location.X, layoutNode.graphNode.Location.Y);
				layoutNode.graphNode.Location = new PointF(center.X - layoutNode.size.Width / 2f, center.Y - layoutNode.size.Height / 2f);
				layoutNode.graphNode.Tag = layoutNode.originalTag;
			}

			foreach (A.LayoutNode layoutNode in layoutNodes) {
				foreach (Link link in layoutNode.graphNode.OutLinks) {
					if (link.Logical && link.Dst.Logical) {
						if (link.Org != link.Dst) {
							link.Line.Style = LineStyle.Polyline;
							if (link.Points.Count > 2) {
								link.Points.Clear();
							}
							link.AdjustOrg = false;
							link.AdjustDst = false;
						} else {
							// Self link: move its points with the node
							float dx = layoutNode.graphNode.Location.X - layoutNode.position.X;
							float dy = layoutNode.graphNode.Location.Y - layoutNode.position.Y;
							if (link.AdjustOrg) {
								link.Points[0] = new PointF(link.Points[0].X + dx, link.Points[0].Y + dy);
							}
							for (int k = 1; k < link.Points.Count - 1; k++) {
								link.Points[k] = new PointF(link.Points[k].X + dx, link.Points[k].Y + dy);
							}
							if (link.AdjustDst) {
								int last = link.Points.Count - 1;
								link.Points[last] = new PointF(link.Points[last].X + dx, link.Points[last].Y + dy);
							}
						}
					}
				}
			}
			addflow.EndUpdate();
		}

		private A.LayoutNode CreateLayoutNode(Node node, int index) {
			A.LayoutNode layoutNode = new A.LayoutNode();
			layoutNode.graphNode = node;
			layoutNode.index = index;
			layoutNode.originalTag = node.Tag;
			node.Tag = layoutNode;
			layoutNode.position = node.Location;
			layoutNode.size = node.Size;
			layoutNode.lastForce = PointF.Empty;
			layoutNode.rotation = 0f;
			layoutNode.mass = 0f;
			layoutNode.speed = 0f;
			layoutNode.groupId = 0;
			layoutNode.linkCount = 0;
			layoutNode.canMoveX = node.XMoveable;
			layoutNode.canMoveY = node.YMoveable;
			return layoutNode;
		}

		// Splits the vertices into connected groups
		private void FindGroups() {
			processedCount = 0;
			groupCount = 0;
			while (processedCount < layoutNodes.Length) {
				A.LayoutNode start = null;
				foreach (A.LayoutNode layoutNode in layoutNodes) {
					if (layoutNode.groupId == 0) {
						groupCount++;
						start = layoutNode;
						break;
					}
				}
				if (start != null) {
					MarkGroup(start);
				}
			}
		}

		private void MarkGroup(A.LayoutNode layoutNode) {
			layoutNode.groupId = groupCount;
			processedCount++;
			foreach (A.LayoutNode neighbor in layoutNode.neighbors) {
				if (neighbor.groupId == 0) {
					MarkGroup(neighbor);
				}
			}
		}

		private void ComputeLayout(AddFlow addflow) {
			FindGroups();
			groups = new A.NodeGroup[groupCount];
			for (int i = 0; i < groupCount; i++) {
				groups[i] = new A.NodeGroup();
			}
			foreach (A.LayoutNode layoutNode in layoutNodes) {
				groups[layoutNode.groupId - 1].pendingNodes.Add(layoutNode);
			}
			foreach (A.NodeGroup group in groups) {
				group.nodes = (A.LayoutNode[])group.pendingNodes.ToArray(typeof(A.LayoutNode));
				group.pendingNodes.Clear();
			}

			random = new System.Random();
			if (randomStart) {
				PlaceRandomly();
			}

			squaredDistance = vertexDistance * vertexDistance;
			addFlow = addflow;
			displacementSpeed = DefaultDisplacementSpeed;
			accelerationFactor = DefaultAcceleration;
			rotationFactor = DefaultRotation;
			speedReduction = DefaultSpeedReduction;
			gravityFactor = DefaultGravity;
			jitterFactor = DefaultJitter;
			maxDisplacement = MaxDisplacementFactor * vertexDistance;
			initialDisplacement = InitialDisplacementFactor * vertexDistance;
			energyFactor = DefaultEnergyFactor;
			groupOffset = 0f;

			foreach (A.NodeGroup group in groups) {
				currentGroup = group;
				groupSize = currentGroup.nodes.Length;
				InitGroup();
				Iterate();
				PlaceGroup();
				groupOffset += marginSize.Width + bounds.Width;
			}
		}

		private void PlaceRandomly() {
			int extent = (int)(vertexDistance * System.Math.Sqrt(layoutNodes.Length));
			foreach (A.LayoutNode layoutNode in layoutNodes) {
				if (!unmoveableNodesAccepted || layoutNode.canMoveX) {
					layoutNode.position.X = random.Next() % (extent + 1) + extent / 2;
				}
				if (!unmoveableNodesAccepted || layoutNode.canMoveY) {
					layoutNode.position.Y = random.Next() % (extent + 1) + extent / 2;
				}
			}
		}

		private void InitGroup() {
			energyThreshold = energyFactor * energyFactor * squaredDistance * groupSize;
			maxIterations = System.Math.Min(IterationFactor * groupSize * groupSize, MaxIterationCount);
			totalEnergy = 0f;
			positionSum = PointF.Empty;
			foreach (A.LayoutNode layoutNode in currentGroup.nodes) {
				layoutNode.mass = 1f + layoutNode.linkCount / 3f;
				layoutNode.speed = initialDisplacement;
				totalEnergy += layoutNode.speed * layoutNode.speed;
				positionSum.X += layoutNode.position.X;
				positionSum.Y += layoutNode.position.Y;
			}
			order = new int[groupSize];
			for (int i = 0; i < groupSize; i++) {
				order[i] = i;
			}
		}

		private void PlaceGroup() {
			ComputeBounds();
			TranslateGroup();
		}

		private void Iterate() {
			if (groupSize <= 1) {
				return;
			}
			for (int iteration = 0; iteration < maxIterations; iteration++) {
				if (totalEnergy < energyThreshold) {
					return;
				}
				DoStep();
				if (animation) {
					Animate();
				}
				if (sendStepEvent) {
					StepEventArgs args = new StepEventArgs(iteration);
					OnStep(args);
					if (args.Cancel.Cancel) {
						return;
					}
				}
			}
		}

		private void DoStep() {
			for (int i = 0; i < groupSize; i++) {
				A.LayoutNode layoutNode = PickNode(i);
				PointF force = ComputeForce(layoutNode);
				MoveNode(layoutNode, force);
			}
		}

		private void MoveNode(A.LayoutNode layoutNode, PointF force) {
			float speed = layoutNode.speed;
			if (speed != 0f) {
				totalEnergy -= speed * speed;
				float dot = force.X * layoutNode.lastForce.X + force.Y * layoutNode.lastForce.Y;
				float cross = force.X * layoutNode.lastForce.Y - force.Y * layoutNode.lastForce.X;
				if (System.Math.Abs(dot) > 0.5f) {
					speed += accelerationFactor * dot;
					speed = System.Math.Min(speed, maxDisplacement);
				} else {
					layoutNode.rotation += rotationFactor * cross / speed;
					speed -= speed * speedReduction * System.Math.Abs(layoutNode.rotation) / groupSize;
					speed = System.Math.Max(speed, 2f);
				}
				layoutNode.speed = speed;
				totalEnergy += speed * speed;
			}

			PointF move = PointF.Empty;
			move.X = force.X * displacementSpeed * speed;
			move.Y = force.Y * displacementSpeed * speed;
			if (!unmoveableNodesAccepted || layoutNode.canMoveX) {
				layoutNode.position.X += move.X;
				positionSum.X += move.X;
			}
			if (!unmoveableNodesAccepted || layoutNode.canMoveY) {
				layoutNode.position.Y += move.Y;
				positionSum.Y += move.Y;
			}
			layoutNode.lastForce = force;
		}

		private PointF ComputeForce(A.LayoutNode layoutNode) {
			PointF force = PointF.Empty;
			PointF delta = PointF.Empty;
			float distance;
			PointF position = layoutNode.position;

			// Small random displacement
			System.Random jitterRandom = new System.Random();
			int jitter = (int)(jitterFactor * vertexDistance);
			force.X = jitterRandom.Next() % (2 * jitter + 1) - jitter;
			force.Y = jitterRandom.Next() % (2 * jitter + 1) - jitter;

			// Attraction to the barycenter
			force.X += (positionSum.X / groupSize - position.X) * layoutNode.mass * gravityFactor;
			force.Y += (positionSum.Y / groupSize - position.Y) * layoutNode.mass * gravityFactor;

			// Repulsion between all vertices
			foreach (A.LayoutNode other in currentGroup.nodes) {
				if (layoutNode != other) {
					delta.X = position.X - other.position.X;
					delta.Y = position.Y - other.position.Y;
					distance = delta.X * delta.X + delta.Y * delta.Y;
					if (distance != 0f) {
						force.X += delta.X * squaredDistance / distance;
						force.Y += delta.Y * squaredDistance / distance;
					}
				}
			}

			// Attraction between linked vertices
			foreach (A.LayoutNode neighbor in layoutNode.neighbors) {
				delta.X = position.X - neighbor.position.X;
				delta.Y = position.Y - neighbor.position.Y;
				distance = (delta.X * delta.X + delta.Y * delta.Y) / layoutNode.mass;
				force.X -= delta.X * distance / squaredDistance;
				force.Y -= delta.Y * distance / squaredDistance;
			}

			float length = (float)System.Math.Sqrt(force.X * force.X + force.Y * force.Y);
			if (length != 0f) {
				force.X /= length;
				force.Y /= length;
			}
			return force;
		}

		private A.LayoutNode PickNode(int step) {
			int remaining = groupSize - step;
			int picked = random.Next() % remaining;
			int index = order[picked];
			order[picked] = order[remaining - 1];
			order[remaining - 1] = index;
			return currentGroup.nodes[index];
		}

		private void ComputeBounds() {
			bounds = RectangleF.Empty;
			foreach (A.LayoutNode layoutNode in currentGroup.nodes) {
				RectangleF rect = new RectangleF(layoutNode.position.X - layoutNode.size.Width / 2f, layoutNode.position.Y - layoutNode.size.Height / 2f, layoutNode.size.Width, layoutNode.size.Height);
				if (bounds.IsEmpty) {
					bounds = rect;
				} else {
					bounds = RectangleF.Union(bounds, rect);
				}
			}
		}

		private void TranslateGroup() {
			foreach (A.LayoutNode layoutNode in currentGroup.nodes) {
				layoutNode.position.X += -bounds.Left + marginSize.Width + groupOffset;
				layoutNode.position.Y += -bounds.Top + marginSize.Height;
			}
			positionSum.X += (-bounds.Left + marginSize.Width + groupOffset) * groupSize;
			positionSum.Y += (-bounds.Top + marginSize.Height) * groupSize;
		}

		private void Animate() {
			ComputeBounds();
			TranslateGroup();
			for (int i = 0; i < groupSize; i++) {
				A.LayoutNode layoutNode = PickNode(i);
				RectangleF rect = layoutNode.graphNode.Rect;
				rect.X = layoutNode.position.X - layoutNode.size.Width / 2f;
				rect.Y = layoutNode.position.Y - layoutNode.size.Height / 2f;
				layoutNode.graphNode.Rect = rect;
			}
			addFlow.Refresh();
		}

		#region Public Static Properties
		
		/// <summary>
		/// Put here the license
		/// <para>SFlow constructors will verify the assignment of the license.</para>
		/// 
		/// </summary>
		public static string LicenseKey {
			set { licenseKey = value; }
		}

		#endregion

		#region Constructors
		
	static SFlow() {}

		// standard constructor
		public SFlow() : base() {
			InitializeComponent();

			// SFlow licence verification
			licensed = false;
			try {
				license = System.ComponentModel.LicenseManager.Validate(typeof(SFlow), this);
				licensed = true;
				return;
			} catch {
				licensed =  (licenseKey!=null && SFlowLicenseProvider.ValidateKey(licenseKey));
				return;
			}
		}
		
		void ShowAboutIfUnlicensed() {
			if( !licensed) {
				if (System.DateTime.Now.Ticks % 7 == 0) {
					A.AboutForm aboutForm = new A.AboutForm(this);
					aboutForm.ShowDialog();
				}
			}
		}
		#endregion

		#region Public attributes
		internal System.ComponentModel.License license = null;
		#endregion

		#region Public Dispose Method

		/// <summary>
		/// <para>Overloaded. Overrides base Dispose method. Disposes the object and frees resources for the Garbage Collector.</para>
		/// </summary>
		/// <returns>
		/// <para>No return value.</para>
		/// </returns>
		/// <param name="disposing">
		/// <para>true to release both managed and unmanaged resources; false to release only unmanaged resources. Always pass true.</para>
		/// </param>
		protected override void Dispose(bool disposing) {
			if (this.license != null) {
				this.license.Dispose();
				this.license = null;
			}

			base.Dispose(disposing);
		}
		#endregion Public Dispose Method
		#region Component Designer generated code
		private System.ComponentModel.Container components = null;
	
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}

	public class StepEventArgs : EventArgs {

		#region Private Fields
		private System.ComponentModel.CancelEventArgs cancel;
		private int iteration = 0;
		#endregion

		#region Public Constructor

		public StepEventArgs(int iteration) {
			this.iteration = iteration;
			Cancel = new System.ComponentModel.CancelEventArgs(false);
		}
		#endregion

		#region Public Properties
		public System.ComponentModel.CancelEventArgs Cancel {
			get { return cancel; }
			set { cancel = value; }
		}
		public int Iteration {
			get { return iteration; }
		}
		#endregion

	}
}

namespace A {

	class LicenseData {
		internal static readonly byte[] licenseData;

		static LicenseData() {
			if (licenseData == null) {
				string a = "TGFzc2FsbGUuRmxvdy5MYXlvdXQuU3ltbWV0cmljTGFzc2FsbGUuRmxvdy5MYXlvdXQuU3ltbWV0cmlj";
				byte[] e = System.Convert.FromBase64String(a);
				a = System.Text.Encoding.UTF8.GetString(e, 0, e.Length);
				System.IO.Stream d = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(a);
				licenseData = StreamBuffers.df(d);
			}
		}

		// Stand-in: the hidden strings are not decoded; every one is the empty string.
		internal static string ch(int index) {
			return string.Empty;
		}
	}

	// Stand-in: the key rule is not in the files, so every key is refused.
	class LicenseValidator {
		internal static bool di(string key) {
			return false;
		}
	}

	class NodeGroup {
		internal LayoutNode[] nodes = null;
		internal System.Collections.ArrayList pendingNodes = new System.Collections.ArrayList();
	}

	class LayoutNode {
		internal int index = 0;
		internal Norritia.Flow.Node graphNode = null;
		internal object originalTag = null;
		internal System.Drawing.PointF position = System.Drawing.PointF.Empty;
		internal System.Drawing.SizeF size = System.Drawing.SizeF.Empty;		// size
		internal System.Drawing.PointF lastForce = System.Drawing.PointF.Empty;

		internal float speed = 0.0f;		// displacement
		internal float rotation = 0.0f;		// swinging effect
		internal float mass;	// kinetic factor
		internal int linkCount = 0;	// degree
		internal int groupId = 0;	// group
		internal bool canMoveX = true;	// X movable
		internal bool canMoveY = true;	// Y movable
		internal LayoutNode[] neighbors = null;

	}

	class StreamBuffers {
		private static System.IO.MemoryStream firstStream;
		private static System.IO.MemoryStream secondStream;
		private static object syncRoot;
		private static int lowestIndex;
		private static int highestIndex;

		static StreamBuffers() {
			lowestIndex = int.MaxValue;
			highestIndex = int.MinValue;
			firstStream = null;
			secondStream = null;
			syncRoot = new object();
		}

		// Stand-in: returns the stream's bytes as they are, undecoded (null when there is no stream).
		internal static byte[] df(System.IO.Stream stream) {
			if (stream == null) {
				return null;
			}
			System.IO.MemoryStream buffer = new System.IO.MemoryStream();
			stream.CopyTo(buffer);
			return buffer.ToArray();
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"),
		System.Diagnostics.DebuggerNonUserCodeAttribute()]
	class Resources2 {

		private static System.Resources.ResourceManager resourceMan = null;
		private static System.Globalization.CultureInfo resourceCulture = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources2() {
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager {
			get {
				if ((object.ReferenceEquals(resourceMan, null))) {
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager(
						LicenseData.ch(291),
						typeof(Resources2).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture =  value;
			}
		}

		internal static string About {
			get {
				return ResourceManager.GetString(LicenseData.ch(300), resourceCulture);
			}
		}

		internal static string Author {
			get {
				return ResourceManager.GetString(LicenseData.ch(311), resourceCulture);
			}
		}

		internal static string DistanceMustBePositive {
			get {
				return ResourceManager.GetString(LicenseData.ch(324), resourceCulture);
			}
		}

		internal static string HowToOrder {
			get {
				return ResourceManager.GetString(LicenseData.ch(369), resourceCulture);
			}
		}

		internal static string LicenseNumberLabel {
			get {
				return ResourceManager.GetString(LicenseData.ch(390), resourceCulture);
			}
		}

		internal static string MarginSizeMustBePositive {
			get {
				return ResourceManager.GetString(LicenseData.ch(427), resourceCulture);
			}
		}

		internal static string NoLicenseWarning {
			get {
				return ResourceManager.GetString(LicenseData.ch(476), resourceCulture);
			}
		}

		internal static System.Drawing.Icon SFlow {
			get {
				object obj = ResourceManager.GetObject(LicenseData.ch(509), resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static string Unlicensed {
			get {
				return ResourceManager.GetString(LicenseData.ch(520), resourceCulture);
			}
		}

		internal static string Version {
			get {
				return ResourceManager.GetString(LicenseData.ch(541), resourceCulture);
			}
		}

		internal static string Web {
			get {
				return ResourceManager.GetString(LicenseData.ch(556), resourceCulture);
			}
		}
	}
}
