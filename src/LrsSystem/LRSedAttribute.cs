/*
 * Attribute whose display name is looked up from the LRS singleton by Namespace and ID on each
 * read, with the ID also passed as the indexer's third argument.
 */
using System;
using System.ComponentModel;

namespace QUADATO.Harness.Common.LrsSystem
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class LRSedAttribute : DisplayNameAttribute
    {
        public string Namespace { get; set; }
        public string ID { get; set; }

        public LRSedAttribute(string ns, string id)
            : base()
        {
            Namespace = ns;
            ID = id;
        }

        public override string DisplayName
        {
            get
            {
                return Singleton<LRS>.Instance[Namespace, ID, ID];
            }
        }
    }
}
