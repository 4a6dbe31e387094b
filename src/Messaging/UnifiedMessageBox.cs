/*
 * Static entry point for showing user messages whose text is looked up in the LRS singleton and
 * shown through a swappable IMsgBoxUIProvider. Init must set Provider before anything is shown,
 * because every ShowText call goes straight to Provider.ShowMessage. The Info, Warning and Error
 * overloads resolve a key, optionally fill in string.Format placeholders or join several MsgArgs
 * lines, and then pass the text to ShowText. ShowText logs the text when LogEnabled is set and
 * returns the provider's DialogResult. All state is held in public static fields shared by the
 * whole process.
 */
using System.Windows.Forms;
using QUADATO.Harness.Common.LrsSystem;
using System;

namespace QUADATO.Harness.Common.Messaging
{
    public static class UnifiedMessageBox
    {
        /// <summary>
        /// Set by both Init overloads; it is not read anywhere in this class.
        /// </summary>
        public static string ApplicationName = "";

        /// <summary>
        /// Must be assigned, directly or through Init, before any message is shown; ShowText calls
        /// it without a null guard of its own.
        /// </summary>
        public static IMsgBoxUIProvider Provider;
        /// <summary>
        /// When false, Log returns at once and nothing is written.
        /// </summary>
        public static bool LogEnabled;

        public static void Init(string appCaption, IMsgBoxUIProvider provider)
        {
            ApplicationName = appCaption;
            Provider = provider;
        }

        /// <summary>
        /// An enum value with no case here leaves Provider as it was, although ApplicationName is
        /// still replaced.
        /// </summary>
        public static void Init(string appCaption, StandardProviders providertype)
        {
            ApplicationName = appCaption;
            switch (providertype)
            {
                case StandardProviders.WINDOWS:
                    Provider = new SystemMsgBoxUIProvider();
                    break;

                case StandardProviders.CONSOLE:
                    Provider = new ConsoleMsgBoxUIProvider();
                    break;
            }
        }

        public enum StandardProviders
        {
            WINDOWS,
            CONSOLE
        }

        public static DialogResult Info(string key)
        {
            // The same key is passed as both indexer arguments, and no namespace is given;
            // overloads without a Buttons argument show with Buttons.OK.
            return ShowText(Type.INFO, Singleton<LRS>.Instance[key, key]);
        }

        public static DialogResult Info(string lrsNamespace, string key)
        {
            return ShowText(Type.INFO, Singleton<LRS>.Instance[lrsNamespace, key, key]);
        }

