// Part of the engine stand-in: the editor namespace (UnityEditor); the project only imports it, so it holds just the inspector base.
namespace UnityEditor
{
	/// <summary>Base of custom inspectors; inspectors never run in the stand-in.</summary>
	public class Editor : UnityEngine.ScriptableObject
	{
		public UnityEngine.Object target;
	}
}
