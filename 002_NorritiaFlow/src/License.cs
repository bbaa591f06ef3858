namespace Norritia.Flow
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Security.Cryptography;
	using System.Text;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Reflection;
	using Norritia.Flow.Properties;

	/// <summary>
	/// AddFlowLicense implements the ASP+ license loading infrastructure API's.
	/// </summary>
	public sealed class AddFlowLicense : License
	{
		private string licenseKey;
		private AddFlowLicenseProvider owner;

		public AddFlowLicense(AddFlowLicenseProvider owner, string key)
		{
			this.owner = owner;
			this.licenseKey = key;
		}

		public override string LicenseKey
		{
			get { return licenseKey; }
		}

		public sealed override void Dispose()
		{
		}
	}

	/// <summary>
	/// AddFlowLicenceProvider implements the ASP+ license loading infrastructure API's.
	/// </summary>
	public class AddFlowLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// check if specified key and type is valid
		/// </summary>
		private bool IsKeyValid(string key, Type type)
		{
			if (key == null)
				return false;
			return LicenseInternal.CheckKey(key);
		}

		/// <summary>
		/// Used by .NET infrastructure to load license information for AddFlow
		/// </summary>
		/// <param name="context">license context</param>
		/// <param name="type">type of object to license</param>
		/// <param name="instance">instance of object, if available</param>
		/// <param name="allowExceptions">allow exceptions for invalid licenses</param>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			AddFlowLicense license = null;

			// At run time the key saved in the licence context is tried first and is still checked
			// before use.
			if (context != null && context.UsageMode == LicenseUsageMode.Runtime)
			{
				string licenseKey = context.GetSavedLicenseKey(type, null);
				if ((licenseKey != null) && IsKeyValid(licenseKey, type))
					license = new AddFlowLicense(this, licenseKey);
			}

			// If there is no valid saved key, it falls back to a .lic file next to the assembly,
			// named after the type's full name.
			if (context != null && license == null)
			{
				string compiledPath = null;
				if (context != null)
				{
					ITypeResolutionService trs = (ITypeResolutionService) context.GetService(typeof(ITypeResolutionService));
					if (trs != null)
						compiledPath = trs.GetPathOfAssembly(type.Assembly.GetName());
				}

				// if build service support is turned off... just work off the module
				// location... design-time does a full path resolve...
				if (compiledPath == null)
					compiledPath = type.Module.FullyQualifiedName;

				// compute location of the license file
				string directory = Path.GetDirectoryName(compiledPath);
				string licensesPath = directory + "\\" + type.FullName + ".lic";
				XmlDocument doc = new XmlDocument();
				// A null resolver stops the license file from loading external entities or a DTD.
				doc.XmlResolver = null;
				// Load throws if the file is missing, so a missing file ends in an exception, not
				// a null licence.
				doc.Load(licensesPath);
				string filter = string.Format("descendant::component[@name='{0}']", type.FullName);
				XmlNode componentNode = doc.SelectSingleNode(filter);

				if (componentNode != null)
				{
					string key = componentNode.Attributes.GetNamedItem("license").Value;
					if (IsKeyValid(key, type))
						license = new AddFlowLicense(this, key);
				}
				// A valid key is saved back to the context so later requests take the saved-key
				// path.
				if (license != null)
					context.SetSavedLicenseKey(type, license.LicenseKey);
			}

			// Null means no valid licence was found.
			return license;
		}

		internal static bool CheckLicenseKey(string key)
		{
			return LicenseInternal.CheckKey(key);
		}
	}

	internal class LicenseInternal
	{
		internal static bool CheckKey(string lic)
		{
			// Spaces and line breaks are removed so a key pasted across lines or with spaces still
			// matches.
			lic = lic.Replace(" ", null).Replace("\r", null).Replace("\n", null);
			// At least 25 characters are needed so both substrings below stay in range: the check
			// reads up to index 23.
			if (lic.Length < 25)
				return false;
			if (lic.Substring(0, 1) != "A")
				return false;
			// The first 12 characters are hashed and compared with the 11 characters that start at
			// index 13. The character at index 12 is not part of the check.
			return CheckHash(lic.Substring(0, 12), lic.Substring(13, 11));
		}

		private static bool CheckHash(string key, string hash)
		{
			return hash.Equals(GetHashString(key));
		}

		private static string GetHashString(string text)
		{
			try
			{
				byte[] TextBytes = Encoding.Unicode.GetBytes(text);

				SHA1Managed sha1 = new SHA1Managed();
				// The hash is encoded as Base64, its symbol characters are dropped, and the first
				// 11 remaining characters are kept. SHA-1 gives 28 Base64 characters, so at least
				// 11 remain.
				return Convert.ToBase64String(sha1.ComputeHash(TextBytes)).Replace("/", null).
				Replace("+", null).Replace("-", null).Substring(0, 11);
			}
			catch
			{
				// Any failure gives an empty string. The hash taken from the key always has 11
				// characters, so the check then fails.
				return string.Empty;
			}
		}
	}
}
