/*
 * Converts the label string on an iOS address, email or telephone into the common label form. It
 * keeps the raw text as LabelText and adds a label type. All three property kinds share one
 * switch, so the label rules are the same for each.
 */
using App.Core.BackupAndRestore.Contacts.Common;
using App.Core.BackupAndRestore.Contacts.IOS.V0;

namespace App.Core.BackupAndRestore.ContactsDeserializer.IOS.V0;

public class IosContactsLabelMapper : IIosContactsLabelMapper
{
    public CommonContactPropertyLabel MapToLabel(IosAddress iosAddress)
    {
        var commonLabel = new CommonContactPropertyLabel
        {
            LabelText = iosAddress.Label,
            LabelType = MapToLabelType(iosAddress),
        };
        return commonLabel;
    }

    public CommonContactPropertyLabel MapToLabel(IosEmail iosEmail)
    {
        var commonLabel = new CommonContactPropertyLabel
        {
            LabelText = iosEmail.Label,
            LabelType = MapToLabelType(iosEmail),
        };
        return commonLabel;
    }

    public CommonContactPropertyLabel MapToLabel(IosTelephone iosTelephone)
    {
        var commonLabel = new CommonContactPropertyLabel
        {
            LabelText = iosTelephone.Label,
            LabelType = MapToLabelType(iosTelephone),
        };
        return commonLabel;
    }

    public CommonLabelType MapToLabelType(IosAddress iosAddress)
    {
        return MapToLabelTypeInteral(iosAddress.Label);
    }

    public CommonLabelType MapToLabelType(IosEmail iosEmail)
    {
        return MapToLabelTypeInteral(iosEmail.Label);
    }

    public CommonLabelType MapToLabelType(IosTelephone iosTelephone)
    {
        return MapToLabelTypeInteral(iosTelephone.Label);
    }

    /// <summary>
    /// The switch matches the iOS built-in label strings exactly and case-sensitively. The home and
    /// work markers give Home and Work. The mobile marker, any other text and a null label all fall
    /// to Custom. For example, a label of "Gym" gets type Custom but still keeps "Gym" as its
    /// LabelText.
    /// </summary>
    private CommonLabelType MapToLabelTypeInteral(string label)
    {
        switch (label)
        {
            case "_$!<Home>!$_":
                return CommonLabelType.Home;
            case "_$!<Work>!$_":
                return CommonLabelType.Work;
            case "_$!<Mobile>!$_":
                // We just map mobile to custom here
                return CommonLabelType.Custom;
            default:
                return CommonLabelType.Custom;
        }
    }
}
