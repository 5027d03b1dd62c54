/*
 * Kinds of content an item on a device can have. StaticHelper tests only FunctionalObject and
 * Folder. Unknown, Unspecified and All sit beside the concrete kinds.
 */
namespace WpdNet.Lib.Misc
{
    public enum ItemContentType
    {
        Unknown,
        FunctionalObject,
        Folder,
        Image,
        Document,
        Contact,
        ContactGroup,
        Audio,
        Video,
        Television,
        Playlist,
        MixedContentAlbum,
        AudioAlbum,
        ImageAlbum,
        VideoAlbum,
        Memo,
        Email,
        Appointment,
        Task,
        Program,
        GenericFile,
        Calendar,
        GenericMessage,
        NetworkAssociation,
        Certificate,
        WirelessProfile,
        MediaCast,
        Section,
        Unspecified,
        All
    }
}
