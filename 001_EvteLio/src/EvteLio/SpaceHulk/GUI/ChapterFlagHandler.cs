/*
 * Shows, hides and moves one flag object per chapter, plus optional highlight objects. Awake maps
 * ten UnitChapter values to their serialized flags and, where assigned, their highlights, and
 * records each flag's starting world position and rotation. RevealFlag, RevealAllFlags and
 * HideAllFlags toggle flags through that map, while ShowHighLight, HideHighLight and
 * HideHighLights do the same for highlights. setFlagPositionToSide moves one flag onto the
 * flagSidePosition transform, and resetFlagPositions puts all ten back. Awake has to run before
 * any other call, because the maps and recorded values are empty until then.
 */
using UnityEngine;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.GUI
{
    public class ChapterFlagHandler : MonoBehaviour
    {
        /// <summary>
        /// Each of the ten flags has to be assigned, since Awake reads every flag's transform
        /// without a null check.
        /// </summary>
        [SerializeField]
        private GameObject ultramarinesFlag;

        [SerializeField]
        private GameObject bloodAngelsFlag;

        [SerializeField]
        private GameObject spaceWolvesFlag;

        [SerializeField]
        private GameObject imperialFistsFlag;

        [SerializeField]
        private GameObject salamandersFlag;

        [SerializeField]
        private GameObject darkAngelsFlag;

        [SerializeField]
        private GameObject crimsonFistsFlag;

        [SerializeField]
        private GameObject novaMarinesFlag;

        [SerializeField]
        private GameObject fleshTearersFlag;

        [SerializeField]
        private GameObject angelsOfRedemptionFlag;

        /// <summary>
        /// Highlights may be left unassigned; Awake skips those, leaving that chapter out of the
        /// highlight map.
        /// </summary>
        [SerializeField]
        private GameObject ultramarinesHighlight;

        [SerializeField]
        private GameObject bloodAngelsHighlight;

        [SerializeField]
        private GameObject spaceWolvesHighlight;

        [SerializeField]
        private GameObject imperialFistsHighlight;

        [SerializeField]
        private GameObject salamandersHighlight;

        [SerializeField]
        private GameObject darkAngelsHighlight;

        [SerializeField]
        private GameObject crimsonFistsHighlight;

        [SerializeField]
        private GameObject novaMarinesHighlight;

        [SerializeField]
        private GameObject fleshTearersHighlight;

        [SerializeField]
        private GameObject angelsOfRedemptionHighlight;

        /// <summary>
        /// Marker whose world position and rotation and local scale a flag copies in
        /// setFlagPositionToSide.
        /// </summary>
        [SerializeField]
        private Transform flagSidePosition;

        /// <summary>
        /// Filled in Awake with exactly the ten chapters below; a lookup for any other value, None
        /// included, throws KeyNotFoundException.
        /// </summary>
        private Dictionary<UnitChapter, GameObject> flags = new Dictionary<UnitChapter, GameObject>();
        /// <summary>
        /// Holds only chapters whose highlight object was assigned.
        /// </summary>
        private Dictionary<UnitChapter, GameObject> highlights = new Dictionary<UnitChapter, GameObject>();

        /// <summary>
        /// World positions captured in Awake so resetFlagPositions can undo a move to the side.
        /// </summary>
        private Vector3 positionUltraMarinesFlag;
        private Vector3 positionSpaceWolvesFlag;
        private Vector3 positionBloodAngelsFlag;
        private Vector3 positionImperialFistsFlag;
        private Vector3 positionSalamandersFlag;
        private Vector3 positionDarkAngelsFlag;
        private Vector3 positionCrimsonFistsFlag;
        private Vector3 positionNovaMarinesFlag;
        private Vector3 positionFleshTearersFlag;
        private Vector3 positionAngelsOfRedemptionFlag;

        /// <summary>
        /// World rotations captured in Awake, restored alongside the positions.
        /// </summary>
        private Quaternion rotationUltraMarinesFlag;
        private Quaternion rotationSpaceWolvesFlag;
        private Quaternion rotationBloodAngelsFlag;
        private Quaternion rotationImperialFistsFlag;
        private Quaternion rotationSalamandersFlag;
        private Quaternion rotationDarkAngelsFlag;
        private Quaternion rotationCrimsonFistsFlag;
        private Quaternion rotationNovaMarinesFlag;
        private Quaternion rotationFleshTearersFlag;
        private Quaternion rotationAngelsOfRedemptionFlag;

        private void Awake()
        {
            flags[UnitChapter.Ultramarines] = ultramarinesFlag;
            flags[UnitChapter.BloodAngels] = bloodAngelsFlag;
            flags[UnitChapter.SpaceWolves] = spaceWolvesFlag;
            flags[UnitChapter.ImperialFists] = imperialFistsFlag;
            flags[UnitChapter.Salamanders] = salamandersFlag;
            flags[UnitChapter.DarkAngels] = darkAngelsFlag;
            flags[UnitChapter.CrimsonFists] = crimsonFistsFlag;
            flags[UnitChapter.NovaMarines] = novaMarinesFlag;
            flags[UnitChapter.FleshTearers] = fleshTearersFlag;
            flags[UnitChapter.AngelsOfRedemption] = angelsOfRedemptionFlag;

            // Unity's bool conversion on the object is false for unassigned or destroyed
            // references, so those never enter the map.
            if (ultramarinesHighlight) highlights[UnitChapter.Ultramarines] = ultramarinesHighlight;
            if (bloodAngelsHighlight) highlights[UnitChapter.BloodAngels] = bloodAngelsHighlight;
            if (spaceWolvesHighlight) highlights[UnitChapter.SpaceWolves] = spaceWolvesHighlight;
            if (imperialFistsHighlight) highlights[UnitChapter.ImperialFists] = imperialFistsHighlight;
            if (salamandersHighlight) highlights[UnitChapter.Salamanders] = salamandersHighlight;
            if (darkAngelsHighlight) highlights[UnitChapter.DarkAngels] = darkAngelsHighlight;
            if (crimsonFistsHighlight) highlights[UnitChapter.CrimsonFists] = crimsonFistsHighlight;
            if (novaMarinesHighlight) highlights[UnitChapter.NovaMarines] = novaMarinesHighlight;
            if (fleshTearersHighlight) highlights[UnitChapter.FleshTearers] = fleshTearersHighlight;
            if (angelsOfRedemptionHighlight) highlights[UnitChapter.AngelsOfRedemption] = angelsOfRedemptionHighlight;

            // Read in world space, matching how setFlagPositionToSide and resetFlagPositions write
            // the transforms back.
            positionUltraMarinesFlag = ultramarinesFlag.transform.position;
            positionSpaceWolvesFlag = spaceWolvesFlag.transform.position;
            positionBloodAngelsFlag = bloodAngelsFlag.transform.position;
            positionImperialFistsFlag = imperialFistsFlag.transform.position;
            positionSalamandersFlag = salamandersFlag.transform.position;
            positionDarkAngelsFlag = darkAngelsFlag.transform.position;
            positionCrimsonFistsFlag = crimsonFistsFlag.transform.position;
            positionNovaMarinesFlag = novaMarinesFlag.transform.position;
            positionFleshTearersFlag = fleshTearersFlag.transform.position;
            positionAngelsOfRedemptionFlag = angelsOfRedemptionFlag.transform.position;

            rotationUltraMarinesFlag = ultramarinesFlag.transform.rotation;
            rotationSpaceWolvesFlag = spaceWolvesFlag.transform.rotation;
            rotationBloodAngelsFlag = bloodAngelsFlag.transform.rotation;
            rotationImperialFistsFlag = imperialFistsFlag.transform.rotation;
            rotationSalamandersFlag = salamandersFlag.transform.rotation;
            rotationDarkAngelsFlag = darkAngelsFlag.transform.rotation;
            rotationCrimsonFistsFlag = crimsonFistsFlag.transform.rotation;
            rotationNovaMarinesFlag = novaMarinesFlag.transform.rotation;
            rotationFleshTearersFlag = fleshTearersFlag.transform.rotation;
            rotationAngelsOfRedemptionFlag = angelsOfRedemptionFlag.transform.rotation;
        }

        /// <summary>
        /// Hides every flag first, so at most one stays visible. None leaves all hidden, and a
        /// chapter with no entry throws after the hide pass.
        /// </summary>
        public void RevealFlag(UnitChapter chapter)
        {
            foreach (var flag in flags)
            {
                flag.Value.SetActive(false);
            }
            if (chapter != UnitChapter.None)
            {
                flags[chapter].SetActive(true);
            }
        }

        public void ShowHighLight(UnitChapter chapter)
        {
            // None is ignored; a chapter whose highlight was not assigned has no key, so the
            // lookup below throws KeyNotFoundException.
            if (chapter == UnitChapter.None)
            {
                return;
            }
            highlights[chapter].SetActive(true);
        }

        public void HideHighLight(UnitChapter chapter)
        {
            // Same rules as ShowHighLight, turning the highlight off instead.
            if (chapter == UnitChapter.None)
            {
                return;
            }
            highlights[chapter].SetActive(false);
        }

        public void HideHighLights()
        {
            // Covers only the highlights registered in Awake.
            foreach (var highlight in highlights)
            {
                highlight.Value.SetActive(false);
            }
        }

        public void RevealAllFlags()
        {
            // Turns on all ten flags; highlights are left as they are.
            foreach (var flag in flags)
            {
                flag.Value.SetActive(true);
            }
        }

        public void HideAllFlags()
        {
            // Same pass as the first loop of RevealFlag, without revealing one afterwards.
            foreach (var flag in flags)
            {
                flag.Value.SetActive(false);
            }
        }

        /// <summary>
        /// There is no None guard here, so None throws on lookup. Scale is copied too, e.g. a
        /// marker scaled 0.5 leaves the flag at half size until resetFlagPositions.
        /// </summary>
        public void setFlagPositionToSide(UnitChapter chapter)
        {
            flags[chapter].transform.position = flagSidePosition.position;
            flags[chapter].transform.rotation = flagSidePosition.rotation;
            flags[chapter].transform.localScale = flagSidePosition.localScale;
        }

        /// <summary>
        /// Works on the serialized fields directly, moving all ten flags back to the position and
        /// rotation recorded in Awake.
        /// </summary>
        public void resetFlagPositions()
        {
            ultramarinesFlag.transform.position = positionUltraMarinesFlag;
            spaceWolvesFlag.transform.position = positionSpaceWolvesFlag;
            bloodAngelsFlag.transform.position = positionBloodAngelsFlag;
            imperialFistsFlag.transform.position = positionImperialFistsFlag;
            salamandersFlag.transform.position = positionSalamandersFlag;
            darkAngelsFlag.transform.position = positionDarkAngelsFlag;
            crimsonFistsFlag.transform.position = positionCrimsonFistsFlag;
            novaMarinesFlag.transform.position = positionNovaMarinesFlag;
            fleshTearersFlag.transform.position = positionFleshTearersFlag;
            angelsOfRedemptionFlag.transform.position = positionAngelsOfRedemptionFlag;

            ultramarinesFlag.transform.rotation = rotationUltraMarinesFlag;
            spaceWolvesFlag.transform.rotation = rotationSpaceWolvesFlag;
            bloodAngelsFlag.transform.rotation = rotationBloodAngelsFlag;
            imperialFistsFlag.transform.rotation = rotationImperialFistsFlag;
            salamandersFlag.transform.rotation = rotationSalamandersFlag;
            darkAngelsFlag.transform.rotation = rotationDarkAngelsFlag;
            crimsonFistsFlag.transform.rotation = rotationCrimsonFistsFlag;
            novaMarinesFlag.transform.rotation = rotationNovaMarinesFlag;
            fleshTearersFlag.transform.rotation = rotationFleshTearersFlag;
            angelsOfRedemptionFlag.transform.rotation = rotationAngelsOfRedemptionFlag;

            // Awake records no scale, so every flag is set to unit scale, which undoes the scale
            // copied from the side marker.
            ultramarinesFlag.transform.localScale = Vector3.one;
            spaceWolvesFlag.transform.localScale = Vector3.one;
            bloodAngelsFlag.transform.localScale = Vector3.one;
            imperialFistsFlag.transform.localScale = Vector3.one;
            salamandersFlag.transform.localScale = Vector3.one;
            darkAngelsFlag.transform.localScale = Vector3.one;
            crimsonFistsFlag.transform.localScale = Vector3.one;
            novaMarinesFlag.transform.localScale = Vector3.one;
            fleshTearersFlag.transform.localScale = Vector3.one;
            angelsOfRedemptionFlag.transform.localScale = Vector3.one;
        }
    }
}
