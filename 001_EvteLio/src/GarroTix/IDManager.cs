using System;
using System.Collections.Generic;

namespace GarroTix
{
    /// <summary>
    /// Class for storing and using the ID of an object. Also it's able to convert a string to an ID or an ID to a string.
    /// Makes networking possible by generating an unique name for every object you need to communicate with.
    /// The clients and the server will identify an object by its ID.
    /// </summary>
    public class IDManager
    {
        // We have an id lookup table, when registering an object it is stored here with a given identifier.
        // The idea is that in a network environment, the clients and the server can send information based
        // on these identifiers that specify which object they are working with or that something needs to
        // happen with this object.
        //
        // The reason why we create our ids and not just user the hashcode of the object is that we
        // want to make it variable which identifier should be used to identify an object, in the
        // hash code method it would always be the same and not modifiable.
        //
        private Dictionary<String, IIDObject> objects;

        /// <summary>
        /// Constructor for IDManager
        /// </summary>
        public IDManager()
        {
            this.objects = new Dictionary<String, IIDObject>();
        }

        /// <summary>
        /// Generates unique name based on a recursive function
        /// </summary>
        /// <param name="prefix">Prefix</param>
        /// <param name="postfix">Postfix</param>
        /// <returns></returns>
        private String generateUniqueName(String prefix, int postfix)
        {
            // Candidates are tried in increasing order, e.g. prefix "Player" gives "Player1", then
            // "Player2" if that is taken; each taken name adds one level of recursion.
            String uniqueName = prefix + postfix;

            if (objects.ContainsKey(uniqueName))
            {
                // The incremented postfix is passed down, so the first free number at or above the
                // start value is returned.
                uniqueName = generateUniqueName(prefix, ++postfix);
            }

            return uniqueName;
        }

        /// <summary>
        /// Registers an object.
        /// Adds an object to the object list of the manager based on its ID
        /// </summary>
        /// <param name="obj">Object to add to the list</param>
        public bool RegisterObject(IIDObject obj)
        {
            // Duplicate IDs are refused rather than overwritten, so the first object registered
            // under an ID keeps it.
            if (objects.ContainsKey(obj.ID))
            {
                Debug.LogWarning(0, "Trying to register an object with an ID that already exists");
                return false;
            }
            objects.Add(obj.ID, obj);
            return true;
        }

        /// <summary>
        /// Retrieves an object identified by a string given as the id.
        /// </summary>
        /// <param name="id">The ID where the registered object is stored at</param>
        /// <returns>The object when found, if not the method will return null.</returns>
        public IIDObject GetObject(String id)
        {
            IIDObject obj;
            if (objects.TryGetValue(id, out obj))
            {
                return obj;
            }
            return null;
        }

        /// <summary>
		/// Generates a unique id based on the given <paramref name="prefix"/>.
		/// </summary>
		/// <param name="prefix">The Prefix, cannot be null!</param>
		/// <param name="alwaysAddNumber">If <c>true</c> a number will always be added to the result (e.g. <c>Player1</c>, <c>Player2</c>. If <c>false</c> the id will be <c>Player</c>, <c>Player1</c>, <c>Player2</c>.</param>
		/// <returns>The unique id</returns>
		public String GenerateUniqueName(String prefix, Boolean alwaysAddNumber)
        {
            // Names are only generated, not reserved; two calls before either object is registered
            // can return the same name.
            if (alwaysAddNumber) return generateUniqueName(prefix, 1);
            // The bare prefix is used only while it is free; otherwise numbering starts at 1, so
            // "Player" is followed by "Player1".
            if (objects.ContainsKey(prefix)) return generateUniqueName(prefix, 1);

            return prefix;
        }

        /// <summary>
        /// Checks if the manager has the given ID.
        /// </summary>
        /// <param name="ID">The ID to check for</param>
        /// <returns>true when found, if not, false.</returns>
        public bool ContainsID(String ID)
        {
            return objects.ContainsKey(ID);
        }

        /// <summary>
        /// Checks if the maanager contains the object.
        /// </summary>
        /// <param name="obj">The object to check for</param>
        /// <returns>true when found, if not, false.</returns>
        public bool ContainsObject(IIDObject obj)
        {
            // This scans every registered value, so it costs time linear in the number of objects,
            // unlike the ID lookups.
            return objects.ContainsValue(obj);
        }

        /// <summary>
        /// Removes the object from the manger.
        /// </summary>
        /// <param name="obj">The object to remove</param>
        public bool UnregisterObject(IIDObject obj)
        {
            // Removal is by the object's current ID; if the ID changed after registration, the old
            // entry is not found.
            if (!objects.ContainsKey(obj.ID))
            {
                Debug.LogWarning("Trying to unregister an object with an ID that does not exists. ID = " + obj.ID);
                return false;
            }

            objects.Remove(obj.ID);
            return true;
        }
    }
}
