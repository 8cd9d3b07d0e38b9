namespace QBFC10Lib {
    using System.Runtime.InteropServices;
    
    
    // Defines values for ENOpenMode.
    public enum ENOpenMode {
        /// <summary>
        /// These values must match the COM type library, because they cross the interop boundary as
        /// integers.
        /// </summary>
        omSingleUser = 0,
        omMultiUser = 1,
        omDontCare = 2,
    }
    
    // Defines values for ENConnectionType.
    public enum ENConnectionType {
        /// <summary>
        /// These values must match the COM type library and must not be renumbered.
        /// </summary>
        ctUnknown = 0,
        ctLocalQBD = 1,
        ctRemoteQBD = 2,
        ctLocalQBDLaunchUI = 3,
        ctRemoteQBOE = 4,
    }
    
    // Interface definition for BSTRList
    [ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("7ACA7F17-9AAF-4FD7-A91C-BB23E5738028")]
    public interface IBSTRList : IQBBase {
        
        
        // Appends addValue to the end of the existing list.
        [DispId(4)]
        void Add(
            [MarshalAs(UnmanagedType.BStr)] string addValue);
    }
    
    // Interface definition for IBillQuery
    [ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("089A0249-58A7-48AE-B17E-297095B9E311")]
    public interface IBillQuery : IQBBase {
        
        // Specifies OR conditions for specific bill fields.
        [DispId(7)]
        IORBillQuery ORBillQuery {
            // DispId values must match the COM type library, because late-bound calls are
            // dispatched by these numbers.
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        // Specifies whether line items should be included in the query response.
        [DispId(8)]
        IQBBoolType IncludeLineItems {
            // This property is get-only. Callers set the returned IQBBoolType object rather than
            // assigning the property.
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        // Specifies whether linked transactions should be included in the query response.
        [DispId(9)]
        IQBBoolType IncludeLinkedTxns {
            // This property is get-only. Callers set the returned IQBBoolType object rather than
            // assigning the property.
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
    // Interface definition for ICustomerQuery
    [ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("089A0116-58A7-48AE-B17E-297095B9E311")]
    public interface ICustomerQuery : IQBBase {
        
        // Returns manual query parameters if set.
        [DispId(7)]
        IORCustomerListQuery ORCustomerListQuery {
            // This property is get-only. The returned object is filled in to narrow the query.
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
    // Interface definition for IEmployeeQuery
    [ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("089A0122-58A7-48AE-B17E-297095B9E311")]
    public interface IEmployeeQuery : IQBBase {
        
        // Specifies OR conditions for EmployeeList fields.
        [DispId(5)]
        IORListQuery ORListQuery {
            // This property is get-only. The returned object is filled in to narrow the query.
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
    // Interface definition for IInvoiceQuery
    [ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("089A0217-58A7-48AE-B17E-297095B9E311")]
    public interface IInvoiceQuery : IQBBase {
        
        // Specifies OR conditions for Invoice and refund fields.
        [DispId(7)]
        IORInvoiceQuery ORInvoiceQuery {
            // This property is get-only. The returned object is filled in to narrow the query.
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
