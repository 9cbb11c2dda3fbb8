using Sfs2X.Protocol.Serialization;

namespace dk.evtelio.sh.data
{
    /// <summary>
    /// The part of the profile that is kept in the cloud: DLC, campaign unlocks, banners and the
    /// tutorials shown, each as the XML element the save game writes.
    /// </summary>
    [System.Serializable]
    public class CloudData : SerializableSFSType
    {
        #region member
        private string dlc = string.Empty;
        private string campaignUnlocks = string.Empty;
        private string bannersData = string.Empty;
        private string tutorialData = string.Empty;
        #endregion

        #region accessors
        public string Dlc
        {
            get { return dlc; }
            set { dlc = value; }
        }

        public string CampaignUnlocks
        {
            get { return campaignUnlocks; }
            set { campaignUnlocks = value; }
        }

        public string BannersData
        {
            get { return bannersData; }
            set { bannersData = value; }
        }

        public string TutorialData
        {
            get { return tutorialData; }
            set { tutorialData = value; }
        }
        #endregion

        /// <summary>
        /// The four elements under one Document root, the layout SHSaveGameController reads back.
        /// </summary>
        public string GetXmlDataString()
        {
            return "<Document>" + bannersData + campaignUnlocks + dlc + tutorialData + "</Document>";
        }
    }
}
