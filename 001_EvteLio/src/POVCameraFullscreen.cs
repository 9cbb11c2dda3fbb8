/*
 * Start sets the render texture to 512 by 512, scales and places a HUD element and sets its render
 * queue number to 5000. Pressing C flips bigPov, and UpdatePOV then hides the element when the
 * flag is set and shows it otherwise.
 */
using UnityEngine;

public class POVCameraFullscreen : MonoBehaviour
{
	public Texture renderTex;
	public GameObject hudElement;
	private bool bigPov = false;
	
	// Use this for initialization
	void Start ()
	{
		renderTex.width = 512;
		renderTex.height = 512;
		
		hudElement.transform.localScale = new Vector3(1280, 720, 0);
		hudElement.transform.localPosition = new Vector3(-820, 200, 0);
		
		hudElement.GetComponent<NGUISetRenderQueue>().m_RenderQueueNum = 5000;
		
		// Applies the initial false flag, so the element starts visible.
		UpdatePOV();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.C))
		{
			bigPov = !bigPov;
			UpdatePOV();
		}
	}
	
	void UpdatePOV()
	{
		if(bigPov)
		{
			hudElement.SetActive(false);
		}
		else
		{
			hudElement.SetActive(true);
		}
	}
}
