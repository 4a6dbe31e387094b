/*
 * Wraps a member-data dictionary in a struct whose single public field stays assignable.
 */
using System.Collections;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    public struct SerializerMemberData
    {
        public SerializerMemberData(IDictionary memberData)
        {
            Values = memberData;
        }

        public IDictionary Values;
    }
}
