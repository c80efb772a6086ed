//
//  LFQueue.cs
//  
//  Lock-Free queue operations, used  for 
//  inter-thread communication and synchronization
//  without locks being involved.
//

using System;
using System.Threading;

namespace Ixrero.Threading
{
    
    /// <summary>
    /// m_head always points at a dummy node and the first real item is m_head.m_next, so the queue
    /// is empty when head and tail are the same node.
    /// </summary>
    public class LFQueue<T>
    {
        //
        // implementation nodes
        //
        private class Node
        {
            public T m_data;
            public Node m_next;


            public Node() : this( default(T) )
            {
            }

            public Node( T value )
            {
                m_data = value;
            }

            // implementation of the Node class
            // subject for single-thread usage, no thread sync
            // required here
            public void Reset()
            {
                m_data = default(T);
                m_next = null;
            }

            //
            //  compare-and-swap: sets location to newValue if it still
            //  holds comparand
            //
            public static bool CAS( ref Node location, Node newValue, Node comparand )
            {
                // CompareExchange returns the value it found, which equals comparand only when the
                // swap happened.
                return ( comparand == Interlocked.CompareExchange( ref location, newValue, comparand ) );
            }

            internal void ClearIfClass()
            {
                // Value types hold no reference to release, so they are left as they are.
                if( !typeof( T ).IsValueType )
                {
                    m_data = default(T);
                }
            }
        }

        
        // pointer to the head of the LFQueue (the first object that
        // will be picked up on dequeue operation)
        private Node m_head;

        // pointer to the tail of the LFQueue (the last recently queued
        // element of the LFQueue)
        private Node m_tail;

        // counting how many elements we've got in the LFQueue
        private int m_count;

        /// <summary>
        /// Changed only after the linking or unlinking CAS, so it can briefly differ from the
        /// contents while other threads are mid-operation.
        /// </summary>
        public int Count
        {
            get
            {
                return m_count;
            }
        }

        //
        //  check if LFQueue is empty
        //
        public bool IsEmpty
        {
            get
            {
                // Node does not override Equals, so this compares references.
                return m_head.Equals( m_tail );
            }
        }

        public LFQueue()
        {
            // A dummy node from the start means head and tail are never null.
            m_head = new Node();
            m_tail = m_head;
            m_count = 0;
        }

        public void Enqueue( T item )
        {
            // make node that is used for the queue
            var node = new Node( item );

            // loop for thread-safe queueing (this is MT safe!)
            bool IsAdded;
            // If the CAS on last.m_next fails, another thread linked first. The tail swing below
            // then moves the tail past that node whether or not ours went in, so a lagging tail
            // cannot stall the loop.
            do
            {
                // pickup last element (thread-safe)
                var last = m_tail;

                // is the pickup last element still the tail element
                // otherwise, restart at the while condition cycle
                IsAdded = Node.CAS( ref last.m_next, node, null );

                // Set Enqueued last Element as new Tail
                // We do not need to check for result, if we didn't
                // made it this time, we can do it another time
                Node.CAS( ref m_tail, last.m_next, last );
            }
            while( !IsAdded );
            // Counted only after the node is linked.
            Interlocked.Increment( ref m_count );
        }


        /// <summary>
        /// Gets one item from the LFQueue.
        /// </summary>
        /// <param name="item">The item that is gotten from the LFQueue or default(T)
        /// if the LFQueue is empty.</param>
        /// <returns>True, if an item was gotten from the LFQueue.
        /// False, if the Queue is empty and no entry could be gotten.</returns>
        public bool Dequeue( out T item )
        {
            // The current head node
            Node old_head = null;

            // loop for thread-safe dequeueing of the object from the
            //  LFQueue (if the object is not already picked by other thread)
            do
            {
                // pickup the head (so that it is thread-safe)
                old_head = m_head;

                // check if the head is still the tail, then it indicates
                // the Queue is empty
                if( old_head == m_tail )
                {
                    item = default(T);
                    return false;
                }

                // set the head to the next pointer of the head
                // if the head is the same as we got it from the pointer
                // before, and in this case return true, if the head is none the same
                // repeat the cycles with other element to dequeue
            }
            while( !Node.CAS( ref m_head, old_head.m_next, old_head ) );

            // The node after old_head is now the dummy head. Its data is copied out and then
            // cleared for reference types, while the node itself stays as head.
            Interlocked.Decrement( ref m_count );
            // get the copy of the actual value, since once we drop
            // a node in this queue, no one has access to it, therefore
            // we don't need to make any thread-safe things with it
            item = old_head.m_next.m_data;

            // this is important as the user might be queuing class-instances
            // and if the Node is never used again - it will not free out the value
            // untill the next Dequeue happens (this can prevent some memory leaks - like
            // simple pools - if the Queue is not used, but also not deleted)
            old_head.m_next.ClearIfClass();
            return true;
        }

        public bool Peek( out T item )
        {
            // The current head node
            Node head = m_head;

            // check if the head is still the tail, then it indicates
            // the Queue is empty
            if( head == m_tail )
            {
                item = default(T);
                return false;
            }

            // get the copy of the actual value; a dequeue that takes this
            // node meanwhile clears it, so then we look at the new head
            item = head.m_next.m_data;

            // The head moved while reading, so read again from the new head.
            if( head != m_head )
            {
                return Peek( out item );
            }

            return true;
        }

        public void Clear()
        {
            // Dequeues until empty; items enqueued meanwhile by other threads may be removed too.
            T item;
            while( Dequeue( out item ) ) ;
        }
    }
}
