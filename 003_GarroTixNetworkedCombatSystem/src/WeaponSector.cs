/*
 * Holds a weapon sector's full width as a single angle, taken from an int or an XML "angle"
 * attribute, and splits it evenly around zero.
 */
using System;
using GarroTix.Core;
using System.Xml;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	#region WeaponSector

	[Serializable()]
	public class WeaponSector : ISerializable
	{
		
		private double angle;
		
		protected WeaponSector (SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Deserialize (this, info, context);
		}

		public WeaponSector(int angle)
		{
			this.angle = angle;
		}

		public WeaponSector(XmlNode node)
		{
			if (node != null) {
				// A null node gives a sector of width zero.
				this.angle = DataHelper.ParseDouble (node.Attributes["angle"].Value);
			}
			else {
				this.angle = 0;
			}
		}

		public void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// default fields
			SerializationHelper.Serialize (this, info, context);
		}

		/// <summary>
		/// Half the width lies on each side, so an angle of 90 gives MaxAngle 45 and MinAngle -45.
		/// </summary>
		public double MaxAngle
		{
			get
			{
				return angle / 2;
			}
		}
		public double MinAngle
		{
			get
			{
				return -1 * angle / 2;
			}
		}

		public override string ToString()
		{
			return "WeaponSector: " + angle;
		}
	}

	#endregion

}
