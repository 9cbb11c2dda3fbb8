/*
 * Debug panel that walks a unit across a tile grid by chaining movement clips. Each button picks a
 * tile count and a direction, and GetMoveAnimations turns that into a sequence of clips. The
 * coroutine plays the clips one at a time. When each clip stops, it adds that clip's offset from
 * animationOffsets to this object's position, and it finishes on Idle01. Depending on the toggle,
 * clips either start at once or cross-fade in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TerminatorCurvedMovement : MonoBehaviour {

	/// <summary>
	/// The Animation that plays the movement clips; it is referenced here rather than fetched from
	/// this object.
	/// </summary>
	public Animation unitAnim;
	/// <summary>
	/// Its local position is recorded before each clip and put back afterward, so any displacement
	/// the clip gave it is undone.
	/// </summary>
	public Transform counterTurn;

	Vector3 initialPosition;
	/// <summary>
	/// Displacement per clip name, added to this object after the clip ends; one tile is two units
	/// along an axis.
	/// </summary>
	Dictionary<string, Vector3> animationOffsets;

	bool crossFade;

	void Start() {
		unitAnim.CrossFadeQueued("Idle01", 0.4f, QueueMode.PlayNow);

		initialPosition = transform.position;

		InitOffsets();
	}

	void InitOffsets()
	{
		// Every name that GetMoveAnimations can return needs an entry here, or the lookup in the
		// coroutine throws KeyNotFoundException.
		animationOffsets = new Dictionary<string, Vector3>();
		animationOffsets["Walk1Tile"] = new Vector3(0, 0, 2);

		animationOffsets["Walk2TileStop"] = new Vector3(0, 0, 4);

		// Start, each cycle and finish add two units apiece, so 3 tiles = 6 units and 5 tiles =
		// 10.
		animationOffsets["WalkStartMovement"] = new Vector3(0, 0, 2);

		animationOffsets["WalkCycleMovement"] = new Vector3(0, 0, 2);

		animationOffsets["WalkFinishMovement"] = new Vector3(0, 0, 2);

		// Negative x is a step to the left and positive x a step to the right, while z advances.
		animationOffsets["1TileDiagonalMovement"] = new Vector3(-2, 0, 2);
		animationOffsets["1TileDiagonalRightMovement"] = new Vector3(2, 0, 2);

		// A half-tile start and finish surround full-tile cycles; e.g. 2 tiles left = (-1,0,1) +
		// (-2,0,2) + (-1,0,1) = (-4,0,4).
		animationOffsets["WalkDiagonalLeftStart"] = new Vector3(-1, 0, 1);
		animationOffsets["WalkCycleDiagonalLeft"] = new Vector3(-2, 0, 2);
		animationOffsets["WalkDiagonalLeftFinish"] = new Vector3(-1, 0, 1);

		animationOffsets["WalkDiagonalRightStart"] = new Vector3(1, 0, 1);
		animationOffsets["WalkCycleDiagonalRight"] = new Vector3(2, 0, 2);
		animationOffsets["WalkDiagonalRightFinish"] = new Vector3(1, 0, 1);

		// Backward moves use negative z, and only one-tile variants exist.
		animationOffsets["ReverseWalk1Tile"] = new Vector3(0, 0, -2);
		animationOffsets["ReverseWalk1TileLeft"] = new Vector3(-2, 0, -2);
		animationOffsets["ReverseWalk1TileRight"] = new Vector3(2, 0, -2);
	}

	void OnGUI() {
		// A 600-pixel-tall panel, to fit the longer list of buttons.
		GUILayout.BeginArea(new Rect(Screen.width - 200, 16, 200, 600));
		GUILayout.Label("Terminator Animation");

		// Play reads this for every later clip, including clips in the middle of a sequence.
		crossFade = GUILayout.Toggle(crossFade, "Cross fade");

		if (GUILayout.Button("Move 1 tile")) {
			// Arguments are tiles, diagonal, left and back; left has effect only when diagonal is
			// true.
			StartCoroutine(TerminatorMovementCoroutine(1, false, false, false));
		}
		
		if (GUILayout.Button("Move 2 tiles")) {
			StartCoroutine(TerminatorMovementCoroutine(2, false, false, false));
		}

		if (GUILayout.Button("Move 3 tiles")) {
			StartCoroutine(TerminatorMovementCoroutine(3, false, false, false));
		}
		
		if (GUILayout.Button("Move 4 tiles")) {
			StartCoroutine(TerminatorMovementCoroutine(4, false, false, false));
		}
		
		if (GUILayout.Button("Move 5 tiles")) {
			StartCoroutine(TerminatorMovementCoroutine(5, false, false, false));
		}

		if (GUILayout.Button("Move 1 tile left")) {
			StartCoroutine(TerminatorMovementCoroutine(1, true, true, false));
		}

		if (GUILayout.Button("Move 2 tiles left")) {
			StartCoroutine(TerminatorMovementCoroutine(2, true, true, false));
		}
		
		if (GUILayout.Button("Move 3 tiles left")) {
			StartCoroutine(TerminatorMovementCoroutine(3, true, true, false));
		}

		if (GUILayout.Button("Move 1 tile right")) {
			StartCoroutine(TerminatorMovementCoroutine(1, true, false, false));
		}
		
		if (GUILayout.Button("Move 2 tiles right")) {
			StartCoroutine(TerminatorMovementCoroutine(2, true, false, false));
		}
		
		if (GUILayout.Button("Move 3 tiles right")) {
			StartCoroutine(TerminatorMovementCoroutine(3, true, false, false));
		}

		if (GUILayout.Button("Move back")) {
			StartCoroutine(TerminatorMovementCoroutine(1, false, false, true));
		}
		
		if (GUILayout.Button("Move back left")) {
			StartCoroutine(TerminatorMovementCoroutine(1, true, true, true));
		}
		
		if (GUILayout.Button("Move back right")) {
			StartCoroutine(TerminatorMovementCoroutine(1, true, false, true));
		}

		if (GUILayout.Button("Reset position")) {
			// Halts any running sequence before snapping back, so no pending offset lands after
			// the reset.
			StopAllCoroutines();
			transform.position = initialPosition;
			// Idle is queued to begin once the current clips finish.
			unitAnim.CrossFadeQueued("Idle01", 0.2f, QueueMode.CompleteOthers);
		}

		GUILayout.EndArea();
	}

	/// <summary>
	/// With cross-fade on, clips blend in over 0.5 s; otherwise Play switches to the clip at once.
	/// </summary>
	void Play(string name) {
		if (crossFade) {
			unitAnim.CrossFade(name, 0.5f);
		} else {
			unitAnim.Play(name);
		}
	}

	IEnumerator TerminatorMovementCoroutine(int tilesCount, bool diagonal, bool left, bool back) {
		List<string> moveAnimations = GetMoveAnimations(tilesCount, diagonal, left, back);
		// An unsupported combination has already logged an error, so nothing plays.
		if (moveAnimations == null) {
			yield break;
		}

		for (int i = 0; i < moveAnimations.Count; i++)
		{
			string animationName = moveAnimations[i];
			// Looked up before the clip starts, so a missing entry fails before any motion.
			Vector3 offset = animationOffsets[animationName];
			
			Vector3 ctPosition = counterTurn.localPosition;
			Play(animationName);
			
			// Polls once per frame until the clip is no longer playing.
			while (unitAnim.IsPlaying(animationName))
			{
				yield return new WaitForEndOfFrame();
			}
			
			Vector3 dif = transform.TransformDirection(counterTurn.localPosition - ctPosition);
			dif.y = 0;
			// Restores counterTurn to its pre-clip local position, so the fixed offset below is
			// the only lasting movement; e.g. after Walk1Tile, counterTurn is back where it
			// started and this object is +2 on z.
			counterTurn.localPosition = ctPosition;
			
			// The offset is added in world axes and is not rotated by the object's facing.
			transform.position += offset;
		}
		
		// Goes back to idle after the last clip.
		Play("Idle01");
	}

	/// <summary>
	/// Maps a move request to its clip list. Supported requests are 1–5 tiles straight ahead, 1–3
	/// tiles diagonally left or right, and 1 tile back (straight, left or right). Anything else
	/// logs an error and returns null.
	/// </summary>
	List<string> GetMoveAnimations(int tilesCount, bool diagonal, bool left, bool back) {
		if (!back) {
			if (!diagonal) {
				if (tilesCount == 1) {
					return new List<string>(new string[] { "Walk1Tile" });
				} else if (tilesCount == 2) {
					return new List<string>(new string[] { "Walk2TileStop" });
				} else if (tilesCount == 3) {
					// Three or more straight tiles use a start, then tiles − 2 cycles, then a
					// finish.
					return new List<string>(new string[] { "WalkStartMovement", "WalkCycleMovement", "WalkFinishMovement" });
				} else if (tilesCount == 4) {
					return new List<string>(new string[] { "WalkStartMovement", "WalkCycleMovement", "WalkCycleMovement", "WalkFinishMovement" });
				} else if (tilesCount == 5) {
					return new List<string>(new string[] { "WalkStartMovement", "WalkCycleMovement", "WalkCycleMovement", "WalkCycleMovement", "WalkFinishMovement" });
				}
			} else {
				if (left) {
					if (tilesCount == 1) {
						return new List<string>(new string[] { "1TileDiagonalMovement" });
					} else if (tilesCount == 2) {
						return new List<string>(new string[] { "WalkDiagonalLeftStart", "WalkCycleDiagonalLeft", "WalkDiagonalLeftFinish" });
					} else if (tilesCount == 3) {
						return new List<string>(new string[] { "WalkDiagonalLeftStart", "WalkCycleDiagonalLeft", "WalkCycleDiagonalLeft", "WalkDiagonalLeftFinish" });
					}
				} else {
					if (tilesCount == 1) {
						return new List<string>(new string[] { "1TileDiagonalRightMovement" });
					} else if (tilesCount == 2) {
						return new List<string>(new string[] { "WalkDiagonalRightStart", "WalkCycleDiagonalRight", "WalkDiagonalRightFinish" });
					} else if (tilesCount == 3) {
						return new List<string>(new string[] { "WalkDiagonalRightStart", "WalkCycleDiagonalRight", "WalkCycleDiagonalRight", "WalkDiagonalRightFinish" });
					}
				}
			}
		} else {
			if (!diagonal) {
				if (tilesCount == 1) {
					return new List<string>(new string[] { "ReverseWalk1Tile" });
				}
			} else {
				if (left) {
					if (tilesCount == 1) {
						return new List<string>(new string[] { "ReverseWalk1TileLeft" });
					}
				} else {
					if (tilesCount == 1) {
						return new List<string>(new string[] { "ReverseWalk1TileRight" });
					}
				}
			}
		}
		Debug.LogError("Invalid aniamtion parameters: " + tilesCount + " " + diagonal + " " + left + " " + back);
		return null;
	}
}
