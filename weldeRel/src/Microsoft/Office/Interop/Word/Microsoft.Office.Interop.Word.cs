/*
 * Declares, for COM interop, a small slice of Word's document interface: closing a document,
 * exporting it to a fixed format and reading its name. The interface has no managed
 * implementation, and every member carries MethodImpl InternalCall, so the runtime supplies the
 * calls. The attributes tie the interface by GUID to the real COM object and say how each argument
 * is marshalled. Each member also carries a DispId: 1105 for Close, 552 for the export and 0 for
 * Name.
 */
namespace Microsoft.Office.Interop.Word {
    /// <summary>
    /// ComImport with this GUID makes a cast to the interface query the COM object for that
    /// identifier, so the GUID must stay exactly as written. TypeIdentifier marks the type as an
    /// embedded local copy that the runtime treats as equivalent to other copies with the same
    /// identity, and DefaultMember makes Name the default member.
    /// </summary>
    [
            System.Runtime.InteropServices.ComImportAttribute(),
            System.Reflection.DefaultMemberAttribute("Name"),
            System.Runtime.InteropServices.GuidAttribute("0002096B-0000-0000-C000-000000000046"),
            System.Runtime.InteropServices.TypeIdentifierAttribute()
    ]
    public interface _Document {

        // Methods:
        [
                System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
                System.Runtime.InteropServices.DispIdAttribute(1105)
        ]
        void Close([
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)
        ] ref object SaveChanges, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)
        ] ref object OriginalFormat, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)
        ] ref object RouteDocument);
        /// <summary>
        /// ExportAsFixedFormat takes a BStr output path and an export format, both required, and
        /// every later parameter is optional with a DefaultParameterValue that the compiler fills
        /// in when it is omitted. A call with only a path and a format therefore sends
        /// OpenAfterExport false, print optimisation, the whole document, From 1 and To 1, document
        /// content, IncludeDocProps false, KeepIRM true, no bookmarks, DocStructureTags true,
        /// BitmapMissingFonts true and UseISO19005_1 false. The final ref object has no default and
        /// is marshalled as a VARIANT, as are the three ref arguments of Close, and for such
        /// optional object parameters in COM calls C# lets callers drop ref and pass a missing
        /// value.
        /// </summary>
        [
                System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall),
                System.Runtime.InteropServices.DispIdAttribute(552)
        ]
        void ExportAsFixedFormat([
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)
        ] string OutputFileName, [
                System.Runtime.InteropServices.InAttribute()
        ] WdExportFormat ExportFormat, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(false)
        ] bool OpenAfterExport, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(WdExportOptimizeFor.wdExportOptimizeForPrint)
        ] WdExportOptimizeFor OptimizeFor, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(WdExportRange.wdExportAllDocument)
        ] WdExportRange Range, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(1)
        ] int From, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(1)
        ] int To, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(WdExportItem.wdExportDocumentContent)
        ] WdExportItem Item, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(false)
        ] bool IncludeDocProps, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(true)
        ] bool KeepIRM, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(WdExportCreateBookmarks.wdExportCreateNoBookmarks)
        ] WdExportCreateBookmarks CreateBookmarks, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(true)
        ] bool DocStructureTags, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(true)
        ] bool BitmapMissingFonts, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.DefaultParameterValueAttribute(false)
        ] bool UseISO19005_1, [
                System.Runtime.InteropServices.InAttribute(),
                System.Runtime.InteropServices.OptionalAttribute(),
                System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)
        ] ref object FixedFormatExtClassPtr);

        // Properties:
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        string Name {
            // DispId 0 is the standard default-value dispatch id, matching DefaultMember on the
            // interface, and the returned BSTR is marshalled into a managed string through this
            // getter, which has no setter.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall), System.Runtime.InteropServices.DispIdAttribute(0)][return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
    }
}
