/*
 * Marks or unmarks API paths as multifolders through the API service, catching and logging every
 * failure instead of passing it on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using Core.API.SyncedFolder;

namespace Core.API;

public class MultifolderMarkerRequest : IMultifolderMarkerRequest
{
    private readonly IApiService _apiService;
    private readonly ILogger _logger;

    public MultifolderMarkerRequest(IApiService apiService, ILogger logger)
    {
        _apiService = apiService;
        _logger = logger;
    }

    /// <summary>
    /// Returns false when the request throws, so this overload is the only one that tells the
    /// caller whether it worked.
    /// </summary>
    public async Task<bool> Unmark(string apiPath)
    {
        try
        {
            await _apiService.ExecuteWithAccessTokenAsync(new UnmarkMultifolder(apiPath));
            return true;
        }
        catch (Exception e)
        {
            _logger.Error($"Failed to unmark path ${apiPath} as multifolder", e);
            return false;
        }
    }

    /// <summary>
    /// Paths are handled one after another, and a failure is logged without stopping the rest, so
    /// no failure reaches the caller.
    /// </summary>
    public async Task Unmark(List<string> apiPaths)
    {
        foreach (var apiPath in apiPaths)
        {
            try
            {
                await _apiService.ExecuteWithAccessTokenAsync(new UnmarkMultifolder(apiPath));
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to unmark path ${apiPath} as multifolder", e);
            }
        }
    }

    /// <summary>
    /// Errors are only logged; the caller cannot tell whether marking worked.
    /// </summary>
    public async Task Mark(string apiPath)
    {
        try
        {
            await _apiService.ExecuteWithAccessTokenAsync(new MarkMultifolder(apiPath));
        }
        catch (Exception e)
        {
            _logger.Error($"Failed to mark path ${apiPath} as multifolder", e);
        }
    }
}
