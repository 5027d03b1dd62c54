/*
 * Converts backups between the domain model and the message data exchanged with the UI, using one
 * AutoMapper configuration that the constructor builds once. Going outward, the injected formatter
 * fills two display fields and every DateTime member becomes a minute-precision string; Map then
 * sets Size by summing the byte counts of six media categories. Going inward, the three date
 * strings are parsed back, and a value that cannot be parsed becomes DateTime.MinValue. Media
 * metadata is copied in both directions by its Bytes and Count.
 */
using AutoMapper;
using App.Core.BackupAndRestore;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup;

public class BackupDataMapper : IBackupDataMapper
{
    private readonly IMapper _mapper;

    public BackupDataMapper(IBackupFormatter backupFormatter)
    {
        var mapperConfig = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<BackupAndRestore.Backup, BackupData>()
                .ForMember(
                    dest => dest.FinishDateFormatted,
                    opt => opt.MapFrom(b => backupFormatter.GetFormattedFinishDateWithoutSeconds(b)))
                .ForMember(
                    dest => dest.FormattedOsFamily,
                    opt => opt.MapFrom(b => backupFormatter.GetFormattedOsFamily(b)));
            // Seconds and fractions are dropped, so a time of 14:05:37 is sent as "...T14:05"; the
            // 'T' is copied literally into the output.
            cfg.CreateMap<DateTime, string>()
                .ConvertUsing(d => d.ToString("yyyy-MM-ddTHH:mm"));
            cfg.CreateMap<BackupData, BackupAndRestore.Backup>()
                .ForMember(
                    dest => dest.FinishDate,
                    opt => opt.MapFrom(b => Parse(b.FinishDate)))
                .ForMember(
                    dest => dest.StartDate,
                    opt => opt.MapFrom(b => Parse(b.StartDate)))
                .ForMember(
                    dest => dest.ModificationDate,
                    opt => opt.MapFrom(b => Parse(b.ModificationDate)));
            cfg.CreateMap<BackupData.MetaData, MediaMetaData>()
                .ForMember(
                    dest => dest.Bytes,
                    opt => opt.MapFrom(b => b.Bytes))
                .ForMember(
                    dest => dest.Count,
                    opt => opt.MapFrom(b => b.Count));
            cfg.CreateMap<MediaMetaData, BackupData.MetaData>()
                .ForMember(
                    dest => dest.Bytes,
                    opt => opt.MapFrom(b => b.Bytes))
                .ForMember(
                    dest => dest.Count,
                    opt => opt.MapFrom(b => b.Count));
        });
        _mapper = mapperConfig.CreateMapper();
    }

    /// <summary>
    /// Returns DateTime.MinValue instead of throwing for null, empty or unparseable input, so one
    /// bad date string does not fail the whole mapping. TryParse reads the string using the current
    /// culture.
    /// </summary>
    private DateTime Parse(string timeString)
    {
        return DateTime.TryParse(timeString, out var result) ? result : DateTime.MinValue;
    }

    public BackupData Map(BackupAndRestore.Backup backup)
    {
        var map = _mapper.Map<BackupData>(backup);
        // Size is assigned after AutoMapper runs, so this sum replaces anything the mapping put
        // there.
        map.Size = AccumulateSizes(backup);
        return map;
    }

    /// <summary>
    /// Expects all six metadata objects to be set; a null one throws NullReferenceException. For
    /// example, audio 100 bytes plus images 400 and the rest 0 gives 500.
    /// </summary>
    public long AccumulateSizes(BackupAndRestore.Backup backup)
    {
        return backup.AudiosMetaData.Bytes +
            backup.FilesMetaData.Bytes +
            backup.CalendarsMetaData.Bytes +
            backup.VideosMetaData.Bytes +
            backup.ContactsMetaData.Bytes +
            backup.ImagesMetaData.Bytes;
    }

    public BackupAndRestore.Backup Map(BackupData backup)
    {
        return _mapper.Map<BackupAndRestore.Backup>(backup);
    }
}
