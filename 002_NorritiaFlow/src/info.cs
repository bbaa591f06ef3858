using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.IO;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;

namespace Norritia.Flow
{
	/// <summary>
	/// Design-time designer for AddFlow. It offers an About verb and fills the control with a fixed
	/// three-node sample each time DesignModeChange is raised.
	/// </summary>
	internal class AddFlowDesigner : ControlDesigner
	{
		private AddFlow af;

		internal AddFlowDesigner()
		{
		}

		public override DesignerVerbCollection Verbs
		{
			get
			{
				// A new verb collection is built on every read; About is the only verb.
				return new DesignerVerbCollection(new DesignerVerb[] 
				{
					new DesignerVerb("About", new EventHandler(this.OnAboutVerb))
				});
			}
		}

		protected void OnAboutVerb(object sender, EventArgs e)
		{
			AboutDialogBox about = new AboutDialogBox(af);
			about.ShowDialog();
			about.Dispose();
		}

		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize(component);

			// Throws InvalidCastException for any component that is not an AddFlow; every other
			// member relies on af being set here.
			af = (AddFlow) component;

			// Draws the sample once now; later redraws come from the DesignModeChange handler
			// attached next.
			DesignModeDisplay();

			af.DesignModeChange += new AddFlow.DesignModeChangeEventHandler(this.addflow_DesignModeChange);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Delegates compare by target and method, so this new instance removes the handler
				// added in Initialize. Without it the control would keep the designer reachable
				// and call it after disposal.
				af.DesignModeChange -= new AddFlow.DesignModeChangeEventHandler(this.addflow_DesignModeChange);
			}

