/*
 * Result holders: one is a file-system conversion result with its validation errors, and the other
 * pairs an API member with a cloud member. The error list is created by the constructor and cannot
 * be replaced.
 */
using Common.DB.Models;
using Common.Enumerations;
using Core.Models;

namespace Sync;

public class FileSystemInfoConverterResult
{
    public FileSystemInfoConverterResult()
    {
        ValidationErrors = new();
    }

    public FileSystemInfoConverterResult
        (OperationExecutionError error) : this() =>
        ValidationErrors.Add(error);

    public FileSystemEntry Result { get; set; }
    public List<OperationExecutionError> ValidationErrors { get; }
}

public class HandleFileFolderResult
{
    public ApiMember ApiMember { get; set; }
    public CloudMember CloudMember { get; set; }
}
