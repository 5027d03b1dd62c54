/*
 * Creates the multifolder's root directory on the server by path through the API service, using an
 * access token, and maps the returned directory info to an ApiMember. Every failure is logged and
 * surfaced as an exception, so a caller never receives a partial result.
 */
using AutoMapper;
using Core.API;
using Common.DB.Models;
using MultifolderFeature.Exceptions;
using Common.Logging;

namespace MultifolderFeature.Remote;

public class MultifolderRemoteCreator : IMultifolderRemoteCreator
{
    private readonly IApiService _apiService;
    private readonly IMapper _mapper;
    private readonly ILogger _logger;

    public MultifolderRemoteCreator(IApiService apiService, IMapper mapper, ILogger logger)
    {
        _apiService = apiService;
        _mapper = mapper;
        _logger = logger;
    }

    public async Task<ApiMember> CreateMultifolderRemoteRoot(string remotePath)
    {
        GetDirInfoResponse apiMember;
        try
        {
            apiMember = await _apiService.ExecuteWithAccessTokenAsync(new CreateDirByPath(remotePath));
        }
        catch (InsufficientStorageException e)
        {
            _logger.Error("Could not create multifolder remote root", e);
            // Rethrown unchanged so callers can still tell insufficient storage apart from other
            // failures.
            throw;
        }
        catch (Exception e)
        {
            _logger.Error("Could not create multifolder remote root", e);
            // Every other exception becomes a MultifolderAddFailure with no inner exception, so
            // the original cause survives only in the log.
            throw new MultifolderAddFailure();
        }

        return _mapper.Map<ApiMember>(apiMember);
    }
}
