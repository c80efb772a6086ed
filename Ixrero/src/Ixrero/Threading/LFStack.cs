/*
 * A lock-free LIFO stack. Push and Pop read head, prepare the change, and retry
 * Interlocked.CompareExchange until no other thread has swapped head in between. Peek is a single
 * read of head, and Clear pops until the stack is empty.
 */
using System.Threading;

namespace Ixrero.Threading
{
    public class LFStack<T>
    {
        private class Node
        {
            public readonly T value;
            public Node next;

            public Node(ref T toSet)
            {
                value = toSet;
            }
        }

        private Node head;

        public void Push(T item)
        {
            Node t = new Node(ref item);

            do
            {
                t.next = head;
            } while (Interlocked.CompareExchange(ref head, t, t.next) != t.next);
        }

        /// <summary>
        /// Returns false with default(T) when empty. On success head moves to p.next and p's value
        /// is returned; a failed exchange means head changed, so the loop reads it again.
        /// </summary>
        public bool Pop(out T item)
        {
            Node p;

            do
            {
                p = head;
                if (p == null)
                {
                    item = default(T);
                    return false;
                }
            }
            while (Interlocked.CompareExchange(ref head, p.next, p) != p);

            item = p.value;
            return true;
        }

        public bool Peek(out T item)
        {
            Node p = head;
            if (p == null)
            {
                item = default(T);
                return false;
            }
            item = p.value;
            return true;
        }

        public void Clear()
        {
            T dummy;
            while (Pop(out dummy))
            {
            }
        }
    }
}
