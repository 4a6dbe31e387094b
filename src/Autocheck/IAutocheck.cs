namespace QUADATO.Harness.Common.Autocheck
{
    public enum Trigger
    {
        None,
        StudioAfterCommand
    }

    /// <summary>
    /// A check that runs on a trigger. LastMessage holds the text from the latest Check call.
    /// </summary>
    public interface IAutocheck
    {
        Trigger CheckTrigger { get; }

        string LastMessage { get; }

        bool Check(IAutocheckContext context);
    }

    /// <summary>
    /// What a check needs to know about the moment it runs; the trigger's caller provides it.
    /// </summary>
    public interface IAutocheckContext
    {
    }
}
