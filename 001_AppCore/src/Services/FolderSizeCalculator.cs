/*
 * Measures a folder's total size in megabytes by summing file lengths recursively through every
 * subfolder.
 */
using System.IO;
using Common.Adapter;

namespace App.Core.Services;

public class FolderSizeCalculator : IFolderSizeCalculator
{
    private readonly IDirectoryInfoFactory _directoryInfoFactory;

    public FolderSizeCalculator(IDirectoryInfoFactory directoryInfoFactory)
    {
        _directoryInfoFactory = directoryInfoFactory;
    }

    public double GetSizeInMB(string directoryPath)
    {
        var directoryInfo = _directoryInfoFactory.NewDirectoryInfo(directoryPath);

        // A missing directory throws DirectoryNotFoundException instead of returning zero.
        if (!directoryInfo.Exists)
        {
            throw new DirectoryNotFoundException();
        }

        var size = GetSize(directoryInfo);
        var result = ToMegaByte(size);

        return result;
    }

    private static double GetSize(IDirectoryInfo di)
    {
        // The running total is a double, and subfolder sizes are added to it by recursion.
        double size = 0;

        var fis = di.EnumerateFiles();
        foreach (var fi in fis)
        {
            size += fi.Length;
        }

        var dis = di.EnumerateDirectories();
        foreach (var dis2 in dis)
        {
            size += GetSize(dis2);
        }

        return size;
    }

    private static double ToMegaByte(double fileSize)
    {
        // Divides by 1024 twice, so 5,242,880 bytes gives 5.0.
        return fileSize / 1024 / 1024;
    }
}
