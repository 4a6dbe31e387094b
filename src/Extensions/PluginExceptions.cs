namespace QUADATO.Harness.Common.Extensions
{
    using Exceptions;
    using System.Collections.Generic;

	/// <summary>
	/// Vyhozeno v situaci, kdy třídy v DLL neimplementují rozhraní pluginu IHpDPlugin.
	/// </summary>
	public class PluginInterfaceNotFoundInDllException : PluginLoaderBaseException
    {
        public List<string> Plugins { get; }

        public PluginInterfaceNotFoundInDllException(List<string> plugins, string path) : base(path)
        {
            Plugins = plugins;
            LogException();
        }

        internal override void LogException()
        {
            Log.Write($"Class/classes in DLL file {Path} does not implement interface IHpDPlugin. Invalid plugins are: {System.Environment.NewLine}" +
                      $"{string.Join(System.Environment.NewLine, Plugins.ToArray())}", Log.VerbosityLevel.Standard);
            Log.WriteException(this, true);
        }
    }

	/// <summary>
	/// Vyhozeno v situaci, kdy DLL, ve které je zařazen plugin neodkazuje na základní knihovny API. Nemůže tedy jít o správný plugin.
	/// </summary>
	public class ApiDllNotLoadedException : PluginLoaderBaseException
    {
        public ApiDllNotLoadedException(string path) : base(path)
        {
            LogException();
        }

        internal override void LogException()
        {
            Log.Write($"DLL file {Path} is not referencing API DLLs - this is not a valid plugin file", Log.VerbosityLevel.Standard);
            Log.WriteException(this, true);
        }
    }

	/// <summary>
	/// Nepodporovaná verzia zadaného zásuvného modulu. Vyhadzuje sa, keď načítame PlugIn ale má zlú verziu API.
	/// </summary>
	public class NotSupportedVersionException : PluginLoaderBaseException
    {
        public System.Version Version { get; }

        public NotSupportedVersionException(string path, System.Version version) : base(path)
        {
            Version = version;
            LogException();
        }

        internal override void LogException()
        {
            Log.Write($"DLL file {Path} was created with API version, which does not meet supported versions requirements.{System.Environment.NewLine}DLL file version: {Version}", Log.VerbosityLevel.Standard);
            Log.WriteException(this, true);
        }
    }

	/// <summary>
	/// Bázova trieda výnimiek pri načítaní pluginov. Loguje výnimku pri konstrukcii.
	/// </summary>
	public abstract class PluginLoaderBaseException : MultiLangException
    {
        /// <summary>
        /// Setting this after construction doesn't log again; the message was already written with
        /// the constructor value.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Called at the end of each derived constructor, once its own members are set.
        /// </summary>
        internal abstract void LogException();

        protected PluginLoaderBaseException(string path)
        {
            Path = path;
        }
    }
}
