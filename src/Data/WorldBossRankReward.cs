/*
 * Holds reward rows keyed by int id. Each row has level, max and min values, gold, diamond and
 * guild_coin amounts, and a reward dictionary of int to int lists. protobuf-net fills the static
 * table on the first create call from a persistent data file, or from the bundled resource when
 * that file is absent.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using ProtoBuf;
using Newtonsoft.Json;

namespace Data
{
    [ProtoContract]
    public class WorldBossRankReward
    {
		/// <summary>
		/// Null until the first create call; create loads only while it is null.
		/// </summary>
		public static Dictionary<int, WorldBossRankReward> items;
		[ProtoMember(1)]
		public int lv;
		[ProtoMember(2)]
		public int max;
		[ProtoMember(3)]
		public int min;
		[ProtoMember(4)]
		public int gold;
		[ProtoMember(5)]
		public int diamond;
		[ProtoMember(6)]
		public int guild_coin;
		[ProtoMember(7)]
		public Dictionary<int, List<int>> reward = new Dictionary<int, List<int>>();
		public static WorldBossRankReward create(int id)
		    {
		        if (items == null)
		        {
		            string dataFilePath = string.Empty;
		                string xlsFileName = string.Empty;
		                xlsFileName = Application.persistentDataPath + "/new_data/world_boss_rank_reward.bin.bytes";
		                if (File.Exists(xlsFileName)) {
		                    using (var file = File.OpenRead(xlsFileName))
		                    {   
		                        items = Serializer.Deserialize<Dictionary<int, WorldBossRankReward>>(file);
		                    }
		                } else {
		                    TextAsset ta = ResLoader.Load("new_data/world_boss_rank_reward.bin") as TextAsset;
		                    byte[] bytes = ta.bytes;
		                    Stream stream = new MemoryStream(bytes);
		                    items = Serializer.Deserialize<Dictionary<int, WorldBossRankReward>>(stream);
		                }
		        }
		        // Missing ids give null.
		        return (!items.ContainsKey(id)) ? null : items[id];
		    }
	}
}
