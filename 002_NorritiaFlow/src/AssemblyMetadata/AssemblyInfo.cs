using System;
using System.Reflection;
using System.Runtime.CompilerServices;

// Information about this assembly is defined by the following attributes. 
// Change them to the values specific to your project.

[assembly: AssemblyTitle("Norritia.Flow")]
[assembly: AssemblyDescription("@{USER}, @{CONFIG}, @{VER}, @{CASE}")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("Norritia Flow .Net Layout Control")]
[assembly: AssemblyCopyright("(c) Example Author 1992-2010")]
[assembly: AssemblyTrademark("http://www.vendor.example")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyMetadata.AssemblyInfo("@{KEY};@{PAT},@{GATE},HASH_PLACEHOLDER")]
namespace AssemblyMetadata {internal class AssemblyInfoAttribute : Attribute {public AssemblyInfoAttribute(string str) {}}}
