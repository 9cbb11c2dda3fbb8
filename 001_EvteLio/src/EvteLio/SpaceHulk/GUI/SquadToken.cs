/*
 * Moves a squad token on the map and shows the symbol of the current chapter on it. SetChapter
 * hides every symbol and turns on the one matching WorldModel's chapter. SetToPosition snaps the
 * token and MoveToPosition animates it through a coroutine; both stop any earlier move first, and
 * Moving reports whether the animation is under way.
 */
using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.GUI
{
	public class SquadToken : MonoBehaviour
	{

		[SerializeField]
		private float movemementSpeed = 5;

		/// <summary>
		/// If true, tries to stick the squad to target position. Disable to get the event that movement has stopped.
		/// </summary>
		[SerializeField]
		private bool stickToTargetPosition = false;

		[SerializeField]
		private bool linearMovement = true;

		[SerializeField]
		private GameObject bloodAngelsSymbol;

		[SerializeField]
		private GameObject ultramarinesSymbol;

		[SerializeField]
		private GameObject spaceWolvesSymbol;

		[SerializeField]
		private GameObject imperialFistsSymbol;

		[SerializeField]
		private GameObject salamandersSymbol;

		[SerializeField]
		private GameObject darkAngelsSymbol;

		[SerializeField]
		private GameObject crimsonFistsSymbol;

		[SerializeField]
		private GameObject novaMarinesSymbol;

		[SerializeField]
		private GameObject fleshTearersSymbol;

		[SerializeField]
		private GameObject angelsOfRedemptionSymbol;

		private IEnumerator moveCoroutine;

		public bool Moving { get; private set; }

		public void SetChapter()
		{
			bloodAngelsSymbol.SetActive(false);
			spaceWolvesSymbol.SetActive(false);
			ultramarinesSymbol.SetActive(false);
			imperialFistsSymbol.SetActive(false);
			salamandersSymbol.SetActive(false);
			darkAngelsSymbol.SetActive(false);
			crimsonFistsSymbol.SetActive(false);
			novaMarinesSymbol.SetActive(false);
			fleshTearersSymbol.SetActive(false);
			angelsOfRedemptionSymbol.SetActive(false);

			// A chapter with no case here leaves every symbol hidden.
			switch (WorldModel.Instance.Chapter)
			{
				case UnitChapter.BloodAngels:
					bloodAngelsSymbol.SetActive(true);
					break;
				case UnitChapter.SpaceWolves:
					spaceWolvesSymbol.SetActive(true);
					break;
				case UnitChapter.Ultramarines:
					ultramarinesSymbol.SetActive(true);
					break;
				case UnitChapter.ImperialFists:
					imperialFistsSymbol.SetActive(true);
					break;
				case UnitChapter.Salamanders:
					salamandersSymbol.SetActive(true);
					break;
				case UnitChapter.DarkAngels:
					darkAngelsSymbol.SetActive(true);
					break;
				case UnitChapter.CrimsonFists:
					crimsonFistsSymbol.SetActive(true);
					break;
				case UnitChapter.NovaMarines:
					novaMarinesSymbol.SetActive(true);
					break;
				case UnitChapter.FleshTearers:
					fleshTearersSymbol.SetActive(true);
					break;
				case UnitChapter.AngelsOfRedemption:
					angelsOfRedemptionSymbol.SetActive(true);
					break;
				default:
					Debug.LW("Chapter not implemented");
					break;
			}
		}

		public void SetToPosition(Transform target)
		{
			if (moveCoroutine != null)
				StopCoroutine(moveCoroutine);
			// Cleared here because a stopped coroutine never reaches its own reset.
			Moving = false;
			transform.position = target.position;
		}

		public void MoveToPosition(Transform target)
		{
			if (moveCoroutine != null)
				StopCoroutine(moveCoroutine);
			moveCoroutine = MoveSquad(target);
			StartCoroutine(moveCoroutine);
		}

		IEnumerator MoveSquad(Transform target)
		{
			Moving = true;
			// Stops within 1.1 steps of the target, so the last step cannot overshoot; with speed
			// 5 and 0.02 s frames a step is 0.1, so it stops inside 0.11.
			while (Vector3.Distance(transform.position, target.position) > (movemementSpeed*Time.deltaTime)*1.1)
			{
				if (linearMovement)
				{
					var direction = target.position - transform.position;
					transform.position += (direction.normalized * movemementSpeed * Time.deltaTime);
				}
				else
				{
					
					// With speed 5 and 0.02 s frames, this covers 10% of the remaining gap each
					// frame.
					transform.position = Vector3.Lerp(transform.position, target.position, movemementSpeed * Time.deltaTime);
				}
				yield return null;
			}
			Moving = false;
			while (true)
			{
				transform.position = target.position;
				// With sticking on, this loop re-snaps every frame and keeps the token on a moving
				// target. The coroutine then ends only when a later move or snap stops it, while
				// Moving already reads false.
				if (stickToTargetPosition == false)
					break;
				yield return null;
			}
			yield return true;
		}
	}
}
