using GarroTix.Core;
using System.Collections;

namespace GarroTix.NetworkedCombatSystem{
  /// <summary>
  /// Require the class to be able to handle information
  /// that is drawn on grid in editor
  /// </summary>
  public interface IEditorObjectAttributes{
    Hashtable GetAttributes();
    /// <summary>
    /// editorMode tells the level editor apart from runtime loading.
    /// </summary>
    void SetAttributes(Hashtable data,bool editorMode);
  }
}