        public static DialogResult Info(string lrsNamespace, string key, string arg0)
        {
            // The looked-up text is a format string, so "{0}" takes arg0; a placeholder such as
            // "{1}" in the text makes string.Format throw FormatException.
            return ShowText(Type.INFO, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], arg0));
        }

        public static DialogResult Info(string lrsNamespace, string key, string[] args)
        {
            // A string[] converts to the params object[] of string.Format, so each element fills
            // its own placeholder: "{0} of {1}" with {"3","5"} becomes "3 of 5".
            return ShowText(Type.INFO, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], args));
        }

        public static DialogResult Info(string lrsNamespace, params MsgArgs[] msgArgs)
        {
            // Each MsgArgs becomes one line, formatted with its own arguments; see GetMultiLine.
            return ShowText(Type.INFO, GetMultiLine(lrsNamespace, msgArgs));
        }

        public static DialogResult Info(Buttons buttons, string key)
        {
            // Same lookup as Info(key), but the caller chooses which buttons the provider shows.
            return ShowText(Type.INFO, buttons, Singleton<LRS>.Instance[key, key]);
        }

        public static DialogResult Info(Buttons buttons, string lrsNamespace, string key)
        {
            return ShowText(Type.INFO, buttons, Singleton<LRS>.Instance[lrsNamespace, key, key]);
        }

        public static DialogResult Info(Buttons buttons, string lrsNamespace, string key, string arg0)
        {
            return ShowText(Type.INFO, buttons, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], arg0));
        }

        public static DialogResult Info(Buttons buttons, string lrsNamespace, string key, string[] args)
        {
            return ShowText(Type.INFO, buttons, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], args));
        }

        public static DialogResult Info(Buttons buttons, string lrsNamespace, params MsgArgs[] msgArgs)
        {
            return ShowText(Type.INFO, buttons, GetMultiLine(lrsNamespace, msgArgs));
        }


        public static DialogResult Warning(string key)
        {
            return ShowText(Type.WARNING, Singleton<LRS>.Instance[key, key]);
        }

        public static DialogResult Warning(string lrsNamespace, string key)
        {
            return ShowText(Type.WARNING, Singleton<LRS>.Instance[lrsNamespace, key, key]);
        }

        public static DialogResult Warning(string lrsNamespace, string key, string arg0)
        {
            return ShowText(Type.WARNING, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], arg0));
        }

        public static DialogResult Warning(string lrsNamespace, string key, string[] args)
        {
            return ShowText(Type.WARNING, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], args));
        }

        public static DialogResult Warning(string lrsNamespace, params MsgArgs[] msgArgs)
        {
            return ShowText(Type.WARNING, GetMultiLine(lrsNamespace, msgArgs));
        }

        public static DialogResult Warning(Buttons buttons, string key)
        {
            return ShowText(Type.WARNING, buttons, Singleton<LRS>.Instance[key, key]);
        }

        public static DialogResult Warning(Buttons buttons, string lrsNamespace, string key)
        {
            return ShowText(Type.WARNING, buttons, Singleton<LRS>.Instance[lrsNamespace, key, key]);
        }

        public static DialogResult Warning(Buttons buttons, string lrsNamespace, string key, string arg0)
        {
            return ShowText(Type.WARNING, buttons, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], arg0));
        }

        public static DialogResult Warning(Buttons buttons, string lrsNamespace, string key, string[] args)
        {
            return ShowText(Type.WARNING, buttons, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], args));
        }

        public static DialogResult Warning(Buttons buttons, string lrsNamespace, params MsgArgs[] msgArgs)
        {
            return ShowText(Type.WARNING, buttons, GetMultiLine(lrsNamespace, msgArgs));
        }


        public static DialogResult Error(string key)
        {
            return ShowText(Type.ERROR, Singleton<LRS>.Instance[key, key]);
        }

        public static DialogResult Error(string lrsNamespace, string key)
        {
            return ShowText(Type.ERROR, Singleton<LRS>.Instance[lrsNamespace, key, key]);
        }

        public static DialogResult Error(string lrsNamespace, string key, string arg0)
        {
            return ShowText(Type.ERROR, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], arg0));
        }

        public static DialogResult Error(string lrsNamespace, string key, string[] args)
        {
            return ShowText(Type.ERROR, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], args));
        }

        public static DialogResult Error(string lrsNamespace, params MsgArgs[] msgArgs)
        {
            return ShowText(Type.ERROR, GetMultiLine(lrsNamespace, msgArgs));
        }

        public static DialogResult Error(Buttons buttons, string key)
        {
            return ShowText(Type.ERROR, buttons, Singleton<LRS>.Instance[key, key]);
        }

        public static DialogResult Error(Buttons buttons, string lrsNamespace, string key)
        {
            return ShowText(Type.ERROR, buttons, Singleton<LRS>.Instance[lrsNamespace, key, key]);
        }

        public static DialogResult Error(Buttons buttons, string lrsNamespace, string key, string arg0)
        {
            return ShowText(Type.ERROR, buttons, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], arg0));
        }

        public static DialogResult Error(Buttons buttons, string lrsNamespace, string key, string[] args)
        {
            return ShowText(Type.ERROR, buttons, string.Format(Singleton<LRS>.Instance[lrsNamespace, key, key], args));
        }

        public static DialogResult Error(Buttons buttons, string lrsNamespace, params MsgArgs[] msgArgs)
        {
            return ShowText(Type.ERROR, buttons, GetMultiLine(lrsNamespace, msgArgs));
        }

        /// <summary>
        /// Only a debug aid: the MessageBox appears only when CommonFlags.DEBUG is set, and it does
        /// not assign a provider, so the ShowMessage call that follows still runs against a null
        /// Provider.
        /// </summary>
        private static void TestProvider()
        {
            if (CommonFlags.DEBUG && Provider == null)
            {
                MessageBox.Show("CommonMessageBox - no provider set");
            }
        }

        /// <summary>
        /// Logs before testing the provider, while the other ShowText overloads test first.
        /// </summary>
        public static DialogResult ShowText(Type type, string text)
        {
            Log(type, text);
            TestProvider();
            return Provider.ShowMessage(text, Buttons.OK, type);
        }

        public static DialogResult ShowText(Type type, string[] texts)
        {
            TestProvider();
            // Joins the array with "\n", so {"a","b"} is shown as two lines.
            string text = string.Join("\n", texts);
            Log(type, text);
            return Provider.ShowMessage(text, Buttons.OK, type);
        }
        /// <summary>
        /// Entry point used by the overloads that take a Buttons argument; the type, buttons and
        /// text are passed to the provider unchanged.
        /// </summary>
        public static DialogResult ShowText(Type type, Buttons buttons, string text)
        {
            TestProvider();
            Log(type, text);
            return Provider.ShowMessage(text, buttons, type);
        }

        public static DialogResult ShowText(Type type, Buttons buttons, string[] texts)
        {
            TestProvider();
            string text = string.Join("\n", texts);
            Log(type, text);
            return Provider.ShowMessage(text, buttons, type);
        }

        public enum Buttons
        {
            OK,
            OK_CANCEL,
            YES_NO,
            YES_NO_CANCEL,
            ABORT_RETRY_IGNORE,
            RETRY_CANCEL
        }

        public enum Type
        {
            INFO,
            WARNING,
            ERROR,
            QUESTION
        }

        /// <summary>
        /// Adds "*" to the front of every logged text; the QUESTION type has no case, so it is
        /// never logged.
        /// </summary>
        private static void Log(Type t, string text)
        {
            if (!LogEnabled)
            {
                return;
            }

            switch (t)
            {
                case Type.INFO:
                    QUADATO.Harness.Common.Log.WriteVerbose("*" + text);
                    break;

                case Type.WARNING:
                    QUADATO.Harness.Common.Log.Warn("*" + text);
                    break;

                case Type.ERROR:
                    // Errors are written at the Standard verbosity level, while INFO goes to the
                    // verbose channel.
                    QUADATO.Harness.Common.Log.Error("*" + text, QUADATO.Harness.Common.Log.VerbosityLevel.Standard);
                    break;
            }
        }

        /// <summary>
        /// Looks up each key on its own and joins the results with "\n"; an empty array gives "".
        /// </summary>
        private static string GetMultiLine(string[] keys)
        {
            if (keys.Length == 0)
            {
                return "";
            }

            string ret = Singleton<LRS>.Instance[keys[0], keys[0]];

            for (int i = 1; i < keys.Length; i++)
            {
                ret += "\n" + Singleton<LRS>.Instance[keys[i], keys[i]];
            }

            return ret;
        }

        /// <summary>
        /// Same as the overload above, but every key is looked up inside lrsNamespace.
        /// </summary>
        private static string GetMultiLine(string lrsNamespace, string[] keys)
        {
            if (keys.Length == 0)
            {
                return "";
            }

            string ret = Singleton<LRS>.Instance[lrsNamespace, keys[0], keys[0]];

            for (int i = 1; i < keys.Length; i++)
            {
                ret += "\n" + Singleton<LRS>.Instance[lrsNamespace, keys[i], keys[i]];
            }

            return ret;
        }

        /// <summary>
        /// Formats each entry's text with that entry's Args before joining with "\n". For example,
        /// {MsgArgs("a"), MsgArgs("b","x")} gives text(a) + "\n" + text(b) with "{0}" replaced by
        /// "x". An entry with no arguments is formatted against an empty array, so its text must
        /// not contain placeholders.
        /// </summary>
        private static string GetMultiLine(string lrsNamespace, MsgArgs[] msgArgs)
        {
            if (msgArgs.Length == 0)
            {
                return "";
            }

            string ret = string.Format(Singleton<LRS>.Instance[lrsNamespace, msgArgs[0].Key, msgArgs[0].Key], msgArgs[0].Args);

            for (int i = 1; i < msgArgs.Length; i++)
            {
                ret += "\n" + string.Format(Singleton<LRS>.Instance[lrsNamespace, msgArgs[i].Key, msgArgs[i].Key], msgArgs[i].Args);
            }

            return ret;
        }
    }

    /// <summary>
    /// Immutable pair of a resource key and the format arguments for one line of a multi-line
    /// message.
    /// </summary>
    public class MsgArgs
    {
        private readonly string _key;
        private readonly string _arg0;
        private readonly string[] _args;

        public MsgArgs(string key)
        {
            _key = key;
            _arg0 = null;
            _args = null;
        }

        public MsgArgs(string key, string arg0)
        {
            _key = key;
            _arg0 = arg0;
            _args = null;
        }

        public MsgArgs(string key, string[] args)
        {
            _key = key;
            _arg0 = null;
            _args = args;
        }

        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// A non-null array set in the constructor takes priority, then a single arg0 wrapped in a
        /// new one-element array; otherwise an empty array is returned. It is never null, so
        /// string.Format always receives an array.
        /// </summary>
        public string[] Args
        {
            get 
            { 
                if (_args != null)
                {
                    return _args;
                }
                
                if (_arg0 != null)
                {
                    // A new array is built on every read, so changing it does not affect the
                    // stored argument.
                    return new string[] {_arg0};
                }
                
                return new string[] {};
            }
        }
    }
}
