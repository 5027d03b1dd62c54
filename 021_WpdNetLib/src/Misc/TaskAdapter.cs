/*
 * Default ITask; the delay in milliseconds goes straight to Task.Delay.
 */
using System.Threading.Tasks;

namespace WpdNet.Lib.Misc
{
    public class TaskAdapter : ITask
    {
        public async Task Delay(int millisecond)
        {
            await Task.Delay(millisecond);
        }
    }
}
