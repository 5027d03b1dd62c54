/*
 * Splits a failing item's path into its name and parent folder for sync error notifications. Two
 * predicates tell a caller, for each error kind, whether to use the server path and the item's own
 * name. Server paths go through the server path service and use '/' separators, while local paths
 * are split here on the platform separator. Blank input yields null from both splitters.
 */
using System;
using System.Collections.Generic;

using Common.Enumerations;
using Common.Logging;
using Common.Services.AppService;
using Core.Sync;
using Core.Services;
using App.Core.Models;


namespace App.Core.Services;

public class SyncErrorNotificationService : ISyncErrorNotificationService
{
    private readonly ILogger _logger;
    private readonly IServerPathService _serverPathService;

    public SyncErrorNotificationService(ILogger logger, IServerPathService serverPathService)
    {
        _logger = logger;
        _serverPathService = serverPathService;
    }

    public bool ShouldUseApiPath(OperationExecutionError error)
    {
        // The server path is used for read-only errors and for errors about a missing share or
        // missing destination; every other kind returns false.
        return error is OperationExecutionError.DestinationIsReadOnly or OperationExecutionError.SourceShareNoLongerExist or OperationExecutionError.SourceShareIsReadOnly or OperationExecutionError.DestinationShareNoLongerExist or OperationExecutionError.DestinationShareIsReadOnly or OperationExecutionError.DestinationPathDoesNotExist;
    }

    public bool ShouldUseErrorItemName(OperationExecutionError error)
    {
        return error is OperationExecutionError.DestinationIsReadOnly;
    }

    public FilesystemEntryInfo GetNameAndParentPathForApiPath(string apiPath)
    {
        if (string.IsNullOrWhiteSpace(apiPath))
        {
            return null;
        }

        try
        {
            // The trailing '/' is dropped so that a folder path still yields its own name.
            // ParentPath always ends in '/', since one is appended to whatever directory the
            // service returns.
            var trimmedRemotePath = apiPath.TrimEnd('/');
            var fileOrFolderName = _serverPathService.GetFileName(trimmedRemotePath);
            var parentFolderPath = _serverPathService.GetRemoteDirectoryPath(trimmedRemotePath);
            return new FilesystemEntryInfo
            {
                Name = fileOrFolderName,
                ParentPath = parentFolderPath + "/"
            };
        }
        catch(Exception ex)
        {
            // A path the service cannot handle is logged at Info and treated as having no info.
            _logger.Info("Cannot show info about sync error for api path {0}", apiPath, ex);
            return null;
        }
    }

    private static string GetFileOrFolderName(string localFullPath)
    {
        if (string.IsNullOrEmpty(localFullPath))
        {
            return "";
        }

        var splittedPath = localFullPath.Split(System.IO.Path.DirectorySeparatorChar);

        // The last split segment is the name; a path with no separator returns the whole string.
        return splittedPath[^1];
    }

    public FilesystemEntryInfo GetNameAndParentPathForLocalPath(string localPath)
    {
        if (string.IsNullOrWhiteSpace(localPath))
        {
            return null;
        }

        // Trailing separators are removed first so a folder path such as "C:\x\y\" yields the
        // name "y" rather than an empty name.
        var trimmedLocalPath = localPath.TrimEnd(System.IO.Path.DirectorySeparatorChar);
        var fileOrFolderName = GetFileOrFolderName(trimmedLocalPath);
        // A path made only of separators trims to empty, which gives an empty name and an empty
        // parent.
        var parentFolderPath = GetParentFolderPath(trimmedLocalPath, fileOrFolderName.Length);
        return new FilesystemEntryInfo
        {
            Name = fileOrFolderName,
            ParentPath = parentFolderPath
        };
    }

    private static string GetParentFolderPath(string localFullPath, int fileNameLength)
    {
        if (string.IsNullOrEmpty(localFullPath))
        {
            return "";
        }

        // The parent keeps its trailing separator: "C:\x\y" with name "y" (length 1) gives
        // "C:\x\". A path with no separator gives an empty parent.
        return localFullPath.Remove(localFullPath.Length - fileNameLength, fileNameLength);
    }
}
