/*
 * Pairs an operation execution error with an optional local path, and compares two items by both
 * values.
 */
using Common.Enumerations;
using System;

namespace App.Core.BackupAndRestore.ErrorHandling
{
    public class BackupErrorItem : IEquatable<BackupErrorItem>
    {
        public OperationExecutionError OperationExecutionError { get; set; }
        public string? LocalPath { get; set; }

        /// <summary>
        /// Two items are equal only when other is non-null, the errors are equal, and the paths
        /// match by ordinal, case-sensitive string comparison.
        /// </summary>
        public bool Equals(BackupErrorItem? other)
        {
            if (other != null && OperationExecutionError.Equals(other.OperationExecutionError))
            {
                return LocalPath.Equals(other.LocalPath);
            }

            return false;
        }
    }
}
