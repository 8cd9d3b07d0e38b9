// Stand-in for the COM+ admin catalog interop library (COMAdmin), which is not available to this build.
// brisaRex only shuts a COM+ application down by name. The stand-in hands the call on to the Windows
// COM+ catalog by its ProgID through late binding; where there is no COM+ (not Windows) it throws,
// which the caller already catches.
namespace COMAdmin
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport, Guid("F10B257C-66D8-463B-819F-0DE657CA7BF6")]
    [CoClass(typeof(COMAdminCatalogClass))]
    public interface COMAdminCatalog
    {
        void ShutdownApplication([MarshalAs(UnmanagedType.BStr)] string bstrAppIdOrName);
    }

    [ClassInterface(ClassInterfaceType.None)]
    public class COMAdminCatalogClass : COMAdminCatalog
    {
        public void ShutdownApplication(string bstrAppIdOrName)
        {
            var catalogType = Type.GetTypeFromProgID("COMAdmin.COMAdminCatalog");
            if (catalogType == null)
                throw new COMException("The COM+ catalog is not available on this system.");

            object catalog = Activator.CreateInstance(catalogType);
            try
            {
                catalogType.InvokeMember("ShutdownApplication", BindingFlags.InvokeMethod, null, catalog, new object[] { bstrAppIdOrName });
            }
            finally
            {
                Marshal.ReleaseComObject(catalog);
            }
        }
    }
}
