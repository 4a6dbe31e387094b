namespace QUADATO.Harness.Common.Autocheck
{
  using QUADATO.Harness.Common.Extensions;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;

  public class Autocheck : Singleton<Autocheck>
  {
    private const string Argument = @"/Autocheck";

    /// <summary>
    /// Enables the check from the arguments and returns the rest; ToArray forces the lazy Init to
    /// run.
    /// </summary>
    public static string[] ParseArgs(IEnumerable<string> appArgs)
    {
      return Singleton<Autocheck>.Instance.Init(appArgs).ToArray();
    }

    /// <summary>
    /// Per-event autocheck lists.
    /// </summary>
    private Dictionary<Trigger, List<IAutocheck>> _checks;

    public Autocheck()
    {
      _checks = new Dictionary<Trigger, List<IAutocheck>>();
    }

    public bool Enabled { get; private set; }

    /// <summary>
    /// Processes command line arguments and enables Autocheck if <c>args</c> contains AC argument.
    /// All AC-relevant arguments are discarded from the result.
    /// </summary>
    /// <param name="args">The command line argument collection.</param>
    /// <returns>The command line argument collection without AC-relevant arguments.</returns>
    public IEnumerable<string> Init(IEnumerable<string> args)
    {
      foreach (var arg in args)
      {
        // Every matching argument is removed, and any one of them enables checking.
        if (Argument.Match(arg)) { Enabled = true; }
        else { yield return arg; }
      }
    }

    /// <summary>
    /// Adds an autocheck to the Autocheck collection.
    /// </summary>
    /// <param name="verification">The autocheck to add.</param>
    public void Register(IAutocheck verification)
    {
      List<IAutocheck> checkList;

      if (!_checks.TryGetValue(verification.CheckTrigger, out checkList))
      {
        _checks.Add(verification.CheckTrigger, checkList = new List<IAutocheck>());
      }
      checkList.Add(verification);
    }

    /// <summary>
    /// Triggers an autocheck event, invoke all <c>IAutocheck</c>s corresponding to this event and interpret the results.
    /// </summary>
    /// <param name="eventType">The subject of the Autocheck.</param>
    /// <param name="context">The context required to perform the Autocheck (such as command line arguments or ALL Bundle).</param>
    /// <returns><c>true</c> if the verification was successful, <c>false</c> otherwise.</returns>
    public bool TriggerEvent(Trigger eventType, IAutocheckContext context)
    {
      // Switched off, every event passes without running a check.
      if (!Enabled) { return true; }

      string message;
      if (!Verify(eventType, context, out message))
      {
        RedPillMod.FailByPET(message);
        return false;
      }

      Log.WriteVerbose("Info: " + message);
      return true;
    }

    /// <summary>
    /// Runs every check for the event even after one fails, so the message collects all results; an
    /// event without checks succeeds.
    /// </summary>
    private bool Verify(Trigger currentEvent, IAutocheckContext context, out string message)
    {
      var msgOut = new StringBuilder();
      var checks = _checks.TryGet(currentEvent);
      var success = true;

      foreach (var check in checks.EmptyIfNull())
      {
        if (!check.Check(context))
        {
          success = false;
        }

        msgOut.Append(check.LastMessage);
        msgOut.Append(Environment.NewLine);
      }

      message = msgOut.ToString();
      return success;
    }
  }

  public static class IAutocheckExtension
  {
    /// <summary>
    /// Registers with the shared singleton instance.
    /// </summary>
    public static void Register(this IAutocheck verification)
    {
      Singleton<Autocheck>.Instance.Register(verification);
    }
  }
}
