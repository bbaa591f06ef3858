namespace App.Resources
{
	using System;

	/// <summary>
	/// Holds data read from an embedded resource of the assembly.
	/// </summary>
	internal partial class EmbeddedResources
	{
		internal static readonly byte[] ShaderData;

		/// <summary>
		/// Loads the embedded resource once, with a resource name stored in Base64 and decoded as
		/// UTF-8, and hands the stream to SharedState.
		/// </summary>
		static EmbeddedResources()
		{
			if(ShaderData==null)
			{
				string name="TGFzc2FsbGUuRmxvdy5MYXlvdXQuU1BMYXNzYWxsZS5GbG93LkxheW91dC5TUA==";
				byte[] bytes=System.Convert.FromBase64String(name);
				name=System.Text.Encoding.UTF8.GetString(bytes,0,bytes.Length);
				System.IO.Stream stream=System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
				ShaderData=SharedState.cz(stream);
			}
		}
	}
}
