/*
 * Registers a removed serialized field on an object implementing IWithRemovedFields. It builds a
 * RemovedSerializedFieldInfo under the object's type name and passes it to the object's
 * RemovedFieldHandler.
 */
using QUADATO.Harness.Common.Extensions;
using System;

namespace QUADATO.Harness.Common.Persistence
{
    public static class Extension
    {
        public static void AddRemovedField(
            this IWithRemovedFields instance,
            string removedFieldName, Type removedFieldType,
            Action<object> handleMissingField = null, Action<object> handleChangedType = null)
        {
            // A null instance, or a handler that is null or of another IVersionDeserializer type,
            // goes to the assertion branch, and nothing is registered.
            if (instance?.RemovedFieldHandler is RemovedFieldHandler rfh)
            {
                var rsfi = new RemovedSerializedFieldInfo(instance.GetTypeName(), removedFieldName, removedFieldType,
                    handleMissingField, handleChangedType);
                rfh.AddRemovedField(rsfi);
            }
            else
            {
                RedPillMod.Assert(
                    false,
                    "alex.moore",
                    "RemovedFieldHandler property not initialized.",
                    true,
                    false,
                    false);
            }
        }
    }
}
