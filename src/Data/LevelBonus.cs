/*
 * Loads the level bonus table from protobuf on the first create call into a static int-keyed map
 * and returns rows from it. The persistent data copy is read before the bundled asset.
 */
namespace Data
{
	using System.IO;
	using System.Collections.Generic;
	using ProtoBuf;
	using UnityEngine;
	[ProtoContract()]
	public class LevelBonus
	{
		[ProtoMember(1)]
		public int level;
		/// <summary>
		/// bonus is a single-precision float. create returns the shared cached row, so changing it
		/// affects every later caller.
		/// </summary>
		[ProtoMember(2)]
		public float bonus;
		public static Dictionary<int,LevelBonus> items;
		public static LevelBonus create( int id )
		{
			if (items == null) {
				string path=string.Empty;
				string script=string.Empty;
				path = Application.persistentDataPath+"/new_data/level_bonus.bin.bytes";
				if (File.Exists(path)) {
					using( var file = File.OpenRead(path) ) {
						items = Serializer.Deserialize<Dictionary<int,LevelBonus>>(file);
					}
				}else {
					byte[] bb = (Resources.Load("new_data/level_bonus.bin") as TextAsset).bytes;
					MemoryStream m = new MemoryStream(bb);
					items = Serializer.Deserialize<Dictionary<int, LevelBonus>>(m);
				}
			}
			return !items.ContainsKey( id ) ? null : items[id];
		}
	}
}
