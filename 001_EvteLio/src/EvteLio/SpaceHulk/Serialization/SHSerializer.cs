using System.IO;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using Sfs2X.Util;
using EvteLio.SpaceHulk.Serialization;
using static Manager;

namespace EvteLio.SpaceHulk.Serialization
{
	public class SHSerializer
	{
		public SHSerializer()
		{
		}

		//----------------------------------------------------------------------------------
		public static byte[] SaveModel(ISHSerializable model, bool innocent)
		{
			// The model prepares its own state with the innocent flag before any bytes are
			// produced, so the serialized graph reflects that flag.
			model.PrepareSerialization(innocent);

			// This is null when binary serialization throws, so SaveModel can also return null.
			var data = ObjectToCompressedByteArray(model);
			return data;
		}
		
		public static T LoadModel<T>(byte[] data) where T : class, ISHSerializable
		{
			// The "as" cast turns a graph of another type into null as well, and this is only
			// logged, so callers must check for null themselves.
			var result = ObjectFromCompressedByteArray(data) as T;
			if(result==null)
			{
				UnityEngine.Debug.LogError("Model deserialization failed! Model is null.");
			}
			return result;
		}

		//-------------------------------------------------------------------------------------
		public static void SaveModelToFile(ISHSerializable model, string path)
		{
			// Saves to file always pass true for the innocent flag.
			var data = SHSerializer.SaveModel(model, true);
			File.WriteAllBytes(path, data);
		}

		public static void LoadWorldModelFromFile(string path)
		{
			var data = File.ReadAllBytes(path);
			var model = LoadModel<GarroTix.NetworkedCombatSystem.Model.WorldModel>(data);
			// The loaded world is installed as the shared instance before the chapter and combat
			// state are restored from it.
			GarroTix.NetworkedCombatSystem.Model.WorldModel.SetInstanceAfterLoad(model);
			SystemSettings.Instance.Chapter = model.Chapter;
			var shmodel = model.SHModel;
			if(shmodel != null)
			{
				// Objective text is rebuilt only when a campaign has been selected and it has an
				// in-game mission.
				if (model.CurrentCampaignHasBeenSelected() && model.CurrentCampaign.InGameMission != null)
				{
					model.CurrentCampaign.InGameMission.Data.ParseObjectiveText();
				}
				
				// The combat model is assigned before HardLoadAfterDeserialization runs, and
				// mission control is restored from data held inside that model.
				GarroTix.NetworkedCombatSystem.Combat.Model = shmodel;
				shmodel.HardLoadAfterDeserialization();
				MissionControlManager.Deserialize(shmodel.MissionControlData);
			}
		}
		
		/// <summary>
		/// Unlike LoadWorldModelFromFile, this changes no shared state and returns the model, or
		/// null if the load failed.
		/// </summary>
		public static GarroTix.NetworkedCombatSystem.Model.WorldModel LoadWorldModelFromFileAndReturn(string path)
		{
			var data = File.ReadAllBytes(path);
			var model = LoadModel<GarroTix.NetworkedCombatSystem.Model.WorldModel>(data);
			return model;
		}

		//----------------------------------------------------------------------------------
		// Utility

		public static byte[] ObjectToByteArray(object obj)
		{
			try
			{
				var formatter = new BinaryFormatter();

				var stream = new System.IO.MemoryStream();
				formatter.Serialize(stream, obj);
				// ToArray copies the buffer, so closing the stream afterwards does not affect the
				// returned bytes.
				var data = stream.ToArray();

				stream.Close();
				return data;
			}
			catch(Exception ex)
			{
				// Any serialization error is logged with its stack trace and reported to callers
				// as null, not thrown.
				UnityEngine.Debug.LogError(string.Concat(new object[]{"Object ", obj, " serialization error: ", ex.Message, " ", ex.StackTrace}));
				return null;
			}
		}

		// ---------------------------------------------
		// Deserializes a byte array into an object
		public static object ObjectFromByteArray(byte[] data)
		{
			var stream = new System.IO.MemoryStream(data);
			stream.Position = 0;
			var formatter = new BinaryFormatter();
			// The binder decides which types the serialized type names map to before objects are
			// built.
			formatter.Binder = new GarroTix.NetworkedCombatSystem.GameTypesBinder();
			var result = formatter.Deserialize(stream);
			// CompleteLists runs only after the whole object graph has been built.
			GarroTix.NetworkedCombatSystem.SerializationHelper.CompleteLists();
			stream.Close();
			return result;
		}
		
		// ---------------------------------------------
		// Serializes an object into a compressed byte array
		public static byte[] ObjectToCompressedByteArray(object obj)
		{
			var array = ObjectToByteArray(obj);
			if(array==null)
				return null;
			var compressed = new ByteArray(array);
			compressed.Compress();
			return compressed.Bytes;
		}
		
		// ---------------------------------------------
		// Deserializes a compressed byte array into an object
		public static object ObjectFromCompressedByteArray(byte[] data)
		{
			var compressed = new ByteArray(data);
			// The flag is set by hand so that Uncompress treats the raw input as compressed, so
			// the data is expected to come from ObjectToCompressedByteArray.
			compressed.Compressed = true;
			compressed.Uncompress();
			return ObjectFromByteArray(compressed.Bytes);
		}
	}
}
