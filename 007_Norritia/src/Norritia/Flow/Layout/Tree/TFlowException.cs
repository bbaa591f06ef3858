/*
 * Exception thrown by TFlow for invalid parameters and for diagrams that are not forests of trees.
 */
using System;
namespace Norritia.Flow.Layout.Tree
{
	public class TFlowException : ApplicationException
	{
		public TFlowException ( string message ) : base ( message )
		{
		} //TFlowException
	} //TFlowException
} //Norritia.Flow.Layout.Tree
