/*
 * Holds one namespace's LRSItem objects keyed by ID under the LRS key comparer. GetItem returns
 * the existing item, or adds a new empty one and returns it.
 */
namespace QUADATO.Harness.Common.LrsSystem.LangResImpl
{
    public class LRSNamespaceItem : LRSDictionary<LRSItem>
    {
        public readonly string Namespace;

        public LRSNamespaceItem(string ns)
        {
            Namespace = ns;
        }

        public LRSItem GetItem(string id)
        {
            LRSItem item = null;
            if (!TryGetValue(id, out item))
            {
                item = new LRSItem(id);
                Add(id, item);
            }
            return item;
        }
    }
}
