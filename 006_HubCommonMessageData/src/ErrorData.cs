namespace Hub.Common.MessageData
{
    /// <summary>
    /// One backup or restore error: the OperationExecutionError name and the local path.
    /// </summary>
    public class ErrorData
    {
        public string Reason { get; set; }
        public string Path { get; set; }
    }
}
