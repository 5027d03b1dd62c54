/*
 * Downloads the calendars of a backup and turns each one into a restore item that carries both the
 * calendar and its generated iCal text. Each calendar is first mapped to an iCal model and then
 * rendered to text. The length of that text becomes the item's size.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.Calendars.Common;
using App.Core.BackupAndRestore.Downloading;
using App.Core.BackupAndRestore.ICal.Generator;

namespace App.Core.BackupAndRestore;

public class CalendarRestoreItemListProvider : ICalendarRestoreItemListProvider
{
    private readonly IModelDownloader _modelDownloader;
    private readonly ICommonCalendarsToICalCalendarsMapper _commonCalendarsToICalCalendarsMapper;
    private readonly IICalGenerator _iCalGenerator;

    public CalendarRestoreItemListProvider(IModelDownloader modelDownloader, ICommonCalendarsToICalCalendarsMapper commonCalendarsToICalCalendarsMapper, IICalGenerator iCalGenerator)
    {
        _modelDownloader = modelDownloader;
        _commonCalendarsToICalCalendarsMapper = commonCalendarsToICalCalendarsMapper;
        _iCalGenerator = iCalGenerator;
    }

    public async Task<List<RestoreItem>> GetCalendars(Backup backup, CancellationToken ct)
    {
        var commonCalendarsWrapper = await _modelDownloader.DownloadCalendars(ct, backup);

        // Items follow the order of the downloaded calendars, and ToList generates the iCal text
        // for every calendar right away.
        return commonCalendarsWrapper.Calendars.Select(ToRestoreItem).ToList();
    }

    private RestoreItem ToRestoreItem(CommonCalendar commonCalendar)
    {
        var iCalText = ToICalText(commonCalendar);
        // The size is the character count of the generated text; for example, a text of 1200
        // characters gives SizeInBytes 1200.
        var size = iCalText.Length;
        
        return new RestoreItem
        {
            RestoreType = RestoreType.Calendars,
            FileSystemType = FileSystemType.File,
            Calendar = commonCalendar,
            ICalText = iCalText,
            SizeInBytes = size
        };
    }

    private string ToICalText(CommonCalendar commonCalendar)
    {
        var iCalCalendar = _commonCalendarsToICalCalendarsMapper.Map(commonCalendar);
        return _iCalGenerator.Generate(iCalCalendar);
    }
}
