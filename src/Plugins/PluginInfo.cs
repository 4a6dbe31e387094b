/*
 * Serializable pair that names a plugin by assembly file and plugin name, as consumed by
 * DynamicLoader.GetPlugin. The two fields are persisted under the keys "asm" and "name". Clone
 * copies both strings into a new instance.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Interfaces;
using System;

namespace QUADATO.Harness.Common.Plugins
{
    [Serializable] [SerializedClassAttribute("plgsinfo")]
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
    public class PluginInfo : ICloneable, IDebuggerDisplayable
    {
        [Serialized("asm")] public string Assembly;

        [Serialized("name")] public string Name;

        public PluginInfo()
        {
        }

        /// <summary>
        /// plugin info = type and location 
        /// </summary>
        /// <param name="asm"></param>
        /// <param name="name"></param>
        public PluginInfo(string asm, string name)
        {
            Assembly = asm;
            Name = name;
        }

        public string DebuggerDisplay => "Plugin {0}, {1}".FormatMe(Assembly, Name);

        /// <summary>
        /// Always constructs the base PluginInfo, so a derived class must override Clone to keep
        /// its own type.
        /// </summary>
        public virtual object Clone() => new PluginInfo(Assembly, Name);
    }
}
