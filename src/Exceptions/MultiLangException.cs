/*
 * Abstract exception whose Message text is looked up on every read from the LRS singleton, keyed
 * by a resource namespace and the concrete type's name, with optional details appended. Subclasses
 * choose a constructor to supply details, an inner exception, or both, and may replace
 * _lrsNamespace.
 */
using System;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.LrsSystem;

namespace QUADATO.Harness.Common.Exceptions
{
    public abstract class MultiLangException : Exception
    {
        protected readonly string _details = string.Empty;
        protected string _lrsNamespace = "Exceptions";

        protected MultiLangException()
        {
        }

        protected MultiLangException(string details)
        {
            _details = details;
        }

        protected MultiLangException(string details, Exception innerException) :
            base(string.Empty, innerException)
        {
            _details = details;
        }

        protected MultiLangException(Exception e) : base(string.Empty, e)
        {
        }

        public override string Message
        {
            get
            {
                // Because the key is the runtime type name, each subclass resolves its own text
                // without overriding Message.
                var message = Singleton<LRS>.Instance[_lrsNamespace, GetType().Name, GetType().Name];
                if (!_details.IsNullOrEmpty())
                {
                    // E.g. details "cfg.xml" yield "<looked-up text> [cfg.xml]", while null or
                    // empty details leave the text as it is.
                    message += $" [{_details}]";
                }
                return message;
            }
        }
    }
}
