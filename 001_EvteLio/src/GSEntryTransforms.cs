/*
 * Looks up scene transforms by integer ID from an inspector-filled list, reached through a static
 * instance set on Awake.
 */
using UnityEngine;

[System.Serializable]
public class EntryPair {
    public int ID;
    public Transform EntryTransform;
}

public class GSEntryTransforms : MonoBehaviour {

	public EntryPair[] entryPoints;

    public static GSEntryTransforms Instance;

    void Awake() {
        Instance = this;
    }

    public Transform GetById(int id)
    {
        // The first matching ID wins, and null is returned if none match.
        foreach (EntryPair pair in entryPoints)
        {
            if (pair.ID == id)
                return pair.EntryTransform;
        }

        return null;
    }
}
