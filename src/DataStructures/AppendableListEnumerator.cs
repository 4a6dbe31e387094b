using System.Collections;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.DataStructures
{
    /// <summary>
    ///     <see cref="IEnumerator{T}" /> for <see cref="List{T}" />
    ///     Enumerates the whole list even if new items were added durring the enumeration
    /// </summary>
    public class AppendableListEnumerator<T> : IEnumerator<T>
    {
        private readonly List<T> _list;
        private int _index = -1;
        private bool _ended;

        public AppendableListEnumerator(List<T> list)
        {
            _list = list;
        }

        public T Current => _ended || _index < 0 ? default(T) : _list[_index];

        object IEnumerator.Current => Current;

        /// <summary>
        ///     The count is read on every call, so items appended meanwhile are still visited. Once the
        ///     end is reached, further calls keep returning false. A null list behaves like an empty
        ///     one.
        /// </summary>
        public bool MoveNext()
        {
            if (!_ended)
            {
                _index++;
                _ended = _list == null || _index >= _list.Count;
            }
            return !_ended;
        }

        public void Reset()
        {
            _index = -1;
            _ended = false;
        }

        public void Dispose()
        {
        }
    }
}
