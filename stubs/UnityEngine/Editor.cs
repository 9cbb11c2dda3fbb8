// Part of the engine stand-in: the editor namespace (UnityEditor); the project only imports it, so it holds just the inspector base and its attribute.
using System;

namespace UnityEditor
{
	/// <summary>Base of custom inspectors; inspectors never run in the stand-in.</summary>
	public class Editor : UnityEngine.ScriptableObject
	{
		public UnityEngine.Object target;
		public virtual void OnInspectorGUI() { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CustomEditor : Attribute
	{
		public Type inspectedType;
		public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
	}
}
