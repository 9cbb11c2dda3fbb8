using UnityEngine;

/// <summary>
/// Sets the global maximum shader LOD every frame, so changes to _shaderLOD take effect at once and
/// overrides elsewhere are replaced.
/// </summary>
public class ChangeShaderLOD : MonoBehaviour {
	
	public int _shaderLOD;
	
	void Start () {
		Shader.globalMaximumLOD = _shaderLOD;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Shader.globalMaximumLOD = _shaderLOD;
	}
}
