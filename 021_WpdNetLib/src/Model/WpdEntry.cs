/*
 * An item on a device, holding its read properties and full path. ToString shows the name's Value,
 * or the Id when no name property is set; a name whose Value is null yields null.
 */
using WpdNet.Lib.Model.Properties;

namespace WpdNet.Lib.Model
{
    public class WpdEntry : BaseWpdEntry
    {
        public WpdEntry(string objectId)
            : base(objectId)
        {
        }

        public ContentTypeProperty ContentType { get; set; }
        public INameProperty Name { get; set; }
        public SizeProperty Size { get; set; }
        public string FullPath { get; set; }
        public ModificationTimeProperty ModificationTime { get; set; }

        public override string ToString()
        {
            if (Name == null)
            {
                return Id;
            }

            return Name.Value;
        }
    }
}
