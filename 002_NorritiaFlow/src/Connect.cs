using System;
using System.Collections.Generic;

namespace Norritia.Flow
{
	//==============
	// Connect
	//============== 
	internal class Connect
	{
		private int postOrderNumber;
		private AddFlow af;              
		List<Item> connectedItems;

		//======= 
		// Connect
		//======= 
		private Connect()
		{}
    
		//=========
		// Connect
		//==========
		internal Connect(AddFlow af)
		{ 
			this.af = af;
			postOrderNumber = 0;
			connectedItems  = new List<Item>();
		}

		//==========
		// Connect 
		//==========       
		private void ResetGraph()
		{       
			// Reset the graph, that is
			// visited = false for all items
			//====================================
			foreach(Object o in af.Items)
				// if(o is Item) is not needed
				((Item)o).visited = false;
		}                                                              
 
		//==========
		// Connect
		//========== 
		internal bool IsDirectedAcyclicGraph()
		{ 
			return !IsCycleDirected();
		}                        
                              
		//==========
		// Connect
		//========== 
		internal bool IsAcyclicGraph()
		{ 
			// Undirected check; it stops at the first node whose traversal finds a cycle.
			bool flag=true;
			ResetGraph();                
			// In an undirected graph
			// Proceed with the 1st node that is not an image or a blank label

			// The document woud contain other items than nodes and links like:
			// blank Labels, Images.

			// The procedure recursively tracks down nodes passing 
			// through nodes patthing through links
            foreach(Node n in af.Nodes)
				if(n.logical &&!n.visited &&VisitNode(n))
				{
					flag = false;
					break;
				}
			return flag;
		}
        
		//==========
		// Connect
		//========== 
		internal bool IsCycle(Node node)
		{
			// In an undirected graph
			// Proceed with the 1st node that is not an image or a blank label
			if(!node.logical)
				return false;
			
			ResetGraph();

			return VisitNode(node);
		}
                                                
		//==========
		// Connect
		//========== 
		private bool VisitNode(Node node)
		{
			bool visitNodeOutcome = false;
			node.visited = true;
			// The link used to reach a node is marked visited, so going back along it is not taken
			// as a cycle. Two parallel links between the same pair of nodes do count as one.
			foreach(Link  l in node.Links)
			{                    
				// Avoid self links and links not logical
				// because PathLink do not take component link
				// in account
				if(l.Reflexive || !l.logical || l.visited) 
					continue;
				l.visited = true;
				// If l.org==node then node1=l.dst
				// else node1=l.org;
				Node node1 = node==l.org ? l.dst : l.org;
				if(!node1.logical)
					continue;
				// Reaching a visited node through an unused link closes an undirected cycle.
				if(node1.visited)  
					visitNodeOutcome = true;
				else    
					visitNodeOutcome = VisitNode(node1);
				if(visitNodeOutcome) 
					break;								
			}               
			return visitNodeOutcome;
		}
                                 
		//==========
		// Connect
		//========== 
		internal bool IsCycleDirected()
		{              
			bool flag = false;
			ResetGraph();
			// Execute DFS for each node
			// In a directed graph
			// Proceed with the 1st node that is not an image or a blank label
			// The document woud contain other items than nodes and links like:
			// blank Labels, Images.   
			postOrderNumber = 0;
			foreach(Node n in af.Nodes)
				if(n.Logical && !n.visited)
					DFS(n);        
            
			foreach(Node n1 in af.Nodes)
			{
				if(n1.logical)
					foreach(Link l in n1.Links)
					{
						// Avoid self links and links not logical
						// because PathLink do not take the component links in account
						if(l.Reflexive || !l.logical) continue;
						// naturally org are smaller than dst, otherwise there is a 
						// cycle in the graph
						if(l.dst.logical && l.org.logical && l.dst.postOrderNumber>l.org.postOrderNumber)
						{
							flag = true;
							break;
						}
					}
				if(flag)
                    break;
			}
			return flag;
		}                         
       
		//==========
		// Connect
		//========== 
		private void DFS(Node node)
		{
			node.visited = true;
			// Avoid sefl links and links not logical
			// because PathLink do not take component link in account 
            foreach(Link l in node.Links)
			{             
				// Only outgoing links are followed, which makes this walk directed.
				if(l.Reflexive || !l.logical || l.org!=node || l.visited) continue;
				l.visited = true;
				Node node1 = l.dst;
				if(node1.logical)
				{
					if(!node1.visited)
						DFS(node1);
				}
			}
			// This DFS is for directed graph so we reverse the order in which nodes are
			// visited this will conenct to the way graph is traveled by link.src[].    
			node.postOrderNumber = postOrderNumber++;
		}
		                                  
		//==========
		// Connect
		//==========       
		/// <summary>
		/// returns part of a flow as a surface of all elements that are connected to the beginning node.
		/// Empty blank label, mark blank labels etc. are skipped. They are not logical.
		/// </summary>        
		internal List<Item> GetConnectedPart(Node startNode)
		{
			// The returned list is a shared field and is cleared on the next call, so copy it if
			// it has to be kept.
			ResetGraph();                        
			connectedItems.Clear();
			Visit(startNode);             
			return connectedItems;
		}                
		              
		//==========
		// Connect  
		//========== 
		private void Visit(Node node)
		{
			// Avoid sefl links and links not logical
			// because PathLink do not take component link in account                        
			node.visited = true;
			// Each node is added before its links, and each link only once because it is marked
			// visited.
			connectedItems.Add(node);
			foreach(Link l in node.Links)
			{
				if(l.Reflexive || !l.logical ||l.visited)
                    continue;
				l.visited = true;
				connectedItems.Add(l);
				// If l.org==node then node1=l.dst
				// else node1=l.org;
				Node node1 = node==l.org ? l.dst : l.org;
				if(!node1.logical)
					continue;
				if(!node1.visited)
					Visit(node1);
			}
		}
	}
}
