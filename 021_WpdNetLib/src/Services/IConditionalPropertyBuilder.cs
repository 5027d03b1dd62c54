/*
 * Builds the full path of a new item from its parent entry.
 */
using WpdNet.Lib.Model;
using WpdNet.Lib.Model.Properties;
using WpdNet.Lib.Model.Properties.Device;

namespace WpdNet.Lib.Services
{
    public interface IConditionalPropertyBuilder
    {
        string CreateFullPathForNewItem(WpdEntry parentItem, WpdEntry newItem);
    }
}
