using System;
using Common.DB.Models;
using Common.Enumerations;
using Common.Extensions;

namespace Core.Models;

/// <summary>
/// Model to contain info of a file or folder.
/// <br />It contains all cached database row values when object is coming from database or prepare for insert.
/// </summary>
public class FileSystemEntry : LocalMember, ICloneable
{
    private string _parentLuid;

    /// <summary>
    /// The constructor.
    /// </summary>
    public FileSystemEntry()
    {
    }

    /// <summary>
    /// Copies every listed field from the stored record, including the encryption fields (IsCrypt,
    /// EncryptedName, EncryptedBytes, KeyId, OverflowId). ParentLuid, Path and DbAction are not
    /// part of the record and stay at their defaults.
    /// </summary>
    public FileSystemEntry(IReadonlyLocalMember localMember)
    {
        Attributes = localMember.Attributes;
        Chash = localMember.Chash;
        CreationTime = localMember.CreationTime;
        DeletionPending = localMember.DeletionPending;
        IsCrypt = localMember.IsCrypt;
        EncryptedName = localMember.EncryptedName;
        EncryptedBytes = localMember.EncryptedBytes;
        FileGuid = localMember.FileGuid;
        HasDirs = localMember.HasDirs;
        Id = localMember.Id;
        Luid = localMember.Luid;
        Mhash = localMember.Mhash;
        ModificationTime = localMember.ModificationTime;
        Name = localMember.Name;
        Nhash = localMember.Nhash;
        ParentId = localMember.ParentId;
        Pid = localMember.Pid;
        Readable = localMember.Readable;
        Size = localMember.Size;
        SubscriptionType = localMember.SubscriptionType;
        IsFolder = localMember.IsFolder;
        Writable = localMember.Writable;
        KeyId = localMember.KeyId;
        OverflowId = localMember.OverflowId;
        PermissionCheckRequired = localMember.PermissionCheckRequired;
    }

    /// <summary>
    /// Locale ID that the folder which contains the file or folder.
    /// <br />Value is cached if this object is coming from database. 
    /// </summary>
    public string ParentLuid
    {
        get
        {
            // PreventDuplicate runs on both read and write, so a value stored in _parentLuid by
            // any route is still passed through it when read.
            return _parentLuid.PreventDuplicate();
        }
        set
        {
            _parentLuid = value.PreventDuplicate();
        }
    }

    /// <summary>
    /// Path of this file or folder.
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// Possible database operations or no action.
    /// </summary>
    public DbAction DbAction { get; set; }

    /// <summary>
    /// Creates a shallow copy of the current System::Object.
    /// </summary>
    /// <returns>
    /// A shallow copy of the current System::Object.
    /// </returns>
    public object Clone()
    {
        // This is a shallow copy: the clone shares any reference-typed property values with this
        // instance, so changing such an object through one affects both.
        return MemberwiseClone();
    }

    /// <summary>
    /// Update this instance properties with given FileSystemEntry's.
    /// </summary>
    /// <param name="fse">FileSystemEntry</param>
    public void Update(FileSystemEntry fse)
    {
        // Copies the non-encryption fields plus ParentLuid, Path and DbAction. IsCrypt,
        // EncryptedName, EncryptedBytes, KeyId and OverflowId keep this instance's current values.
        Attributes = fse.Attributes;
        Chash = fse.Chash;
        CreationTime = fse.CreationTime;
        DeletionPending = fse.DeletionPending;
        FileGuid = fse.FileGuid;
        HasDirs = fse.HasDirs;
        Id = fse.Id;
        Luid = fse.Luid;
        Mhash = fse.Mhash;
        ModificationTime = fse.ModificationTime;
        Name = fse.Name;
        Nhash = fse.Nhash;
        ParentId = fse.ParentId;
        Pid = fse.Pid;
        Readable = fse.Readable;
        Size = fse.Size;
        SubscriptionType = fse.SubscriptionType;
        IsFolder = fse.IsFolder;
        Writable = fse.Writable;
        // The value passes through the ParentLuid setter, so it is normalised again on assignment.
        ParentLuid = fse.ParentLuid;
        Path = fse.Path;
        DbAction = fse.DbAction;
        PermissionCheckRequired = fse.PermissionCheckRequired;
    }

    /// <summary>
    /// Convert this FileSystemEntry object into LocalMember object.
    /// </summary>
    /// <returns>LocalMember</returns>
    public LocalMember ToLocalMember()
    {
        // Only these fields go into the record. ParentLuid, Path, DbAction and the encryption
        // fields are not carried into the returned LocalMember.
        return new LocalMember
        {
            Attributes = Attributes,
            Chash = Chash,
            CreationTime = CreationTime,
            DeletionPending = DeletionPending,
            FileGuid = FileGuid,
            HasDirs = HasDirs,
            Id = Id,
            Luid = Luid,
            Mhash = Mhash,
            ModificationTime = ModificationTime,
            Name = Name,
            Nhash = Nhash,
            ParentId = ParentId,
            Pid = Pid,
            Readable = Readable,
            Size = Size,
            SubscriptionType = SubscriptionType,
            IsFolder = IsFolder,
            Writable = Writable,
            PermissionCheckRequired = PermissionCheckRequired
        };
    }
}
