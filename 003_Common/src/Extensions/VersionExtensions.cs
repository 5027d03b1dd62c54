/*
 * Decides whether a version lies in an inclusive migration range; any null argument yields false.
 */
using System;

namespace Common.Extensions
{
	public static class VersionExtensions
	{
		private const string VersionZeroStr = "0.0.0.0";
		private static readonly Version VersionZero = new Version(VersionZeroStr);

		public static bool IsToBeMigrated(this Version currentVersion,
			Version firstVersionToMigrate,
			Version lastVersionToMigrate)
		{
			return currentVersion != null && firstVersionToMigrate != null && lastVersionToMigrate != null &&
				   currentVersion >= firstVersionToMigrate &&
				   currentVersion <= lastVersionToMigrate;
		}

		public static bool IsToBeMigrated(this Version currentVersion, Version lastVersionToMigrate)
		{
			return IsToBeMigrated(currentVersion, VersionZero, lastVersionToMigrate);
		}
	}
}
