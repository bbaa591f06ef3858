using System;

namespace Norritia.Flow
{
	/// <summary>
	/// The exception thrown by the control and its items for invalid arguments or operations.
	/// </summary>
	public class AddFlowException : ApplicationException
	{
		public AddFlowException(string message) : base(message)
		{
		}
	}
}
