/*
 * Gives a GameObject an ID registered with the scene's IDManager. Start generates a unique name
 * from IDPrefix when no ID was set and then registers the object; OnDestroy unregisters it.
 * Neither step runs without a SceneManager instance.
 */
using UnityEngine;
using GarroTix;

public class IDGameObject : MonoBehaviour, IIDObject
{
    public string IDPrefix = string.Empty;
    public string _id = string.Empty;
    
    public string ID {
        get {
            return _id;
        }
        set {
            _id = value;
        }
    }

    void Start()
    {
        SceneManager sceneMgr = SceneManager.Instance;
        if (sceneMgr == null) return;

        if (string.IsNullOrEmpty(ID))
        {
            ID = sceneMgr.IDManager.GenerateUniqueName(IDPrefix, true);
        }

        sceneMgr.IDManager.RegisterObject(this);
    }

    void OnDestroy()
    {
        if (!string.IsNullOrEmpty(ID))
        {
            SceneManager sceneMgr = SceneManager.Instance;
            if (sceneMgr != null)
            {
                sceneMgr.IDManager.UnregisterObject(this);
            }
        }
    }
}
