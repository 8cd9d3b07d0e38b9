/*
 * Declares the contracts that tree nodes, content grids and profile editors implement, and the
 * status enums the GUI uses for mapping, accounts and uploads. Tree-node and folder-action
 * interfaces extend IRefreshable, so every implementer must also supply Refresh and GetID. Tree
 * nodes link upward through a settable Parent. Grid loaders expose their items as plain lists.
 */
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using System;
using System.Collections.Generic;

namespace weldeRel.Data
{
    public interface IContentGridDisplayLoadable
    {
        List<AldenoDocModel> FilesAndDirectories { get; }
    }
    /// <summary>
    /// Because this extends IRefreshable, a node can be refreshed and identified through this one
    /// interface. PostRefreshAction is settable, so a caller can attach work to a later refresh.
    /// </summary>
    public interface IAldenoTreeViewContentLoadable : IRefreshable
    {
        Action PostRefreshAction { get; set; }
        string FullPath { get; }
        long DocID { get; }
        long CabID { get; }
        DocModelBase Doc { get; }
        /// <summary>
        /// Parent is settable, so whoever builds the tree links each node to the one above it. A
        /// chain of Parent references leads up from any node.
        /// </summary>
        IAldenoTreeViewContentLoadable Parent { get; set; }
        AldenoFileModel FileToSelect { get; set; }
    }
    /// <summary>
    /// Internal, so only this assembly can see or implement it.
    /// </summary>
    internal interface IAldenoTreeViewServerCallable
    {
        void LoadContentFromServer(bool isGoToLocation);
    }
    public interface IProfileEditable
    {
        string DisplayName { get; set; }
        string UserOwnerName { get; set; }
        string UserAssignedName { get; set; }
        bool ShowWorkflowData { get; set; }
        string PhysicalFileName { get; set; }
        bool ShowPhysicalFileName { get; set; }
        void RefreshWorkflow();
        /// <summary>
        /// Attributes is settable and is paired with the AttributesChanged event, which gives
        /// listeners a separate hook for changes to the attributes.
        /// </summary>
        List<GUI.Client.AldenoAttributeModel> Attributes { get; set; }
        weldeRel.Data.Profiling.AldenoProfile Profile { get; set; }
        bool OpenCanEditProfile { get; }
        event Action AttributesChanged;
        event Action<AldenoDoc> OnSaveDoc;
        void SaveProfileData();
        void LoadProfileData();
        /// <summary>
        /// The overload takes a forceRefresh flag, so callers can choose between the parameterless
        /// load and an explicit refresh request.
        /// </summary>
        void LoadProfileData(bool forceRefresh);
    }
    public interface IProfileReadable
    {
        string Name { get; set; }
    }
    public interface IRefreshable
    {
        void Refresh();
        long GetID();
    }
    public interface IMelreRaContentGridDisplayLoadable
    {
        List<AldenoMelreRaFileModel> MelreRaFiles { get; }
    }
    /// <summary>
    /// Extends IRefreshable, so folder nodes can be refreshed after AldenoDirectoryCreate or Delete.
    /// </summary>
    public interface ITreeViewViewFolderActions : IRefreshable
    {
        void AldenoDirectoryCreate(AldenoDirectory theDir);
        void Delete();
    }
}
namespace weldeRel.GUI
{
    /// <summary>
    /// Values run 0 to 5 in order. The alias correct equals Valid, value 4, so comparing against
    /// either name gives the same result.
    /// </summary>
    public enum MappedState
    {
        Unmapped,
        InvalidWrongAccount,
        InvalidUnavailable,
        InvalidLoggedOut,
        Valid,
        NeedToRemap,
        // the name the callers use
        correct = Valid
    }

    /// <summary>
    /// Ready is 0, so an unset AccountStatusType field reads as Ready, and also as OK, which shares
    /// that value.
    /// </summary>
    public enum AccountStatusType
    {
        Ready,
        InvalidEmail,
        DuplicateEmail,
        // other names the callers use
        OK = Ready,
        Invalid = InvalidEmail,
        Duplicate = DuplicateEmail
    }
}

namespace weldeRel.GUI
{
    /// <summary>
    /// queued is 0, so a new status field starts as queued, which Waiting also names. The
    /// capitalised aliases map one to one onto values 0 to 6. Stopped is the only alias whose word
    /// differs from its target, canceled.
    /// </summary>
    public enum FileUploadStatus
    {
        queued,
        initializing,
        uploading,
        completed,
        canceling,
        canceled,
        error,
        // other names the callers use (ToString() still gives the lowercase words above)
        Waiting = queued,
        Initializing = initializing,
        Uploading = uploading,
        Completed = completed,
        Canceling = canceling,
        Stopped = canceled,
        Error = error
    }
}
