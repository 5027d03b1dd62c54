/*
 * Picks a free name for an uploaded file by adding or raising a " (n)" copy number before the
 * extension, and separately judges whether two modification times differ. The name finder reads
 * any trailing copy number through its private overload. It then counts up and asks the injected
 * IFile about each candidate in the folder until one does not exist. The comparer holds no state.
 */
using System;
using System.Linq;
using Common.Adapter;
using IO = System.IO;

namespace App.Core.CameraUpload
{
    public class ConflictNameParameters
    {
        public string BaseName { get; set; }
        public int CopyNumber { get; set; }
    }

    public class CameraUploadDateTimeComparer : ICameraUploadDateTimeComparer
    {
        /// <summary>
        /// Largest whole-hour gap still taken as the same time in ChangedByMtime; a gap of exactly
        /// 12 hours is not more than this.
        /// </summary>
        private const int AcceptableDiffHoursRange = 12;

        public bool ChangedByMtime(DateTime? fileMtime, DateTime? deviceFileMtime)
        {
            var diff = fileMtime - deviceFileMtime;
            if (diff == null) return false;

            // A differing minute or second means changed. When both match, the gap is whole hours
            // plus sub-second parts: for example, 10:15:30 against 13:15:30 is a 3-hour gap and
            // counts as unchanged.
            if (deviceFileMtime.Value.Minute != fileMtime.Value.Minute) return true;
            if (deviceFileMtime.Value.Second != fileMtime.Value.Second) return true;
            if (Math.Abs(diff.Value.TotalHours) > AcceptableDiffHoursRange) return true;

            return false;
        }
    }

    public class CameraUploadNonConflictingNameFinder : ICameraUploadNonConflictingNameFinder
    {
        private readonly IFile _file;

        public CameraUploadNonConflictingNameFinder(IFile file)
        {
            _file = file;
        }
        public string GetFileNameAndConflictNumber(string folderPath, string fileName)
        {
            string fileNameWithoutExtension = IO.Path.GetFileNameWithoutExtension(fileName);
            string extension = IO.Path.GetExtension(fileName);

            ConflictNameParameters conflictNameParameters = GetFileNameAndConflictNumber(fileNameWithoutExtension);
            if (conflictNameParameters == null)
            {
                conflictNameParameters = new ConflictNameParameters();
                conflictNameParameters.BaseName = fileNameWithoutExtension;
                conflictNameParameters.CopyNumber = 0;
            }

            string newName;
            do
            {
                // Incremented before the first name is built, so the first candidate is one above
                // the parsed number: "photo (2).jpg" tries "photo (3).jpg" first, and "IMG.jpg"
                // starts at "IMG (1).jpg".
                conflictNameParameters.CopyNumber++;
                newName = GetNewName(conflictNameParameters.BaseName, conflictNameParameters.CopyNumber, extension);
            }
            while (_file.Exists(IO.Path.Combine(folderPath, newName)));

            return newName;
        }

        private static string GetNewName(string name, int num, string extensionWithDot)
        {
            return $"{name} ({num.ToString()}){extensionWithDot}";
        }

        private static ConflictNameParameters GetFileNameAndConflictNumber(string name)
        {
            var startBracket = name.LastIndexOf('(');
            var endBracket = name.LastIndexOf(')');

            if (!BracketPositionedCorrect(name, endBracket, startBracket))
                return null;

            var number = name.Substring(startBracket + 1, endBracket - startBracket - 1);

            if (number.Any(c => !char.IsNumber(c)))
                return null;

            // Empty brackets and numbers too large for int fail here, and the whole name is then
            // used as the base, so "a ()" becomes "a () (1)".
            if (!int.TryParse(number, out int copyNum))
                return null;

            if (copyNum <= 0)
                return null;

            // Strips one space before the bracket, so both "a (3)" and "a(3)" give base "a" and
            // the next name "a (4)".
            return new ConflictNameParameters
            {
                BaseName = name.Substring(0, startBracket > 0 && name[startBracket - 1] == ' ' ? startBracket - 1 : startBracket),
                CopyNumber = copyNum
            };
        }

        private static bool BracketPositionedCorrect(string name, int endBracket, int startBracket)
        {
            return Found(endBracket) && Found(startBracket) && startBracket < endBracket && EndsWithBracket(name, endBracket);
        }

        private static bool Found(int endBracket)
        {
            return endBracket != -1;
        }

        private static bool EndsWithBracket(string name, int endBracket)
        {
            return endBracket == name.Length - 1;
        }
    }
}
