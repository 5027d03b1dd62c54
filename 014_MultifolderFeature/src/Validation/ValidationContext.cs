namespace MultifolderFeature.Validation;

using Core.Services;
using global::Common.Adapter;

/// <summary>
/// Struct describing the context in which a item is validated.
/// </summary>
/// <param name="Path">The path relative to the folder being validated.</param>
/// <param name="DirectoryInfo">The information about the item.</param>
/// <param name="FileSystemEntryAnalysis">The analysis of the file system entry.</param>
public readonly record struct ValidationContext(string Path, IDirectoryInfo DirectoryInfo, IFileSystemEntryAnalysis FileSystemEntryAnalysis);
