/*
 * Contract for a loader that fills a given state machine.
 */
namespace StateMachine
{
    public interface IDataLoader
    {
		void Fill(IStateMachine sm);
    }
}
