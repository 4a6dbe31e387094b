using System;
using System.Collections;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.DataStructures
{
    /// <summary>
    ///     <see cref="IEnumerator{T}" /> for <see cref="AppendableLinkedList{T}" />
    ///     Enumerates the whole list even if new items were added durring the enumeration
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AppendableLinkedListEnumerator<T> : IEnumerator<T>
    {
        private readonly LinkedList<T> _list;
        private LinkedListNode<T> _currentNode;
        /// <summary>
        /// False until the first MoveNext, so the first call begins at the list head instead of
        /// stepping past it.
        /// </summary>
        private bool _enumerationStarted;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AppendableLinkedListEnumerator{T}" /> class.
        /// </summary>
        /// <param name="list">The list.</param>
        public AppendableLinkedListEnumerator(LinkedList<T> list)
        {
            _list = list;
            _enumerationStarted = false;
        }

        /// <summary>
        ///     Gets the element in the collection at the current position of the enumerator.
        /// </summary>
        public T Current => _currentNode == null ? default(T) : _currentNode.Value;

        object IEnumerator.Current => Current;

        /// <summary>
        ///     Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        ///     The collection was modified after the enumerator was created.-or-The enumerator is
        ///     positioned after the last element in the collection  and there are no more elements available.
        /// </exception>
        public bool MoveNext()
        {
            // Stepping through Next reads the live list, so nodes added after the current one are
            // still visited, which the list's own enumerator would reject.
            if (_enumerationStarted)
            {
                // Once the end is reached, further calls stay at the end and keep returning false.
                _currentNode = _currentNode?.Next;
            }
            else
            {
                // A null list behaves like an empty one.
                _currentNode = _list?.First;
                _enumerationStarted = true;
            }

            return _currentNode != null;
        }

        /// <summary>
        ///     Sets the enumerator to its initial position, which is before the first element in the collection.
        /// </summary>
        /// <exception cref="InvalidOperationException">The collection was modified after the enumerator was created. </exception>
        public void Reset()
        {
            // Clearing the flag is enough to restart, because the next MoveNext reads First again.
            _enumerationStarted = false;
        }

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