			base.Dispose (disposing);
		}

		private void addflow_DesignModeChange(object sender, EventArgs e)
		{
			DesignModeDisplay();
		}

		private void DesignModeDisplay()
		{
			try
			{
				// Removes every node the control holds, so the sample replaces the whole diagram
				// each time it is rebuilt.
				af.Nodes.Clear();

				Node node1 = new Node(5, 5, 40, 40, af.defnode);
				node1.Text = "node1";
				Node node2 = new Node(120, 5, 40, 40, af.defnode);
				node2.Text = "node2";
				Node node3 = new Node(120, 100, 40, 40, af.defnode);
				node3.Text = "node3";

				Link link1 = new Link(af.deflink);
				link1.Text = "link1";
				Link link2 = new Link(af.deflink);
				link2.Text = "link2";
				Link link3 = new Link(af.deflink);
				link3.Text = "link3";

				// Nodes go in before the links, since AddLinkInt takes both end nodes of each
				// link.
				af.AddNodeInt(node1);
				af.AddNodeInt(node2);
				af.AddNodeInt(node3);

				af.AddLinkInt(link1, node1, node2);
				af.AddLinkInt(link2, node2, node3);
				af.AddLinkInt(link3, node1, node3);
               // Bend points are added once link3 is attached. link3 runs from node1 to node3
               // through these two points, while link1 and link2 get none.
               link3.Points.Add(new PointF(40, 60));
               link3.Points.Add(new PointF(40, 95));
				af.Invalidate();
			}
			catch(AddFlowException)
			{
				// Only AddFlowException is handled. The control is still repainted so whatever
				// part of the sample was built shows. Any other exception reaches the designer
				// host.
				af.Invalidate();
			}
		}
	}

   public class BeforeEditEventArgs : EventArgs
   {
      private CancelEventArgs    cancel;
      private Node node;

      public BeforeEditEventArgs(Node node)
      {
         // Starts uncancelled. A handler cancels by setting Cancel.Cancel to true or by assigning
         // another CancelEventArgs.
         Cancel      = new CancelEventArgs(false);
         this.node   = node;
      }

      public System.ComponentModel.CancelEventArgs Cancel
      {
         get { return (cancel); }
         set { cancel = value; }
      }

      public Node Node
      {
         get { return (node); }
      }
   }

   public class AfterEditEventArgs : EventArgs
   {
      private CancelEventArgs    cancel;
      private string   str;
      private Node     node;

      public AfterEditEventArgs(string text, Node node)
      {
         // Starts uncancelled, as in the other Before and After arguments.
         cancel      = new CancelEventArgs(false);
         str         = text;
         this.node   = node;
      }

      public System.ComponentModel.CancelEventArgs Cancel
      {
         get { return (cancel); }
         set { cancel = value;  }
      }

      public string Text
      {
         get { return (str);  }
         // Writable, so a handler can replace the edited text it receives.
         set { str = value;   }
      }

      public Node Node
      {
         get { return (node); }
      }
   }

   public class CancelEditEventArgs : EventArgs
   {
      private string str;
      private Node   node;

      public CancelEditEventArgs(string text, Node node)
      {
         str   = text;
         this.node = node;
      }

      public string Text
      {
         get { return (str); }
         set { str = value; }
      }

      public Node Node
      {
         get { return (node); }
      }
   }

   /// <summary>
   /// Event args for the AfterAddNodes events
   /// </summary>
	public class AfterAddNodeEventArgs : EventArgs
   {
      private Node node;

      public AfterAddNodeEventArgs(Node node)
      {
         this.node = node;
      }

      /// <summary>
      /// Returns the last node added in the diagram.
      /// </summary>
      public Node Node
      {
         get { return (node); }
      }
   }
   /// <summary>
   /// Event args for the AfterAddLinks events
   /// </summary>
	public class AfterAddLinkEventArgs : EventArgs
   {
      private Link link;

      public AfterAddLinkEventArgs(Link link)
      {
         this.link = link;
      }

      /// <summary>
      /// Returns the last added Link.
      /// </summary>
      public Link Link
      {
         get { return (link); }
      }
   }
   /// <summary>
   /// Event args for the BeforeAddLinks events
   /// </summary>
   public class BeforeAddLinkEventArgs : EventArgs
   {
      private Node org;
      private Node dst;
      private CancelEventArgs cancel;

      public BeforeAddLinkEventArgs(Node org, Node dst)
      {
         this.org = org;
         this.dst = dst;
         // Starts uncancelled; the link is added only as far as no handler sets Cancel.
         Cancel   = new CancelEventArgs(false);
      }

      /// <summary>
      /// Returns the origin node of the new link.
      /// </summary>
      public Node Org
      {
         get { return org; }
      }

      /// <summary>
      /// Returns the destination node of the new link.
      /// </summary>
      public Node Dst
      {
         get { return dst; }
      }

      /// <summary>
      /// Allows you to cancel the BeforeAddLink event.
      /// </summary>
      public CancelEventArgs Cancel
      {
         get { return cancel; }
         set { cancel = value; }
      }
   }
   /// <summary>
   /// Event args for the BeforeNodeAdd events.
   /// </summary>
   public class BeforeAddNodeEventArgs : EventArgs
   {
      private CancelEventArgs cancel;

      private RectangleF rcNode;

      public BeforeAddNodeEventArgs(RectangleF rectangle)
      {
         // RectangleF is a value type, so the event keeps its own copy and later changes to Rect
         // never reach the caller's rectangle.
         rcNode      = new RectangleF(rectangle.Location, rectangle.Size);
         // Starts uncancelled; a handler may also move or resize the node through Rect, Location
         // or Size.
         Cancel      = new CancelEventArgs(false);
      }

      /// <summary>
      /// Returns/Sets the rectangle of the new node to be added.
      /// </summary>
      public RectangleF   Rect
      {
         get { return rcNode;    }
         set { rcNode = value;   }
      }

      public PointF Location
      {
         get { return (rcNode.Location); }
         // rcNode is a field, so Location and Size change the stored struct in place. If rcNode
         // became a property, these setters would no longer compile, because a struct returned by
         // a getter cannot be modified.
         set { rcNode.Location = value; }
      }

      public SizeF Size
      {
         get { return (this.rcNode.Size); }
         set { this.rcNode.Size = value; }
      }

      /// <summary>
      /// Allows you to cancel the BeforeAddNode event.
      /// </summary>
      public CancelEventArgs Cancel
      {
         get { return cancel;  }
         set { cancel = value; }
      }
   }

   /// <summary>
   /// Event args for the DiagramOwnerDraw events.
   /// </summary>
   public class DiagramOwnerDrawEventArgs : EventArgs
   {
      private System.Drawing.Graphics grfx;
      private DrawFlags flags;

      public DiagramOwnerDrawEventArgs(System.Drawing.Graphics graphics)
      {
         grfx  = graphics;
         // All by default, so everything is drawn unless a handler clears flags.
         Flags = DrawFlags.All;
      }

      public System.Drawing.Graphics Graphics
      {
         get { return (grfx); }
      }

      /// <summary>
      /// An enum to choose what to draw or not during the event.
      /// </summary>
      public DrawFlags Flags
      {
         get { return (flags); }
         set { flags = value; }
      }
   }
   /// <summary>
   /// Event args for the NodeOwnerDraw events.
   /// </summary>
   public class NodeOwnerDrawEventArgs : EventArgs
   {
      private System.Drawing.Graphics graphics;
      private Node                    node;
      private NodeDrawFlags           flags;

      public NodeOwnerDrawEventArgs(Node node, System.Drawing.Graphics graphics)
      {
         this.node   = node;
         this.graphics = graphics;
         // All by default; a handler clears the parts it draws itself.
         this.flags  = NodeDrawFlags.All;
      }

      public System.Drawing.Graphics Graphics
      {
         get { return (graphics); }
      }

      /// <summary>
      /// Returns the node which is about to be drawn.
      /// </summary>
      public Node Node
      {
         get { return node; }
      }

      /// <summary>
      /// An enum to choose what to draw or not during the event.
      /// </summary>
      public NodeDrawFlags Flags
      {
         get { return (flags); }
         set { flags = value; }
      }
   }
   /// <summary>
   /// Event args for the LinkOwnerDraw events.
   /// </summary>
   public class LinkOwnerDrawEventArgs : EventArgs
   {
      private System.Drawing.Graphics graphics;
      private Link                    link;
      private LinkDrawFlags           flags;

      public LinkOwnerDrawEventArgs(Link link, System.Drawing.Graphics graphics)
      {
         this.link     = link;
         this.graphics = graphics;
         // All by default; a handler clears the parts it draws itself.
         this.flags    = LinkDrawFlags.All;
      }

      /// <summary>
      /// Returns the System.Drawing.Graphics object to draw on.
      /// </summary>
      public System.Drawing.Graphics Graphics
      {
         get { return (graphics); }
      }

      /// <summary>
      /// Returns the Norritia.Flow.Link instance.
      /// </summary>
      public Link Link
      {
         get { return link; }
      }

      /// <summary>
      /// An enum to choose what to draw or not during the event.
      /// </summary>
      public LinkDrawFlags Flags
      {
         get { return (flags); }
         set { flags = value; }
      }
   }

   /// <summary>
   /// Event args for the AddFlowOperationError events.
   /// </summary>
	public class ErrorEventArgs : EventArgs
   {
      private ErrorEventType errorEventType;

      public ErrorEventArgs(ErrorEventType errorEventType)
      {
         this.errorEventType = errorEventType;
      }

      /// <summary>
      /// Returns the type of the error.
      /// </summary>
      public ErrorEventType ErrorEventType
      {
         get { return (errorEventType); }
      }
   }
   /// <summary>
   /// Event args for the BeforeChangeDst events.
   /// </summary>
	public class BeforeChangeDstEventArgs : EventArgs
   {
      private CancelEventArgs cancel;
      private Link            link;
      private Node            dst;

      public BeforeChangeDstEventArgs(Link link, Node dst)
      {
         // Starts uncancelled, so the destination changes unless a handler cancels.
         this.cancel = new CancelEventArgs(false);
         this.link   = link;
         this.dst    = dst;
      }

      public Link Link
      {
         get { return link; }
      }

      public Node Dst
      {
         get { return (dst); }
      }
       
      public CancelEventArgs Cancel
      {
         get { return cancel; }
         set { cancel = value; }
      }
   }
   /// <summary>
   /// Event args for the BeforeChangeOrg events.
   /// </summary>
	public class BeforeChangeOrgEventArgs : EventArgs
   {
      private CancelEventArgs cancel;
      private Link            link;
      private Node            org;

      public BeforeChangeOrgEventArgs(Link link, Node org)
      {
         // Starts uncancelled, so the origin changes unless a handler cancels.
         this.cancel = new CancelEventArgs(false);
         this.link   = link;
         this.org    = org;
      }

      public Link Link
      {
         get { return link; }
      }

      public Node Org
      {
         get { return (org); }
      }

      public CancelEventArgs Cancel
      {
         get { return cancel; }
         set { cancel = value; }
      }
   }
   /// <summary>
   /// Event args for the BeforeRemoveNode events.
   /// </summary>
	public class BeforeRemoveNodeEventArgs : EventArgs
   {
      private CancelEventArgs cancel;
      private Node            node;

      public BeforeRemoveNodeEventArgs(Node node)
      {
         // Starts uncancelled, so the node is removed unless a handler cancels.
         this.cancel = new CancelEventArgs(false);
         this.node   = node;
      }

      public Node Node
      {
         get { return (node); }
      }

      public CancelEventArgs Cancel
      {
         get { return cancel; }
         set { cancel = value; }
      }
   }
   /// <summary>
   /// Event args for the AfterRemoveNode events.
   /// </summary>
	public class AfterRemoveNodeEventArgs : EventArgs
   {
      private Node node;

      public AfterRemoveNodeEventArgs(Node node)
      {
         this.node = node;
      }

      /// <summary>
      /// The node which has been removed.
      /// </summary>
      public Node Node
      {
         get { return (node); }
      }
   }
   /// <summary>
   /// Event args for the BeforeRemoveLink events.
   /// </summary>
	public class BeforeRemoveLinkEventArgs : EventArgs
   {
      private CancelEventArgs cancel;
      private Link            link;

      public BeforeRemoveLinkEventArgs(Link link)
      {
         // Starts uncancelled, so the link is removed unless a handler cancels.
         this.cancel = new CancelEventArgs(false);
         this.link   = link;
      }

      public Link Link
      {
         get { return (link); }
      }

      public CancelEventArgs Cancel
      {
         get { return cancel; }
         set { cancel = value; }
      }
   }
   /// <summary>
   /// Event args for the AfterRemoveLink events.
   /// </summary>
	public class AfterRemoveLinkEventArgs : EventArgs
   {
      private Link link;

      public AfterRemoveLinkEventArgs(Link link)
      {
         this.link = link;
      }

      /// <summary>
      /// Returns the link which has been removed.
      /// </summary>
      public Link Link
      {
         get { return (link); }
      }
   }
   /// <summary>
   /// Event args for the SelectionChange events.
   /// </summary>
	public class SelectionChangeArgs : EventArgs
   {
      private Item item;

      /// <summary>
      /// Item may be a Node or a Link; handlers test the runtime type.
      /// </summary>
      public SelectionChangeArgs(Item item)
      {
         this.item = item;
      }

      /// <summary>
      /// Returns the Link/Node instance.
      /// </summary>
      public Item Item
      {
         get { return item; }
      }
   }

   /// <summary>
   /// Event args for the WriteXMLNodeExtraData events.
   /// </summary>
	public class WriteXMLNodeExtraDataEventArgs : EventArgs
   {
      private XmlWriter writer;
      private Node      node;

      public WriteXMLNodeExtraDataEventArgs(XmlWriter writer, Node node)
      {
         this.writer = writer;
         this.node = node;
      }

      /// <summary>
      /// Returns the XmlWriter object at the current state.
      /// </summary>
      public System.Xml.XmlWriter Writer
      {
         get { return (this.writer); }
      }

      /// <summary>
      /// Returns the node for which you can save extra data.
      /// </summary>
      public Node Node
      {
         get { return (node); }
      }
   }
   /// <summary>
   /// Event args for the WriteXMLLinkExtraData events.
   /// </summary>
	public class WriteXMLLinkExtraDataEventArgs : EventArgs
   {
      private XmlWriter writer;
      private Link      link;

      public WriteXMLLinkExtraDataEventArgs(XmlWriter writer, Link link)
      {
         this.writer = writer;
         this.link   = link;
      }

      /// <summary>
      /// Returns the XmlWriter object at the current state.
      /// </summary>
      public System.Xml.XmlWriter Writer
      {
         get { return (writer); }
      }

      /// <summary>
      /// Returns the link for which you can save extra data.
      /// </summary>
      public Link Link
      {
         get { return (link); }
      }
   }
   /// <summary>
   /// Event args for the ReadXMLNodeExtraData events.
   /// </summary>
	public class ReadXMLNodeExtraDataEventArgs : EventArgs
   {
      private XmlReader reader;
      private Node      node;

      public ReadXMLNodeExtraDataEventArgs(XmlReader reader, Node node)
      {
         this.reader = reader;
         this.node   = node;
      }

      /// <summary>
      /// Returns the XmLReader object at the current state.
      /// </summary>
      public System.Xml.XmlReader Reader
      {
         get { return reader; }
      }

      /// <summary>
      /// Returns the node for which you can read extra data.
      /// </summary>
      public Node Node
      {
         get { return node; }
      }
   }
   /// <summary>
   /// Event args for the ReadXMLLinkExtraData events.
   /// </summary>
	public class ReadXMLLinkExtraDataEventArgs : EventArgs
   {
      private XmlReader reader;
      private Link      link;

      public ReadXMLLinkExtraDataEventArgs(XmlReader reader, Link link)
      {
         this.reader = reader;
         this.link   = link;
      }

      /// <summary>
      /// Returns the XmLReader object at the current state.
      /// </summary>
      public System.Xml.XmlReader Reader
      {
         get { return (reader); }
      }

      /// <summary>
      /// Returns the link for which you can read extra data.
      /// </summary>
      public Link Link
      {
         get { return (link); }
      }
   }
   /// <summary>
   /// Event args for the BeforeReadXMLNode events.
   /// </summary>
	public class BeforeReadXMLNodeEventArgs : EventArgs
   {
      private string     custom;
      private DefNode    defnode;
      private Node       node;

      public BeforeReadXMLNodeEventArgs(string custom, DefNode defnode)
      {
         this.custom  = custom;
         this.defnode = defnode;
         // Node stays null unless a handler assigns one.
         this.node    = null;
      }

      /// <summary>
      /// Returns the custom string value for the node
      /// </summary>
      public string Custom
      {
         get { return (custom); }
      }

      /// <summary>
      /// Returns the DefNode associated with the custom string of the node
      /// </summary>
      public DefNode DefNode
      {
         get { return defnode; }
      }

      /// <summary>
      /// Allows you to read an external node object and add it into the diagram.
      /// </summary>
      public Node Node
      {
         get { return (node);  }
         set { node = value;   }
      }
   }
   /// <summary>
   /// Event args for the BeforeReadXMLLink events.
   /// </summary>
	public class BeforeReadXMLLinkEventArgs : EventArgs
   {
      private string     custom;
      private DefLink    deflink;
      private Link       link;

      public BeforeReadXMLLinkEventArgs(string custom, DefLink deflink)
      {
         this.custom   = custom;
         this.deflink  = deflink;
         // Link stays null unless a handler assigns one.
         this.link     = null;
      }

      /// <summary>
      /// Returns the custom string value for the link.
      /// </summary>
      public string Custom
      {
         get { return custom;  }
      }

      /// <summary>
      /// Returns the DefLink object associated to the custom string of the link.
      /// </summary>
      public DefLink DefLink
      {
         get { return deflink; }
      }

      /// <summary>
      /// Allows you to read an external link object and add it into the diagram.
      /// </summary>
      public Link Link
      {
         get { return link;   }
         set { link = value;  }
      }
   }

   /// <summary>
   /// Event args for the BeforeWriteXMLNode events.
   /// </summary>
	public class BeforeWriteXMLNodeEventArgs : EventArgs
   {
      private string custom;
      private Node node;

      public BeforeWriteXMLNodeEventArgs(Node node)
      {
         this.node  = node;
         // Custom stays null unless a handler assigns one.
         this.custom = null;
      }

      /// <summary>
      /// Returns/Sets the custom string value before writing the node.
      /// </summary>
      public string Custom
      {
         get { return custom; }
         set { custom = value; }
      }

      /// <summary>
      /// Returns the node.
      /// </summary>
      public Node Node
      {
         get { return node; }
      }
   }
   /// <summary>
   /// Event args for the BeforeWriteXMLLink events.
   /// </summary>
	public class BeforeWriteXMLLinkEventArgs : EventArgs
   {
      private string custom;
      private Link   link;

      public BeforeWriteXMLLinkEventArgs(Link link)
      {
         this.link  = link;
         // Custom stays null unless a handler assigns one.
         this.custom = null;
      }

      /// <summary>
      /// Returns/Sets the custom string value before writing the link.
      /// </summary>
      public string Custom
      {
         get { return custom; }
         set { custom = value; }
      }

      /// <summary>
      /// Returns the link.
      /// </summary>
      public Link Link
      {
         get { return (link); }
      }
   }

   /// <summary>
   /// An object to associate an image to a node.
   /// </summary>
	public class FlowImage
   {
      /// <summary>
      /// image holds the picture and url its source address; both stay null until one of them is
      /// set.
      /// </summary>
      internal System.Drawing.Image image;
      internal string url;

      internal virtual void OnBeforeChange(System.EventArgs e)
      {
         // The event is null until something subscribes. Because the events are internal, only
         // code in this assembly can subscribe.
         if(BeforeChange != null)
            BeforeChange(this, e);
      }
      internal virtual void OnAfterChange(System.EventArgs e)
      {
         // Same null check as BeforeChange; raised only after the new value is stored.
         if(AfterChange != null)
            AfterChange(this, e);
      }

      internal delegate void BeforeChangeEventHandler(object sender, System.EventArgs e);
      internal delegate void AfterChangeEventHandler(object sender, System.EventArgs e);

      internal event BeforeChangeEventHandler BeforeChange;
      internal event AfterChangeEventHandler AfterChange;

		public FlowImage()
		{
         image   = null;
         url     = null;
		}

		/// <summary>
		/// url stays null, so Url does not describe a picture given this way.
		/// </summary>
		public FlowImage(System.Drawing.Image image)
		{
			this.image = image;
         url     = null;
		}

      /// <param name="url">Put the URL of the image</param>
      public FlowImage(string url)
      {
         this.url = url;
         // With a null or empty url nothing is fetched and the image stays null.
         if(this.url != null && this.url.Length > 0)
         {
            if(image != null)
            {
               image.Dispose();
            }
            image = GetImage(this.url);
         }
      }

		/// <summary>
		/// Returns/Sets the Image object.
		/// </summary>
      [Description("Returns/sets the Image object.")]
      [NotifyParentProperty(true)]
		public System.Drawing.Image Image
		{
			get
			{
				return image;
			}
			set
			{
				// Reference comparison, so assigning the same Image instance raises no events. The
				// replaced image is not disposed here and url is left unchanged, so Url may no
				// longer describe the current image.
				if(image != value)
               {
               OnBeforeChange(System.EventArgs.Empty);
					image = value;
               OnAfterChange(System.EventArgs.Empty);
               }
			}
		}
      /// <summary>
      /// Returns/sets the url of the image object.
      /// </summary>
      [Description("Returns/sets the url of the image object.")]
      [NotifyParentProperty(true)]
      public string Url
      {
         get { return url; }
         set 
         {
            // Strings compare by value here, so assigning the same url again neither raises the
            // events nor fetches the picture again.
            if(url != value)
            {
               // BeforeChange is raised while url and image still hold their old values; both have
               // changed by the time AfterChange is raised.
               OnBeforeChange(System.EventArgs.Empty);
               url = value;
               // The held image is disposed whenever the url changes, even one that was assigned
               // through Image, so a caller must not keep using an Image it handed over before
               // setting Url.
               if(image != null)
                  image.Dispose();
               // A null or empty url leaves no image; any other value starts a download.
               if(url != null && url.Length > 0)
                  image = GetImage(url);
               else
                  image = null;
               OnAfterChange(System.EventArgs.Empty);
            }
         }
      }

      /// <summary>
      /// Downloads and decodes the picture synchronously, so the calling thread waits for the whole
      /// response. Any failure from WebRequest.Create, GetResponse or Image.FromStream is not
      /// caught here and reaches the caller of the constructor or the Url setter. The picture is
      /// decoded from a copy in memory, which stays open with the image, as GDI+ needs; the
      /// response is closed once it is read.
      /// </summary>
      private System.Drawing.Image GetImage(string url)
      {
         
         System.Net.WebRequest webreq = System.Net.WebRequest.Create(url);
         System.IO.MemoryStream strm = new System.IO.MemoryStream();
         using(System.Net.WebResponse webres = webreq.GetResponse())
            webres.GetResponseStream().CopyTo(strm);
         System.Drawing.Image img = System.Drawing.Image.FromStream(strm);
         return (img);
      }
     }
}
