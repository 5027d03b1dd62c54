/*
 * Describes the WPD property that holds an object's content-type GUID, and lets callers turn that
 * GUID into an ItemContentType through a static map. The constructor fixes the property key, while
 * the value itself is kept by the base class, which is generic over Guid. Type has no tie to that
 * value here, so filling it in takes a caller that formats the GUID and looks it up in the map.
 */
using System;
using System.Collections.Generic;
using WpdNet.Lib.Misc;
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties
{
    /// <summary>
    /// The object's content type GUID (item format id, position 7). Type is looked up from it in the
    /// map, whose keys are the upper-case GUID texts of the WPD content types.
    /// </summary>
    public class ContentTypeProperty : BaseWpdProperty<Guid>
    {
        /// <summary>
        /// Nothing in this class derives Type from the value. It keeps whatever a caller assigns
        /// and does not change when the value changes.
        /// </summary>
        public ItemContentType Type { get; set; }

        public ContentTypeProperty()
        {
            // Format id and position id together make up the WPD property key, the fmtid and pid
            // pair that picks this property out of an item's properties.
            FormatId = Constants.DeviceItemPropertyId;
            PositionId = 7;
        }

        /// <summary>
        /// Keys use the hyphenated form with no braces, so a Guid has to be written to match before
        /// the lookup, for example with Guid.ToString("D").ToUpperInvariant(). The default comparer
        /// is case-sensitive, so a lower-case text finds nothing. A GUID that is not listed here
        /// makes the indexer throw KeyNotFoundException, so use TryGetValue for values coming from
        /// a device.
        /// </summary>
        public static readonly Dictionary<string, ItemContentType> GuidValueItemContentTypeMap = new Dictionary<string, ItemContentType>
        {
            {"99ED0160-17FF-4C44-9D98-1D7A6F941921", ItemContentType.FunctionalObject},
            {"27E2E392-A111-48E0-AB0C-E17705A05F85", ItemContentType.Folder},
            {"EF2107D5-A52A-4243-A26B-62D4176D7603", ItemContentType.Image},
            {"680ADF52-950A-4041-9B41-65E393648155", ItemContentType.Document},
            {"EABA8313-4525-4707-9F0E-87C6808E9435", ItemContentType.Contact},
            {"346B8932-4C36-40D8-9415-1828291F9DE9", ItemContentType.ContactGroup},
            {"4AD2C85E-5E2D-45E5-8864-4F229E3C6CF0", ItemContentType.Audio},
            {"9261B03C-3D78-4519-85E3-02C5E1F50BB9", ItemContentType.Video},
            {"60A169CF-F2AE-4E21-9375-9677F11C1C6E", ItemContentType.Television},
            {"1A33F7E4-AF13-48F5-994E-77369DFE04A3", ItemContentType.Playlist},
            {"00F0C3AC-A593-49AC-9219-24ABCA5A2563", ItemContentType.MixedContentAlbum},
            {"AA18737E-5009-48FA-AE21-85F24383B4E6", ItemContentType.AudioAlbum},
            {"75793148-15F5-4A30-A813-54ED8A37E226", ItemContentType.ImageAlbum},
            {"012B0DB7-D4C1-45D6-B081-94B87779614F", ItemContentType.VideoAlbum},
            {"9CD20ECF-3B50-414F-A641-E473FFE45751", ItemContentType.Memo},
            {"8038044A-7E51-4F8F-883D-1D0623D14533", ItemContentType.Email},
            {"0FED060E-8793-4B1E-90C9-48AC389AC631", ItemContentType.Appointment},
            {"63252F2C-887F-4CB6-B1AC-D29855DCEF6C", ItemContentType.Task},
            {"D269F96A-247C-4BFF-98FB-97F3C49220E6", ItemContentType.Program},
            {"0085E0A6-8D34-45D7-BC5C-447E59C73D48", ItemContentType.GenericFile},
            {"A1FD5967-6023-49A0-9DF1-F8060BE751B0", ItemContentType.Calendar},
            {"E80EAAF8-B2DB-4133-B67E-1BEF4B4A6E5F", ItemContentType.GenericMessage},
            {"031DA7EE-18C8-4205-847E-89A11261D0F3", ItemContentType.NetworkAssociation},
            {"DC3876E8-A948-4060-9050-CBD77E8A3D87", ItemContentType.Certificate},
            {"0BAC070A-9F5F-4DA4-A8F6-3DE44D68FD6C", ItemContentType.WirelessProfile},
            {"5E88B3CC-3E65-4E62-BFFF-229495253AB0", ItemContentType.MediaCast},
            {"821089F5-1D91-4DC9-BE3C-BBB1B35B18CE", ItemContentType.Section},
            {"28D8D31E-249C-454E-AABC-34883168E634", ItemContentType.Unspecified},
            {"80E170D2-1055-4A3E-B952-82CC4F8A8689", ItemContentType.All},
        };
    }
}
