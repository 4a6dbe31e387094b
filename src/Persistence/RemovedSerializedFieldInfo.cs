/*
 * Holds the unchangeable description of one removed serialized field: the owning class name, the
 * stored field name and type, and optional callbacks for a missing value or a changed type.
 * RemovedFieldHandler keys these by SerializedFieldName and calls LogMessage after the
 * missing-field callback.
 */
using System;

namespace QUADATO.Harness.Common.Persistence
{
    public class RemovedSerializedFieldInfo
    {
        public RemovedSerializedFieldInfo(
            string className,
            string serializedFieldName,
            Type serializedType,
            Action<object> missingFieldHandler = null,
            Action<object> changedTypeHandler = null)
        {
            this.ClassName = className;
            this.SerializedFieldName = serializedFieldName;
            this.SerializedType = serializedType;
            this.MissingFieldHandler = missingFieldHandler;
            this.ChangedTypeHandler = changedTypeHandler;
        }

        public string ClassName { get; }

        public string SerializedFieldName { get; }

        public Type SerializedType { get; }

        public Action<object> MissingFieldHandler { get; }

        public Action<object> ChangedTypeHandler { get; }

        public bool IsNamed(string name)
        {
            // String equality is ordinal and case-sensitive, so "Width" does not match "width"; a
            // null name matches only a null SerializedFieldName.
            return this.SerializedFieldName == name;
        }

        public void LogMessage()
        {
            Log.WriteVerbose($"RemovedSerializedFieldInfo: \nIn class {this.ClassName} a removed field \"{this.SerializedFieldName}\" was handled successfully.");
        }
    }
}
