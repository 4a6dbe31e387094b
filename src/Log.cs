using System;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Interfaces;

namespace QUADATO.Harness.Common
{
	/// <summary>
	/// Application log written through System.Diagnostics.Trace, so every registered trace listener
	/// receives it. Messages finer than Level are dropped. Logging never throws.
	/// </summary>
	public static class Log
	{
		public enum VerbosityLevel
		{
			Standard,
			Verbose,
			SuperVerbose
		}

		public static VerbosityLevel Level { get; set; } = VerbosityLevel.Standard;

		public static void Write(string format, params object[] args)
		{
			Output(VerbosityLevel.Standard, null, format, args);
		}

		public static void Write(string message, VerbosityLevel level)
		{
			Output(level, null, message);
		}

		public static void WriteVerbose(string format, params object[] args)
		{
			Output(VerbosityLevel.Verbose, null, format, args);
		}

		public static void WriteSuperVerbose(string message)
		{
			Output(VerbosityLevel.SuperVerbose, null, message);
		}

		/// <summary>
		/// Writes the exception's type and message, and with withDetails the inner exceptions and
		/// the stack trace as well.
		/// </summary>
		public static void WriteException(Exception exception, bool withDetails)
		{
			Output(VerbosityLevel.Standard, "Exception", () => withDetails ? exception.ToString() : exception.GetType().Name + ": " + exception.Message);
		}

		public static void Warn(string format, params object[] args)
		{
			Output(VerbosityLevel.Standard, "Warning", format, args);
		}

		public static void Error(string message, VerbosityLevel level)
		{
			Output(level, "Error", message);
		}

		public static void Fail(string format, params object[] args)
		{
			Output(VerbosityLevel.Standard, "Fail", format, args);
		}

		public static void CalledConstructor(object subject)
		{
			Output(VerbosityLevel.SuperVerbose, "Constructor", () => subject.GetObjectIdentifier());
		}

		public static void CalledFinalizer(object subject)
		{
			Output(VerbosityLevel.SuperVerbose, "Finalizer", () => subject.GetObjectIdentifier());
		}

		public static void CalledDispose(object subject)
		{
			Output(VerbosityLevel.SuperVerbose, "Dispose", () => subject.GetObjectIdentifier());
		}

		public static void CalledIDChange(string oldID, string newID)
		{
			Output(VerbosityLevel.SuperVerbose, "ID change", () => $"'{oldID}' -> '{newID}'");
		}

		public static void CalledIDChange(IIdentifiableG subject, Guid newID)
		{
			Output(VerbosityLevel.SuperVerbose, "ID change", () => $"{subject.GetObjectIdentifier()} -> '{newID:N}'");
		}

		public static void CalledMethod(object subject, string methodName, params object[] args)
		{
			Output(VerbosityLevel.SuperVerbose, "Method", () => $"{subject.GetObjectIdentifier()}\t{methodName}({string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a.ToStringEx()))})");
		}

		/// <summary>
		/// The format goes through string.Format only when arguments are given, so a plain
		/// message may contain braces.
		/// </summary>
		private static void Output(VerbosityLevel level, string category, string format, params object[] args)
		{
			Output(level, category, () => args == null || args.Length == 0 ? format : string.Format(format, args));
		}

		private static void Output(VerbosityLevel level, string category, Func<string> message)
		{
			if (level > Level)
			{
				return;
			}
			try
			{
				System.Diagnostics.Trace.WriteLine(message(), category);
			}
			catch (Exception)
			{
				// A log call must not break its caller, for example an exception constructor.
			}
		}
	}
}
