/*
 * Maps UUID strings sent by the UI to CancellationTokenSources. A long-running action registers a
 * token under a UUID, and a later, separate request cancels it by the same UUID. Both operations
 * reject a null or empty UUID with ArgumentNullException. Expected paths log at Debug level, and
 * unexpected ones log at Warn.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Common.Extensions;
using Common.Logging;

namespace App.Core.HubCommunication.Backup
{
    public class CancellationService : ICancellationService
    {
        /// <summary>
        /// Entries are added here but never removed, so a UUID keeps its source for the lifetime of
        /// this service.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> _cancellationTokens;
        private readonly ILogger _logger;

        public CancellationService(ILogger logger)
        {
            _logger = logger;
            _cancellationTokens = new Dictionary<string, CancellationTokenSource>();
        }

        public CancellationToken RegisterCancellationToken(string uuid)
        {
            if (uuid.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(uuid));
            }

            // Registering an existing UUID returns the same token instead of a new one. If that
            // UUID was already cancelled, the caller gets a token that is already cancelled.
            if (_cancellationTokens.ContainsKey(uuid) == false)
            {
                var tokenSource = new CancellationTokenSource();
                _cancellationTokens.Add(uuid, tokenSource);
                Log($"CancellationTokenSource {uuid} added.");
                return tokenSource.Token;
            }

            Log($"CancellationTokenSource {uuid} already existing.", true);
            return _cancellationTokens[uuid].Token;
        }

        public void Cancel(string uuid)
        {
            if (uuid.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(uuid));
            }

            // A cancel that arrives before the matching registration finds no entry. It only warns
            // and does not affect a token registered later.
            if (_cancellationTokens.ContainsKey(uuid))
            {
                _cancellationTokens[uuid].Cancel();
                Log($"CancellationTokenSource {uuid} cancelled.");
            }
            else
            {
                Log($"CancellationTokenSource {uuid} not existing!", true);
            }
        }

        private void Log(string message, bool isWarning = false)
        {
            if (!isWarning)
            {
                _logger.Debug($"CancellationService: {message}");
            }
            else
            {
                _logger.Warn($"CancellationService: {message}");
            }
        }
    }
}
