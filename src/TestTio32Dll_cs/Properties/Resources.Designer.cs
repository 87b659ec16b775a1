using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
namespace TestTio32Dll_cs.Properties
{
    [
    GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"),
    DebuggerNonUserCode,
    ]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("TestTio32Dll_cs.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap TiDaqBoard_1
        {
            get
            {
                object obj = ResourceManager.GetObject("TiDaqBoard_1", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }
    }
}
