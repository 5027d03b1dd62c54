namespace Core.Services;

public class UriBuilder : IUriBuilder
{
    /// <summary>
    /// Joins the non-empty parameters with '&amp;': ("a=1", "", "b=2") gives "a=1&amp;b=2".
    /// </summary>
    public string CombineQueryParams(params string[] queryParams) =>
        string.Join("&", queryParams.Where(p => !string.IsNullOrEmpty(p)));
}
