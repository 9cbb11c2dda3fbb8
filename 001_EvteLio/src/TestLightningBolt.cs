/*
 * Test panel for a lightning bolt prefab. Its buttons spawn or remove one instance and step the
 * length by 2 and the angle by 5 degrees. UpdateParameters reapplies rotation, bolt length and
 * position whenever a value changes.
 */
using UnityEngine;

public class TestLightningBolt : MonoBehaviour
{
	public GameObject prefab;
	public Transform fxStartNode;
	GameObject fxObject;
	
	float angle = 0f;
	float length = 4f;

	void Start ()
	{
	}
	
	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(16, 16, 200, 500));
		
		GUILayout.Label("Combat Animation");
		if(GUILayout.Button("Try it"))
		{
			InstantiateFX();
		}
		if(GUILayout.Button("Fuck it"))
		{
			DestroyFX();
		}
		
		if( GUILayout.Button( "Length -" ) )
		{
			length -= 2f;
			UpdateParameters();
		}
		if( GUILayout.Button( "Length +" ) )
		{
			length += 2f;
			UpdateParameters();
		}
		GUILayout.Label( "Current length: " + length );
		
		if( GUILayout.Button( "Angle -" ) )
		{
			angle -= 5f;
			// Stepping down from 0 lands on 360, not 355; stepping up from 360 then wraps back to
			// 0.
			if( angle < 0f )
			{
				angle = 360f;
			}
			UpdateParameters();
		}
		if( GUILayout.Button( "Angle +" ) )
		{
			angle += 5f;
			if( angle >= 360f )
			{
				angle = 0f;
			}
			UpdateParameters();
		}
		GUILayout.Label( "Current angle: " + angle );
		
		GUILayout.EndArea();
	}
	
	void DestroyFX()
	{
		if(fxObject != null)
		{
			Destroy(fxObject);
			fxObject = null;
		}
	}
	
	void InstantiateFX()
	{
		DestroyFX();
		fxObject = Instantiate(prefab) as GameObject;
		UpdateParameters();
	}
	
	void UpdateParameters()
	{
		// With no instance, the new values are only stored and are applied later by InstantiateFX.
		if( fxObject == null )
		{
			return;
		}
		
		fxObject.transform.eulerAngles = new Vector3( 90, angle, 0 );
		
		LigthningBolt bolt = fxObject.GetComponent<LigthningBolt>();
		bolt.SetLength( length );
		
		// Rotates (0, -length) by minus the angle in the XZ plane and lifts it 1.5 above the start
		// node. Angle 0 places the effect length units along -Z, and angle 90 places it at -length
		// on X.
		const float DEG2RAD = -2f * Mathf.PI / 360f;
		float rad = DEG2RAD * angle;
		Vector2 point = new Vector2( 0f, -length );
		float rotX = point.x * Mathf.Cos(rad) - point.y * Mathf.Sin(rad);
    	float rotY = point.x * Mathf.Sin(rad) + point.y * Mathf.Cos(rad);
		fxObject.transform.position = fxStartNode.position + Vector3.up*1.5f + new Vector3( rotX, 0f, rotY );
	}
}
