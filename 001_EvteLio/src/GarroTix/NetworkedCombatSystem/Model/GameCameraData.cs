/*
 * Serializable snapshot of a camera: position on three axes, field of view, and horizontal and
 * vertical rotation, all floats. Both directions of serialization go through SerializationHelper,
 * and the protected constructor is the one ISerializable deserialization calls.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;

namespace GarroTix.NetworkedCombatSystem.Model
{
	[Serializable]
	public class GameCameraData : ISerializable
	{
		protected GameCameraData(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Deserialize(this, info, context);
		}
		
		/// <summary>
		/// Leaves every property at 0.
		/// </summary>
		public GameCameraData()
		{
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Serialize(this, info, context);
		}

		public float CameraX
		{
			get;
			set;
		}
		
		public float CameraY
		{
			get;
			set;
		}
		
		public float CameraZ
		{
			get;
			set;
		}
		
		public float CameraFov
		{
			get;
			set;
		}
		
		public float CameraRotationHor
		{
			get;
			set;
		}
		
		public float CameraRotationVer
		{
			get;
			set;
		}

        public override string ToString()
        {
            return string.Format("[FSICameraData: CameraX={0}, CameraY={1}, CameraZ={2}, CameraFov={3}, CameraRotationHor={4}, CameraRotationVer={5}]", CameraX, CameraY, CameraZ, CameraFov, CameraRotationHor, CameraRotationVer);
        }
	}
}
