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
}
