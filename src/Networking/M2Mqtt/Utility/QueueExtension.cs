using System;
using System.Collections;

namespace Et.Networking.M2Mqtt.Utility
{
    /// <summary>
    /// Queue extension class to get an element based on a predicate
    /// </summary>
    internal static class QueueExtension
    {
        /// <summary>
        /// Queue predicate delegate
        /// </summary>
        /// <param name="item">Item for predicate checking</param>
        /// <returns>True if the condition requested is satisfied</returns>
        internal delegate bool QueuePredicate(object item);

        /// <summary>
        /// Get an item (without removing it) based on a predicate
        /// </summary>
        /// <param name="queue">Queue to find the item</param>
        /// <param name="predicate">Predicate for searching</param>
        /// <returns>Item found or null if it doesn't exist</returns>
        internal static object Get(this Queue queue, QueuePredicate predicate)
        {
            // Enumerating a Queue throws if it is modified during the loop, so callers need to
            // hold it stable; the queue is left unchanged.
            foreach (object item in queue)
            {
                if (predicate.Invoke(item))
                    return item;
            }

            // Null is also what a matching null item would look like, so the two cases cannot be
            // told apart.
            return null;
        }
    }
}
