/*
 * Draws a single Test button that builds a stack with
 * StackGenerator.GenerateFixedBlipsAndGSStack(12, 18) and prints it.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

public class StackGeneratorTest : MonoBehaviour {

	void Start () {
	}
	
	void Update () {
	
	}

    void OnGUI()
    {

        if (GUILayout.Button("Test"))
        {
            var stack = StackGenerator.GenerateFixedBlipsAndGSStack(12, 18);
            Debug.LW("Generated stack: ");
            StackGenerator.PrintStack(stack);
        }
    }
}
