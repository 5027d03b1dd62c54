namespace Core.API;

/// <summary>
/// A failed API call, classified by ApiError, with the HTTP status when the server answered.
/// </summary>
public class ApiException : Exception
{
    public ApiException()
    {
    }

    public ApiException(Exception innerException) : base(innerException?.Message, innerException)
    {
    }

    public ApiErrorState ApiError { get; set; }

    public int HttpStatusCode { get; set; }
}

/// <summary>
/// The server answered 507: the user's storage is full.
/// </summary>
public class InsufficientStorageException : Exception
{
    public InsufficientStorageException() : base("Insufficient storage on the server.")
    {
    }
}
