using System.Diagnostics;
using System.Resources;
using System.Globalization;
using System.ComponentModel;
using System.Reflection;
using System.CodeDom.Compiler;

namespace App.Resources {
    using System;

    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) {
        }
    }
    /// <summary>
    ///   Clase de recurso fuertemente tipado, para buscar cadenas traducidas, etc.
    /// </summary>
    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    internal class LocalizedStrings {
        
        private static global::System.Resources.ResourceManager resourceManager;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal LocalizedStrings() {
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Se usa a través de reflection.")]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(EmbeddedResources.bp(1), typeof(LocalizedStrings).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
            }
        }
        
        /// <summary>
        ///   Reemplaza la propiedad CurrentUICulture del subproceso actual para todas las
        ///   búsquedas de recursos mediante esta clase de recurso fuertemente tipado.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification="Se usa a través de reflection.")]
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string About {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(10), resourceCulture);
            }
        }
        
        internal static string Acyclic {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(21), resourceCulture);
            }
        }
        
        internal static string Author {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(36), resourceCulture);
            }
        }
        
        internal static string HowToOrder {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(49), resourceCulture);
            }
        }
        
        internal static string LayerDistanceMustBePositive {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(70), resourceCulture);
            }
        }
        
        internal static string LicenseNumberLabel {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(125), resourceCulture);
            }
        }
        
        internal static string MarginSizeMustBePositive {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(162), resourceCulture);
            }
        }
        
        internal static string NodeSizeMustBePositive {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(211), resourceCulture);
            }
        }
        
        internal static string NoLicenseWarning {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(256), resourceCulture);
            }
        }
        
        internal static string SP {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(289), resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon SPFlow {
            get {
                object temp = ResourceManager.GetObject(EmbeddedResources.bp(294), resourceCulture);
                return ((System.Drawing.Icon)(temp));
            }
        }
        
        internal static string Unlicensed {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(307), resourceCulture);
            }
        }
        
        internal static string Version {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(328), resourceCulture);
            }
        }
        
        internal static string VertexDistanceMustBePositive {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(343), resourceCulture);
            }
        }
        
        internal static string Web {
            get {
                return ResourceManager.GetString(EmbeddedResources.bp(400), resourceCulture);
            }
        }
    }
}
