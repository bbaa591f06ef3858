using System;
namespace Norritia.Flow.Layout.Tree
{
	/// <summary>
	/// License provider of the TFlow component. IsValidKey is a stand-in: the key rule is not in
	/// the files, so it refuses every key.
	/// </summary>
	public class TFlowLicenseProvider : System.ComponentModel.LicFileLicenseProvider
	{
		private string key;

		/// <summary>
		/// The key is stored before the null check so GetKey returns the last key seen, even a null
		/// or rejected one.
		/// </summary>
		protected override bool IsKeyValid ( string key, Type type )
		{
			this.key = key;
			if ( key == null ) {
				return false;
			} // if
			return TFlowLicenseProvider.IsValidKey ( key );
		} //IsKeyValid

		protected override string GetKey ( Type type )
		{
			return this.key;
		} //GetKey

		/// <summary>
		/// Stand-in: refuses every key.
		/// </summary>
		internal static bool IsValidKey ( string key )
		{
			return false;
		} //IsValidKey
	} //TFlowLicenseProvider
} //Norritia.Flow.Layout.Tree
