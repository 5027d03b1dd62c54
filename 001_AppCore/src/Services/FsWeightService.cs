/*
 * Estimates the work of a copy: each file weighs its size plus one, and each folder weighs one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.Services
{
    public class FsWeightService : IFsWeightService
    {
        public long GetWeightToCopy(IEnumerable<Tuple<long, bool>> fsEntries)
        {
            // Item2 true marks a file and Item1 gives its size. A 100-byte file plus one folder
            // gives 101 + 1 = 102, and no entries give 0.
            return fsEntries.Sum(fsEntry => fsEntry.Item2 ? GetWeightOfFile(fsEntry.Item1) : GetWeightOfFolder());
        }

        public long GetWeightOfFolder()
        {
            return 1;
        }

        public long GetWeightOfFile(long size)
        {
            return size + 1;
        }
    }
}
