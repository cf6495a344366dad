/// <summary>
/// Task contract with an Execute method and complete and fail events.
/// </summary>
public interface ITask
    {
        event OnTaskDelegate complete;

        event OnTaskDelegate fail;

        void Execute();
    }
