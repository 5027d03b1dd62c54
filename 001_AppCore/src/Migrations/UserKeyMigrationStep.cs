/*
 * Repairs stored user key files that fail to import. For each user from the repository it decrypts
 * account and key password, builds the key file path under local app data, and reads the file when
 * it exists. It leaves the key alone if it already imports, is longer than 49 bytes, or still
 * fails to import after the fixer runs; only a repaired key that imports is written back. A
 * failure for one user is logged and the next user is tried.
 */
using System;
using System.IO;
using Common.Logging;
using App.Core.Services;
using Common.Adapter;
using Common.DB.Encryption;
using Common.IoC;
using Core.DB;
using Crypt;
using System.Collections.Generic;
using Common.DB.Models;

namespace App.Core.Migrations
{
	/// <summary>
	/// This Migration-Step removes invalid bytes in all existing user keys
	/// </summary> 
	public class UserKeyMigrationStep : IMigrationStep
	{
		private readonly ILogger _logger;
		private readonly IFile _file;
		private readonly string _localAppDataFolderName;
		private readonly IUserEncryption _userEncryption;
		private readonly IUserRepository _userRepository;
		private readonly IUserKeyImporter _userKeyImporter;
		private readonly Crypt.UserKeyFixer.IUserKeyFixer _userKeyFixer;
	
		private const string UserKeyFileName = "userkey.k";

		/// <summary>
		/// Apart from logger, folder name and file adapter, dependencies are resolved from
		/// IoCContainer here, so the container must be set up before this step is constructed.
		/// </summary>
		public UserKeyMigrationStep(ILogger logger, string localAppDataFolderName, IFile file)
		{
			_logger = logger;
			_localAppDataFolderName = localAppDataFolderName;
			_userEncryption = IoCContainer.Resolve<IUserEncryption>();
			_userRepository = IoCContainer.Resolve<IUserRepository>();
			_userKeyImporter = IoCContainer.Resolve<IUserKeyImporter>();
			_userKeyFixer = IoCContainer.Resolve<Crypt.UserKeyFixer.IUserKeyFixer>();
			_file = file;
		}

		public MigrationResult Execute()
		{
			try
			{
				MigrateAllUserKeys();
				return MigrationResult.Success;
			}
			catch (Exception e)
			{
				_logger.Warn("Failed to execute migration UserKeyMigrationStep", e);
				return MigrationResult.Failed;
			}
		}

		private void MigrateAllUserKeys()
		{
			foreach (User user in GetAllUser())
			{
				try
				{
					string account = _userEncryption.DecryptValue(user.Account);
					string userKeyPassword = _userEncryption.DecryptValue(user.UserKeyPassword);
					string userKeyPath = GetUserKeyFilePath(account);
					if (File.Exists(userKeyPath))
					{
						MigrateUserKey(userKeyPath, userKeyPassword);
					}
				}
				catch (Exception e)
				{
					_logger.Warn("Failed to migrate user key for " + user.Account + ": " + e.Message);
				}
			}
		}

		private string GetUserKeyFilePath(string account)
		{
			// For account acc1 and folder name AppData this yields
			// <LocalApplicationData>/AppData/Data/acc1/userkey.k, with the account taken in
			// decrypted form.
			return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _localAppDataFolderName, "Data"), account, UserKeyFileName);
		}

		private IEnumerable<User> GetAllUser()
		{
			return _userRepository.GetAll();
		}

		private void MigrateUserKey(string userKeyPath, string userKeyPassword)
		{
			byte[] keyBytes = _file.ReadAllBytes(userKeyPath);

			if (UserKeyIsValid(keyBytes, userKeyPassword))
			{
				_logger.Info("User Key intact. No Migration required.");
				return;
			}

			if (UserKeyTooBig(keyBytes))
			{
				//too big for our known lengths. Do not migrate.
				_logger.Warn($"Unexpected UserKey length: {keyBytes.Length}. Do not migrate.");
				return;
			}

			byte[] fixedUserKeyBytes = _userKeyFixer.GetFixedUserKeyBytes(keyBytes);

			if (!UserKeyIsValid(fixedUserKeyBytes, userKeyPassword))
			{
				_logger.Error("Could not fix UserKey. Do not override existing one");
				return;
			}

			_logger.Info("Fixed UserKey, override existing one");
			_file.WriteAllBytes(userKeyPath, fixedUserKeyBytes);
		}
		
		/// <summary>
		/// A 50-byte key is skipped, while a 49-byte one still goes to the fixer.
		/// </summary>
		private static bool UserKeyTooBig(byte[] keyBytes)
		{
			return keyBytes.Length > 49;
		}

		/// <summary>
		/// Validity means the importer accepts the bytes with the password; only CryptException
		/// counts as invalid, and other exceptions propagate to the per-user catch in
		/// MigrateAllUserKeys.
		/// </summary>
		private bool UserKeyIsValid(byte[] keyBytes, string userKeyPassword)
		{
			try
			{
				_userKeyImporter.ImportKeyPair(keyBytes, userKeyPassword);
				return true;
			}
			catch (CryptException)
			{
				return false;
			}
		}
	}
}
