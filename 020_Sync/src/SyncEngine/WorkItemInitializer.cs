/*
 * Builds the work item for one member of a sync pass. If a cloud record exists but no local one,
 * the item is built at once without metadata. Otherwise the API member first gets a local name,
 * from crypt metadata or its plain name, and then a mapped local path. A lost internet connection
 * is rethrown. Any other failure is logged, and the item is still returned with the name as
 * fallback.
 */
using System.Net;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Logging;
using Core.Services;
using Sync.Crypt;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class WorkItemInitializer : IWorkItemInitializer
{
	private readonly ILogger _logger;
	private readonly IMetadataCollector _metadataCollector;
	private readonly IR2LPathMapper _r2LPathMapper;
	private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;

	public WorkItemInitializer(
		IMetadataCollector metadataCollector,
		IR2LPathMapper r2LPathMapper,
		ILogger logger,
		IWebExceptionAnalyzer webExceptionAnalyzer)
	{
		_metadataCollector = metadataCollector;
		_r2LPathMapper = r2LPathMapper;
		_logger = logger;
		_webExceptionAnalyzer = webExceptionAnalyzer;
	}

	public async Task<SyncPassWorkItem> InitWorkItem(ApiMember apiMember, CloudMember? cloudMember,
		LocalMember? localMember, LocalMember? parentLocalMember,
		IDictionary<string, ApiMember>? currentLevelApiMember,
		ISyncSession syncSession)
	{
		// Cloud record without a local one: no name or path is attached. For example, cloudMember
		// set and localMember null skips all metadata work.
		if (IsL2RDeleteScenario(cloudMember, localMember))
			return CreateSyncPassWorkItem(apiMember, cloudMember, parentLocalMember, localMember);

		try
		{
			if (_metadataCollector.ShouldAttachCryptMetadata(apiMember))
				await AttachCryptMetadata(apiMember, cloudMember, localMember, currentLevelApiMember, syncSession);
			else
				apiMember.LocalName = apiMember.Name;

			MapAndAttachLocalPath(apiMember);
		}
		catch (WebException e) when (_webExceptionAnalyzer.IsInternetConnectionLost(e))
		{
			// Only a lost connection propagates; other web errors fall to the general handler
			// below.
			throw;
		}
		catch (Exception e)
		{
			// ??= keeps a LocalName set before the failure and otherwise falls back to Name;
			// LocalPath may stay unset.
			apiMember.LocalName ??= apiMember.Name;
			_logger.Error("Error occurred while completing ApiMember metadata for: " + apiMember.Name + ".", e);
		}

		// A missing parent is only logged; the item is still created.
		if (parentLocalMember == null)
			_logger.Warn("WorkItemInitializer: Initializing SyncPassWorkItem with ParentLocalMember null for ApiMember {0}",
				apiMember);

		return CreateSyncPassWorkItem(apiMember, cloudMember, parentLocalMember, localMember);
	}

	private static SyncPassWorkItem CreateSyncPassWorkItem(ApiMember apiMember, CloudMember? cloudMember,
		LocalMember? parentLocalMember, LocalMember? localMember)
	{
		return new SyncPassWorkItem
		{
			ApiMember = apiMember,
			DeleteMemberLocallyAfterRecursion = false,
			SyncOperationResult = new SyncOperationResult(),
			LocalMember = localMember,
			CloudMember = cloudMember,
			SyncableState = new SyncableState(),
			ParentLocalMember = parentLocalMember
		};
	}

	private static bool IsL2RDeleteScenario(IReadonlyBaseMember? cloudMember, IReadonlyBaseMember? localMember)
	{
		return cloudMember != null && localMember == null;
	}

	private async Task AttachCryptMetadata(ApiMember apiMember, CloudMember? cloudMember, LocalMember? localMember,
		IDictionary<string, ApiMember>? currentLevelApiMember, ISyncSession syncSession)
	{
		// When no download is needed, crypt metadata is copied from the local member instead.
		if (!_metadataCollector.ShouldDownloadCryptMetaData(apiMember, cloudMember, localMember, currentLevelApiMember))
		{
			_metadataCollector.AttachCryptMetadataFromLocalMember(apiMember, localMember);
			return;
		}

		// Metadata that was cleaned up is downloaded, then any pieces still missing are fetched;
		// otherwise only the plain API download runs.
		if (_metadataCollector.ShouldDownloadMetadataThatHaveBeenCleanedUp(localMember, syncSession))
		{
			await _metadataCollector.AttachCryptMetadataFromApi(apiMember);
			await _metadataCollector.AttachMissingCryptMetadataFromApi(apiMember, cloudMember, localMember,
				"AttachCryptMetadata");
		}
		else
		{
			await _metadataCollector.AttachCryptMetadataFromApi(apiMember);
		}
	}

	private void MapAndAttachLocalPath(ApiMember apiMember) => apiMember.LocalPath = _r2LPathMapper.Map(apiMember);
}
