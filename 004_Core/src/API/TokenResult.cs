namespace Core.API;

/// <summary>
/// Outcome of a token lookup: Success with the token in Model, or the reasons in Messages.
/// </summary>
public class TokenResult<T> where T : BaseToken
{
    public bool Success { get; set; }
    public T Model { get; set; }
    public List<string> Messages { get; } = new();
}
