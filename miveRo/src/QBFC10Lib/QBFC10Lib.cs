/*
 * Declares managed views of COM interfaces, so code can build requests through a COM message-set
 * object without a managed implementation. A caller appends a query on IMsgSetRequest, reads that
 * query's OR filter property and fills the filter's IBSTRList of transaction or list IDs. Each
 * step returns a COM interface pointer wrapped as the declared type. Every member is InternalCall,
 * so the runtime forwards the call to the COM object rather than running a managed body, and the
 * DispId values are the dispatch IDs for each member.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Each Append method returns a query interface, and the filter properties declared below are
    /// reached only through the objects these methods return.
    /// </summary>
    [ComImport, Guid("48D843C6-B041-40C9-9049-AA1C5A48FDF0")]
    public interface IMsgSetRequest
    {
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        IReceivePaymentQuery AppendReceivePaymentQueryRq();
        [return: MarshalAs(UnmanagedType.Interface)][DispId(0x1d), MethodImpl(MethodImplOptions.InternalCall)]
        IVendorQuery AppendVendorQueryRq();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3b)][return: MarshalAs(UnmanagedType.Interface)]
        IPurchaseOrderQuery AppendPurchaseOrderQueryRq();
        [DispId(0x43), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        IBillQuery AppendBillQueryRq();
        [DispId(0x48), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        ISalesOrderQuery AppendSalesOrderQueryRq();
        [return: MarshalAs(UnmanagedType.Interface)][DispId(0x55), MethodImpl(MethodImplOptions.InternalCall)]
        IInvoiceQuery AppendInvoiceQueryRq();
        [DispId(0x7c), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        ICustomerQuery AppendCustomerQueryRq();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xcb)][return: MarshalAs(UnmanagedType.Interface)]
        IEmployeeQuery AppendEmployeeQueryRq();
    }

    /// <summary>
    /// This Guid lets the type match the interop assembly's type; the Guid must stay identical.
    /// </summary>
    [ComImport, Guid("089A0248-58A7-48AE-B17E-297095B9E311")]
    public interface IORBillQuery : IQBBase
    {
        /// <summary>
        /// Transaction-based filters expose TxnIDList, while the list-query filters below expose
        /// ListIDList instead. Both are read-only getters at DispId 4 that return an IBSTRList for
        /// the IDs.
        /// </summary>
        [DispId(4)]
        IBSTRList TxnIDList { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [Guid("089A0115-58A7-48AE-B17E-297095B9E311"), ComImport]
    public interface IORCustomerListQuery : IQBBase
    {
        [DispId(4)]
        IBSTRList ListIDList { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("089A0216-58A7-48AE-B17E-297095B9E311")]
    public interface IORInvoiceQuery : IQBBase
    {
        [DispId(4)]
        IBSTRList TxnIDList { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)][DispId(4)] get; }
    }

    [ComImport, Guid("089A0121-58A7-48AE-B17E-297095B9E311")]
    public interface IORListQuery : IQBBase
    {
        [DispId(4)]
        IBSTRList ListIDList { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("089A0227-58A7-48AE-B17E-297095B9E311")]
    public interface IORTxnNoAccountQuery : IQBBase
    {
        [DispId(4)]
        IBSTRList TxnIDList { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [Guid("089A0222-58A7-48AE-B17E-297095B9E311"), ComImport]
    public interface IORTxnQuery : IQBBase
    {
        [DispId(4)]
        IBSTRList TxnIDList { [DispId(4)][return: MarshalAs(UnmanagedType.Interface)][MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport, Guid("089A0125-58A7-48AE-B17E-297095B9E311")]
    public interface IORVendorListQuery : IQBBase
    {
        [DispId(4)]
        IBSTRList ListIDList { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)][DispId(4)] get; }
    }

    /// <summary>
    /// Purchase-order and receive-payment queries share the IORTxnQuery filter at DispId 7. The
    /// sales-order query uses IORTxnNoAccountQuery at that same DispId.
    /// </summary>
    [ComImport, Guid("089A0244-58A7-48AE-B17E-297095B9E311")]
    public interface IPurchaseOrderQuery : IQBBase
    {
        [DispId(7)]
        IORTxnQuery ORTxnQuery { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)][DispId(7)] get; }
    }

    /// <summary>
    /// SetValue takes a managed bool, which COM interop marshals by default as a VARIANT_BOOL, so
    /// true arrives as -1 and false as 0.
    /// </summary>
    [Guid("62D82840-4E5D-4003-9BD7-1B0C6931383A"), ComImport]
    public interface IQBBoolType : IBasicPropertyType
    {
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void SetValue(bool val);
    }

    [Guid("089A0236-58A7-48AE-B17E-297095B9E311"), ComImport]
    public interface IReceivePaymentQuery : IQBBase
    {
        [DispId(7)]
        IORTxnQuery ORTxnQuery { [DispId(7), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [Guid("089A0228-58A7-48AE-B17E-297095B9E311"), ComImport]
    public interface ISalesOrderQuery : IQBBase
    {
        [DispId(7)]
        IORTxnNoAccountQuery ORTxnNoAccountQuery { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)][DispId(7)] get; }
    }

    /// <summary>
    /// The vendor query exposes its ID filter as IORVendorListQuery rather than the customer or
    /// generic list filter, though all three carry the same ListIDList getter at DispId 4.
    /// </summary>
    [ComImport, Guid("089A0126-58A7-48AE-B17E-297095B9E311")]
    public interface IVendorQuery : IQBBase
    {
        [DispId(7)]
        IORVendorListQuery ORVendorListQuery { [DispId(7), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
