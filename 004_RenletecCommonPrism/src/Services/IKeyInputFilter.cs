/*
 * A single hook that inspects an input event and returns a bool.
 */
namespace Renletec.Common.Prism.Services
{
    public interface IKeyInputFilter
    {
        bool PreProcessEvent(InputFilterEventArgs eventArgs);
    }
}
