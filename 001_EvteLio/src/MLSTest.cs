/*
 * Start-up check that puts an entity named Num under the manager's Level, then parses "(2+8)/2"
 * and logs it with its result, 5.
 */
using UnityEngine;


using EvteLio.MissionControlSystem;

public class MLSTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		EntityValue num = new EntityValue("Num");
		num.Value = 10;
		MissionControlManager.Instance.Level.AddChild(num);
		
		Expression exp = Expression.Parse("(2+8)/2");
		Debug.Log(exp.ToString() + " = " + exp.Value);
	}
}
