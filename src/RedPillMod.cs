/*
 * Controls a diagnostic mode that is switched on or off by command-line switches, which are
 * stripped from the argument list. Its assert and failure helpers build a message, with an
 * optional filtered call stack. They always log it, but show a message box only while the mode is
 * active. When a debugger is attached, the box offers Retry, which breaks into the debugger.
 * TestAutomation removes its own switch in the same way and sets a flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Messaging;

namespace QUADATO.Harness.Common
{
	public static class RedPillMod
	{
		public const string Suffix = " in Red Pill Mode";
		public static bool IsActive
		{
			get
			{
				return CommonFlags.RedPill;
			}
			private set
			{
				CommonFlags.RedPill = value;
			}
		}
		/// <summary>
		/// True only while the mode is active and the current modifier key state shares a bit with
		/// ModKeys.
		/// </summary>
		public static bool HotkeyDown => IsActive && (Control.ModifierKeys & ModKeys) != 0;
		private const Keys ModKeys = Keys.Control | Keys.ControlKey;
		private const string ModArgEnable = "/RedPill";
		private const string ModArgDisable = "/NoRedPill";
		public static string[] ParseArgs(IEnumerable<string> appArgs)
		{
			return Init(appArgs).ToArray();
		}
		/// <summary>
		/// This iterator runs lazily, so IsActive changes only when the result is enumerated, which
		/// ParseArgs forces with ToArray. For example, {"/RedPill", "a.txt"} gives {"a.txt"} and
		/// turns the mode on. A later switch overrides an earlier one.
		/// </summary>
		private static IEnumerable<string> Init(IEnumerable<string> args)
		{
			foreach (var arg in args.EmptyIfNull())
			{
				if (ModArgEnable.Match(arg, false, true, null))
				{
					IsActive = true;
				}
				else if (ModArgDisable.Match(arg, false, true, null))
				{
					IsActive = false;
				}
				else
				{
					yield return arg;
				}
			}
		}
		public const string ISSUER_LUN = "dev.alpha";
		public const string ISSUER_PET = "dev.bravo";
		public const string ISSUER_BLK = "dev.charlie";
		public const string ISSUER_ZRB = "dev.delta";
		public const string ISSUER_BRK = "dev.echo";
		public const string ISSUER_DOHNALP = "dev.foxtrot";
		public const string ISSUER_OHMANL = "dev.golf";
		public const string ISSUER_STS = "dev.hotel";
		public const string ISSUER_ZYKOVAA = "dev.india";
		public const string ISSUER_TFL = "dev.juliett";
		public const string ISSUER_DVI = "dev.kilo";
		public const string ISSUER_CAMPULKK = "dev.lima";
		public const string ISSUER_PAVELK = "dev.mike";
		public const string ISSUER_AST = "dev.november";
		public const string ISSUER_STODOLAJ = "dev.oscar";
		public const string ISSUER_STOLJ = "dev.papa";
		public const string ISSUER_FENGLV = "dev.quebec";
		public const string ISSUER_NEJEDLYJ = "dev.romeo";
		public const string ISSUER_ZNOJ = "dev.sierra";
		/// <summary>
		/// Runs before the first use of any member, so the message box is set up before ShowMessage
		/// can use it.
		/// </summary>
		static RedPillMod()
		{
			UnifiedMessageBox.Init("Harness proD", UnifiedMessageBox.StandardProviders.WINDOWS);
		}
		[DebuggerStepThrough]
		private static void ShowMessage(string issuer, string message, bool includeStackTrace, bool logMessage, bool critical)
		{
			string[] stackTrace;
			if (includeStackTrace)
			{
				// Takes the first two namespace segments, for example "QUADATO.Harness", so that
				// they can be trimmed from frame names.
				var hpdPrefix = typeof(RedPillMod).FullName.Split('.').Take(2).Aggregate(".");
				var frames = new StackTrace()?.GetFrames();
				if (frames is null)
				{
					stackTrace = Array.Empty<string>();
				}
				else
				{
					// Formats each method frame as Type.Method(ParamTypes) and skips the two
					// innermost frames, which are this method and the helper that called it. It
					// then drops Microsoft and System frames and keeps at most 25. Frames in the
					// prefix lose it and its dot, so QUADATO.Harness.Common.Foo.Bar() becomes
					// Common.Foo.Bar().
					stackTrace = frames.Select(f => f.GetMethod()).OfType<MethodInfo>()
						.Select(mi => (mi.DeclaringType != null ? mi.DeclaringType.FullName : "NO_TYPE") + "." + mi.Name + "(" +
						  (mi.GetParameters().Any() ? mi.GetParameters().Select(pi => pi.ParameterType.Name).Aggregate((a, b) => a + ", " + b) : "") + ")")
						.Skip(2)
						.Where(line => !line.StartsWith("Microsoft") && !line.StartsWith("System"))
						.Select(line => line.StartsWith(hpdPrefix) ? line.Substring(hpdPrefix.Length + 1) : line).Take(25)
						.ToArray();
				}
			}
			else
			{
				stackTrace = new string[0];
			}
			var title = critical ? "Error" : "Warning";
			// Text layout is a header naming the issuer, the message, a blank line, then the stack
			// lines.
			var mes = new[] { $"Red Pill {title} from '{issuer}':", message, string.Empty }.Concat(stackTrace).Aggregate("\n");
			var type = critical ? UnifiedMessageBox.Type.ERROR : UnifiedMessageBox.Type.WARNING;
			// Retry is offered only under a debugger, because choosing it calls Debugger.Break.
			var buttons = Debugger.IsAttached ? UnifiedMessageBox.Buttons.RETRY_CANCEL : UnifiedMessageBox.Buttons.OK;
			// Logging happens whether or not the mode is active; only the message box depends on
			// IsActive.
			WriteLogMessage(logMessage, mes);
			if (IsActive)
			{
				if (UnifiedMessageBox.ShowText(type, buttons, mes) == DialogResult.Retry)
				{
					Debugger.Break();
				}
			}
		}
		[DebuggerStepThrough]
		private static void ShowException(string issuer, Exception exception, bool critical = true)
		{
			// The exception's own stack trace is already in the message, so no call stack is
			// added, and the message is always logged.
			ShowMessage(issuer, $"Exception: {exception.Message}\n\n{exception.StackTrace}", false, true, critical);
		}
		private static void WriteLogMessage(bool logMessage, string msg)
		{
			if (logMessage)
			{
				// Logged messages go out at Standard verbosity; all others go to the verbose log
				// only.
				Log.Write(msg, Log.VerbosityLevel.Standard);
			}
			else
			{
				Log.WriteVerbose(msg);
			}
		}
		[DebuggerStepThrough]
		public static bool Assert(bool condition, string issuer, string message, bool includeStackTrace = true, bool logMessage = false, bool critical = false)
		{
			if (!condition)
			{
				ShowMessage(issuer, message, includeStackTrace, logMessage, critical);
			}
			// Returns true when the check failed, so a caller can write if (Assert(...)) return;.
			return !condition;
		}
		[DebuggerStepThrough]
		public static bool AssertLate(bool condition, string issuer, string message, bool includeStackTrace = true, bool logMessage = false, bool critical = false)
		{
			// The prefixed message is always passed as critical, so it shows as an Error whatever
			// critical argument the caller gave.
			return Assert(condition, issuer, "[LATE CHANGE - pay attention]:\n" + message, includeStackTrace, logMessage, critical: true);
		}
		[DebuggerStepThrough]
		public static void Fail(string issuer, string message = null, bool includeStackTrace = false)
		{
			// With no message, the text becomes "Critical Error" and a call stack is forced, so
			// the box still shows where the failure happened.
			ShowMessage(issuer, message ?? "Critical Error", includeStackTrace || message == null, true, true);
		}
		[DebuggerStepThrough]
		public static void FailByPET(string message = null)
		{
			Fail(ISSUER_PET, message, false);
		}
		[DebuggerStepThrough]
		public static void NotImplemented(string issuer)
		{
			Fail(issuer, "Method not impelemnted", true);
		}
		[DebuggerStepThrough]
		public static T AssertNotNullRedPill<T>(this T obj, string issuer, string message = null)
		{
			Assert(obj != null, issuer, message ?? "Object is unexpectedly NULL", critical: true);
			// Returns obj unchanged, even when it is null, so the check can be chained inside an
			// expression.
			return obj;
		}
		[DebuggerStepThrough]
		public static IEnumerable<T> AssertNotNulElementRedPill<T>(this IEnumerable<T> enumerable, string issuer, string message = null, bool critical = true)
		{
			if (IsActive)
			{
				// The sequence is enumerated here only while the mode is active, and the caller
				// then enumerates it again. A lazy sequence is therefore evaluated twice.
				Assert(!enumerable.Any(e => e == null), issuer, message ?? "Element in enumerable is unexpectedly NULL", critical: critical);
			}
			return enumerable;
		}
		[DebuggerStepThrough]
		public static void NotImplemented(string issuer, string message = null)
		{
			// A message that is missing or blank gives the plain "Not implemented" text.
			if (message.IsNullOrWhiteSpace())
			{
				Fail(issuer, "Not implemented", true);
			}
			else
			{
				Fail(issuer, $"Not implemented: {message}", true);
			}
		}
		[DebuggerStepThrough]
		public static void Exception(string issuer, Exception exception)
		{
			ShowException(issuer, exception, true);
		}
		[DebuggerStepThrough]
		public static void ExceptionWarning(string issuer, Exception exception)
		{
			ShowException(issuer, exception, critical: false);
		}
		[DebuggerStepThrough]
		public static void ShowMessage(string issuer, string message)
		{
			ShowMessage(issuer, message, false, false, false);
		}
	}
	/// <summary>
	/// Removes /TestAutomation, in any letter case, from the arguments and sets
	/// NoLibraryConnection. Only enumerating the result sets the flag, and this class never resets
	/// it to false.
	/// </summary>
	public class TestAutomation
	{
		private const string TestAutomationArg = "/TestAutomation";
		public static bool NoLibraryConnection { get; set; }
		public static string[] ParseArgs(IEnumerable<string> appArgs)
		{
			return Init(appArgs).ToArray();
		}
		private static IEnumerable<string> Init(IEnumerable<string> args)
		{
			foreach (var arg in args.EmptyIfNull())
			{
				if (arg.Equals(TestAutomationArg, StringComparison.InvariantCultureIgnoreCase))
				{
					NoLibraryConnection = true;
				}
				else
				{
					yield return arg;
				}
			}
		}
	}
}
