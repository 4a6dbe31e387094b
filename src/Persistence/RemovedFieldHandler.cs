/*
 * Keeps a table of removed serialized fields keyed by field name and answers the deserializer's
 * callbacks about them: the type a missing field was stored as, and the handlers to run when a
 * missing field or a changed type is met. Entries arrive through AddRemovedField, and every lookup
 * goes through TryGetRemovedFieldInfo.
 */
using QUADATO.Harness.Common.Extensions;
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Persistence
{
    public class RemovedFieldHandler : IVersionDeserializer
    {
        public Dictionary<string, RemovedSerializedFieldInfo> RemovedFields { get; }

        public RemovedFieldHandler()
        {
            this.RemovedFields = new Dictionary<string, RemovedSerializedFieldInfo>();
        }

        public void AddRemovedField(RemovedSerializedFieldInfo f)
        {
            if (f == null)
            {
                return;
            }

            // Indexer assignment means a second entry with the same field name replaces the first
            // instead of throwing.
            this.RemovedFields[f.SerializedFieldName] = f;
        }

        public void HandleDeserVersion(string name, object value)
        {
            this.TryGetRemovedFieldInfo(name)?.ChangedTypeHandler?.Invoke(value);
        }

        public Type GetTypeForMissingField(string name)
        {
            return this.TryGetRemovedFieldInfo(name)?.SerializedType;
        }

        private RemovedSerializedFieldInfo TryGetRemovedFieldInfo(string name)
        {
            // Unregistered names are reported through the assertion helper; callers use
            // null-conditional access, so a null result means no callback runs and no type is
            // returned.
            return RedPillMod.AssertNotNullRedPill(RemovedFields.TryGet(name), "sam.taylor",
                $"Type for {name} not found.");
        }

        public void HandleMissingField(string name, object value)
        {
            RemovedSerializedFieldInfo rsfi = this.TryGetRemovedFieldInfo(name);
            if (rsfi?.MissingFieldHandler == null)
            {
                return;
            }

            rsfi.MissingFieldHandler(value);
            // The log line is written only after a missing-field callback has actually run.
            rsfi.LogMessage();
        }
    }
}
