/*
 * Abstracts waiting so a caller, such as WpdManager's retry loop, can substitute the delay.
 */
using System.Threading.Tasks;

namespace WpdNet.Lib.Misc
{
    public interface ITask
    {
        Task Delay(int millisecond);
    }
}
