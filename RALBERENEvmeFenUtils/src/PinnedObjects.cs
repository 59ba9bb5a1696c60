using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Utils
{
    /// <summary>
    /// A collection of pinned <see cref="GCHandle"/> references referring to objects in memory. <see cref="Free"/>s all pinned
    /// objects upon destruction.
    /// </summary>
    public class PinnedObjects
    {
        #region Class Data

        /// <summary>
        /// Each Add appends a new handle, so pinning the same object twice gives two entries.
        /// </summary>
        private readonly List<GCHandle> objects = new List<GCHandle>();

        #endregion
        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="PinnedObjects"/> class.
        /// </summary>
        public PinnedObjects()
        {
        }

        #endregion
        #region Public Class Interface

        /// <summary>
        /// Adds the specified managed object and pin it into memory.
        /// </summary>
        /// <typeparam name="T">The type of object being pinned.</typeparam>
        /// <param name="objectToPin">The object to pin and return.</param>
        /// <returns>Returns a pinned version of <paramref name="objectToPin"/>.</returns>
        public T Add<T>( T objectToPin )
        {
            // Pinning throws for objects that are not blittable, such as types that hold
            // references.
            GCHandle gcHandle = GCHandle.Alloc( objectToPin, GCHandleType.Pinned );
            objects.Add( gcHandle );

            // Returns the same object, not a copy; it now stays at a fixed address until it is
            // freed.
            return (T)gcHandle.Target;
        }

        /// <summary>
        /// Removes all occurances of the specified pinned object.
        /// No check is performed to determine if pinned object existed.
        /// </summary>
        /// <param name="pinnedObject">The pinned object, no longer needed.</param>
        public void Remove( object pinnedObject )
        {
            // The ToList snapshot is needed because entries are removed from objects inside the
            // loop. Equals is used, so boxed value types that compare equal are freed too.
            foreach (GCHandle item in objects.Where( x => x.Target.Equals( pinnedObject ) ).ToList())
            {
                objects.Remove( item );
                item.Free();
            }
        }

        /// <summary>
        /// Clears and releases all <see cref="GCHandle"/> objects, unpinning any pinned objects.
        /// </summary>
        public void Clear()
        {
            objects.ForEach( x => x.Free() );
            objects.Clear();
        }

        #endregion
        #region Public Class Overridables

        /// <summary>
        /// The finalizer is the only automatic release point, so objects stay pinned until Clear or
        /// Remove is called, or until collection.
        /// </summary>
        ~PinnedObjects()
        {
            Clear();
        }

        #endregion
    }
}
