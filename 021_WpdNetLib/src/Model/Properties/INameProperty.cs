/*
 * Shared shape of both name properties, so WpdEntry.Name can hold either one.
 */
using WpdNet.Lib.Model.Properties.Base;

namespace WpdNet.Lib.Model.Properties
{
    public interface INameProperty : IBaseWpdProperty
    {
        string Value { get; set; }

        string FileNameExtension { get; set; }
    }
}
