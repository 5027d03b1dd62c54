/*
 * Deletes the user key, reporting integer progress as it runs.
 */
using System;

namespace App.Core.Crypt
{
    public interface IUserKeyDeletor
    {
        void Run(IProgress<int> progress);
    }
}
