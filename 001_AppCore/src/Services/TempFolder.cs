/*
 * Deletes a cache folder located under the user's local application data.
 */
using System;
using System.IO;
using Common.Adapter;

namespace App.Core.Services
{
    public class TempFolder : ITempFolder
    {
        private readonly ITempFolderPathProvider _tempFolderPathProvider;
        private readonly IEnvironment _environment;
        private readonly IDirectory _directory;

        public TempFolder(ITempFolderPathProvider tempFolderPathProvider, IEnvironment environment, IDirectory directory)
        {
            _tempFolderPathProvider = tempFolderPathProvider;
            _environment = environment;
            _directory = directory;
        }

        public void Clear()
        {
            // The path is the LocalApplicationData folder joined with the provider's sub-path. If
            // that sub-path is rooted, Path.Combine returns it alone.
            var cachePath = Path.Combine(
                _environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                _tempFolderPathProvider.DotNetTempFolderSubPath);
            
            // A missing folder is left alone, so Clear can be called repeatedly. A folder that
            // exists is removed with all its contents.
            if (_directory.Exists(cachePath))
            {
                _directory.Delete(cachePath, true);
            }
        }
    }
}
