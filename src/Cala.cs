/*
 * Extension helpers for game data: whether a material can be looted or composed, the stages it
 * drops from, formation hero ids, hero rank stat bonuses, list cloning, a Base64 shape check, and
 * Rijndael string encryption. The material checks recurse through part1–part4 or through
 * Util.GetNeeds sub-materials. They read stage progress and inventory from the PlayerData
 * singleton, so their answers change as the player clears stages or gains items. The rank bonus
 * methods start from the same eight stat keys at zero and add Data.Rank rows whose id is a rank
 * level times 6 plus the class's slot rank id. Encrypt and Decrypt form a round trip when given
 * the same key and iv.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using CommandDataObjects;
using Data;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using Material = Data.Material;

public static class Cala {

    #region 材料获取

    /// <summary>
    /// 可以去招募或掉落的穿
    /// </summary>
    public static bool canLoot(this Material m) {
        //取出已通过关卡
        List<List<int>> stages = new List<List<int>>();

        // A material is lootable straight away if any of its recommended stages has been passed.
        foreach (List<int> stage in m.recommend_stage.Values) {
            if (PlayerData.Instance.DidTuituUnload(stage))	//已通过
            {
                stages.Add(stage);
            }
        }

        if (stages.Count > 0) {
            return true;
        }

        // Otherwise it is lootable only when it has at least one part across part1–part4 and every
        // part is itself lootable, checked recursively, so a material with no parts and no passed
        // stage gives false.
        int count = 0;
        int compose = 0;
        foreach (int key in m.part1.Keys) {
            count++;
            if (canLoot(Material.create(key))) {
                compose++;
            } else {
                // Any one part that cannot be looted fails the whole material at once.
                return false;
            }
        }
        foreach (int key in m.part2.Keys) {
            count++;
            if (canLoot(Material.create(key))) {
                compose++;
            } else {
                return false;
            }
        }
        foreach (int key in m.part3.Keys) {
            count++;
            if (canLoot(Material.create(key))) {
                compose++;
            } else {
                return false;
            }
        }
        foreach (int key in m.part4.Keys) {
            count++;
            if (canLoot(Material.create(key))) {
                compose++;
            } else {
                return false;
            }
        }
        return stages.Count > 0 || (count != 0 && count == compose);
    }

	/// <summary>
	/// 该材料是否可以被装备合成得到
	/// </summary>
	public static bool canCompose4EqpMat(this Material item, out bool yellow) {
		// Owned material stacks; each need is first met from these before falling back to
		// composing that need.
		List<InventoryItem> lootMats = PlayerData.Instance.getLootsWithType (ItemType.Material);
		yellow = false;
		// Example: a need of 5 of some key with 2 owned makes the method recurse into that key's
		// material, while owning 5 or more skips the recursion for that need.
		if (Util.GetNeeds (item).Count > 0) {
			foreach (CommandDataObjects.NeedOneInfo part in Util.GetNeeds(item)) {
				InventoryItem findMat = lootMats.Find (m => {
					return m.key == part.needkey;
				});
				// A missing stack counts as zero owned.
				int num = findMat == null ? 0 : findMat.num;
				// Every need is examined; the material is composable only if all needs are covered.
				if (part.neednum > num) {
					// When a need is short, it is covered only if that needed material can be
					// composed; its yellow flag is carried over.
					bool partYellow;
					// needkey is parsed as an int id, and a non-numeric key throws
					// FormatException.
					if (!Cala.canCompose4EqpMat (Material.create(int.Parse(part.needkey)), out partYellow)) {
						yellow = false;
						return false;
					}
					yellow = yellow || partYellow;
				}
			}
			return true;
		} else {
			// A material with no needs is a leaf: a passed recommended stage makes it obtainable
			// and sets yellow. With no stages at all, owning any equipment of the same eqp_color
			// makes it obtainable with yellow false.
			if (item.recommend_stage.Count > 0) {
				foreach (var one in item.recommend_stage) {
					if (PlayerData.Instance.DidTuituUnload(one.Value)) {
						yellow = true;
						return true;
					}
				}
				return false;
			} else {
				int color = item.eqp_color;
				bool isExistEquip = PlayerData.Instance.getLootsWithType (ItemType.Equip).Exists(e => e.color == color);
				if (isExistEquip) {
					yellow = false;
					return true;
				} else {
					return false;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// 可以合成
    /// </summary>
    public static bool canCompose(this Material m) {
        // count tallies parts and num tallies those either owned in the required quantity or
        // composable recursively. Example: part1 {A:3} with A owned once needs A to be composable,
        // while A owned 3 times is counted directly.
        int num = 0;
        int count = 0;
        foreach (int key in m.part1.Keys) {
            try {
                Material item = Material.create(key);
                count++;
                if (Util.Num(item) < m.part1[key]) {
                    if (canCompose(item)) {
                        num++;
                    }
                } else {
                    num++;
                }
            } catch (Exception) {
                return false;
            }
        }
        foreach (int key in m.part2.Keys) {
            try {
                Material item = Material.create(key);
                count++;
                if (Util.Num(item) < m.part2[key]) {
                    if (canCompose(item)) {
                        num++;
                    }
                } else {
                    num++;
                }
            } catch (Exception) {
                return false;
            }
        }
        foreach (int key in m.part3.Keys) {
            try {
                Material item = Material.create(key);
                count++;
                if (Util.Num(item) < m.part3[key]) {
                    if (canCompose(item)) {
                        num++;
                    }
                } else {
                    num++;
                }
            } catch (Exception) {
                return false;
            }
        }
        foreach (int key in m.part4.Keys) {
            try {
                Material item = Material.create(key);
                count++;
                if (Util.Num(item) < m.part4[key]) {
                    if (canCompose(item)) {
                        num++;
                    }
                } else {
                    num++;
                }
            } catch (Exception) {
                return false;
            }
        }

        // A material with no parts is never composable, because num must be non-zero.
        if (num == count && num != 0) {
            return true;
        } else {
            return false;
        }
    }

	/// <summary>
	/// 材料获取方式
	/// </summary>
	public static List<List<int>> GetLootGuideList(this Material m) {
		List<List<int>> stages = new List<List<int>>();
		foreach (List<int> stage in m.recommend_stage.Values) {
			if (PlayerData.Instance.DidTuituUnload(stage)) {
				//已通过
				stages.Add(stage);
			}
		}
		// Passed stages are ordered by their first element descending, with ties ordered by their
		// third element descending. Each stage list is read at index 0 and 2, so it needs at least
		// three elements.
		stages = stages.OrderByDescending(o => o[0]).ThenByDescending(o => o[2]).ToList();
		return stages;
	}

    #endregion

	#region 角色副本

	public static List<int> GetFormation(this Extendinfo info) {
		List<int> result = new List<int>();
		// A missing formation or hero list yields an empty list rather than null; otherwise the
		// hero ids keep the formation order.
		if (info.formation == null)  return result;
		if (info.formation.heros == null)  return result;
		info.formation.heros.ForEach(one => { result.Add(one.heroid); });
		return result;
	}
	#endregion

	#region 角色puls

	public static Dictionary<string, float> GetCurrentRankBonus(this HeroCard card) {
		// Every result has all eight stat keys, with zero where nothing contributes.
		List<string> keys = new List<string>() { "anti_evade", "def2", "def1", "hp", "atk", "evade", "anti_critical", "critical" };
		Dictionary<string, float> result = new Dictionary<string, float>();
		for (int i = 0; i < keys.Count; i++) 
		{
			result.Add(keys[i],0);
		}

		if (card.hero.ranks == null || card.hero.ranks.Count == 0) {
			return result;
		}

		// The loop indexes six slots, so when ranks is non-empty both ranks and rank_id must hold
		// at least six entries.
		for(int i=0; i<6; i++)
		{
			int rankload = card.hero.ranks[i].load;
			if(rankload != 0)
			{
                // The row id combines the current rank level with the slot's class rank id; for
                // example, rank_lv 2 and rank_id 3 give 2*6+3 = 15.
                int cache_key = (card.hero.rank_lv) * 6 + card.heroClass.rank_id[i];
				
				Data.Rank rankData = Data.Rank.create(cache_key);
				
				// Only loaded slots at the current rank contribute, each adding 70% of that row's
				// stats.
				float factor = 0.7f;

				result["anti_evade"]	+= rankData.anti_evade	* factor;
				
				result["def2"]			+= rankData.def2		* factor;
				
				result["def1"]			+= rankData.def1		* factor;
				
				result["hp"]			+= rankData.hp			* factor;
				
				result["atk"]			+= rankData.atk			* factor;
				
				result["evade"]			+= rankData.evade		* factor;

				result["anti_critical"]		+= rankData.anti_critical		* factor;

				result["critical"]		+= rankData.critical		* factor;
				
			}
		}

		return result;
	}

	public static Dictionary<string, float> GetTotalRankBonus(this HeroCard card) 
	{
		Dictionary<string, float> result = new Dictionary<string, float>();
		var keys = new List<string>() { "anti_evade", "def2", "def1", "hp", "atk", "evade", "anti_critical", "critical" };
		for (int i = 0; i < keys.Count; i++) 
		{
			result.Add(keys[i],0);
		}

		if (card.hero.ranks == null || card.hero.ranks.Count == 0) {
			return result;
		}

		//logic adapter
		for(int i=0; i<6; i++)
		{
			// Each slot sums the rows for rank levels 1 through rank_lv, and level 0 is skipped by
			// the tmpDestRank > 0 test. The current level counts only when that slot is loaded, so
			// with rank_lv 3 a loaded slot adds levels 1, 2 and 3, and an unloaded one adds 1 and
			// 2.
			for (int rank = 0;  rank <= card.hero.rank_lv ; rank++) {
				int tmpDestRank = rank;
				if(rank >= card.hero.rank_lv){
					if(card.hero.ranks[i].load == 0)tmpDestRank = -1;
				}

				if(tmpDestRank > 0)
				{
                    int cache_key = (tmpDestRank) * 6 + card.heroClass.rank_id[i];

                    Data.Rank rankData = Data.Rank.create(cache_key);
					
					float factor = tmpDestRank == card.hero.rank_lv? 1f : 1f;

					result["anti_evade"]	+= rankData.anti_evade	* factor;
					
					result["def2"]			+= rankData.def2		* factor;
					
					result["def1"]			+= rankData.def1		* factor;
					
					result["hp"]			+= rankData.hp			* factor;
					
					result["atk"]			+= rankData.atk			* factor;
					
					result["evade"]			+= rankData.evade		* factor;

					result["anti_critical"]		+= rankData.anti_critical		* factor;

					result["critical"]		+= rankData.critical		* factor;
					
				}
			}
		}
		
		return result;
	}

    #endregion

	/// <summary>
	/// 获取该位置对应的进阶属性
	/// </summary>
	/// <returns>The type1 bonus.</returns>
	/// <param name="card">Card.</param>
	/// <param name="posIndex">Position index,1开始</param>
	public static List<KeyValuePair<string,float>> getRankItemBonus(this HeroCard card, int posIndex) {
		List<KeyValuePair<string,float>> result = new List<KeyValuePair<string, float>>();
        // This reads card.rank rather than hero.rank_lv, and posIndex is 1-based, so posIndex 1
        // reads rank_id[0]. For example, rank 2 with rank_id[0] 4 gives row 16.
        int cache_key = (card.rank) * 6 + card.heroClass.rank_id[posIndex - 1];
        Data.Rank detail = Data.Rank.create(cache_key);
		List<string> keys = new List<string>() { "anti_evade", "def2", "def1", "hp", "atk", "evade", "anti_critical", "critical" };
		keys.ForEach (one => {
			float v = detail[one];
			// Only positive stats are returned, in the fixed key order, so the list may be empty.
			if(v > 0){
				result.Add(new KeyValuePair<string, float>(one,v));
			}
		});
		return result;
	}

    /// <summary>
    /// 克隆一个IList对象.
    /// </summary>
    /// <returns></returns>
    public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable{
        
        // The result is a new List holding each element's Clone() cast back to T; a null element
        // throws.
        return listToClone.Select(item => (T)item.Clone()).ToList();
    }

	public static bool IsBase64String(this string base64String) {
		// Handle an empty string as valid output:
		string decoded = base64String.Trim();
		
		// If the length is not a multple of 4, return false ...
		bool lenOk = decoded.Length % 4 == 0;
		
		// If Base64 of valid base64 alphabet , should match this regex ...
		bool base64Regex = Regex.IsMatch(decoded, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None);
		
		// Both tests must pass, and a null string throws on Trim before either test runs.
		return lenOk && base64Regex;
	}

	/// <summary>
	/// 解密
	/// </summary>
	/// <returns>The decrypt.</returns>
	/// <param name="text">待解密文本</param>
	public static string Decrypt(this string text, string key, string iv)
	{
		RijndaelManaged rijndaelCipher = new RijndaelManaged();
		
		rijndaelCipher.KeySize = 256;
		rijndaelCipher.BlockSize = 256;
		rijndaelCipher.Mode = CipherMode.CBC;
		rijndaelCipher.Padding = PaddingMode.PKCS7;
		
		
		// Key and iv are UTF-8 encoded, so with 256-bit key and block sizes each string must
		// encode to exactly 32 bytes, or the assignment throws.
		rijndaelCipher.Key = Encoding.UTF8.GetBytes(key);
		rijndaelCipher.IV = Encoding.UTF8.GetBytes(iv);
		
		ICryptoTransform transform = rijndaelCipher.CreateDecryptor();
		
		byte[] resultArray = null;
		using (MemoryStream memStreamDecryptor = new MemoryStream())
		{
			using (CryptoStream decryptor = new CryptoStream(
				memStreamDecryptor, transform, CryptoStreamMode.Write))
			{
				// text must be Base64, as produced by Encrypt; otherwise FromBase64String throws
				// FormatException.
				byte[] utfD1 = System.Convert.FromBase64String(text);
				decryptor.Write(utfD1, 0, utfD1.Length);
			}
			
			// The buffer is read only after the CryptoStream is disposed, because disposal flushes
			// the final block and strips the PKCS7 padding.
			resultArray = memStreamDecryptor.ToArray();
		}

		// The plaintext bytes are read as UTF-8, matching how Encrypt encodes them.
		string str = Encoding.UTF8.GetString(resultArray);

		return str;
	}


	/// <summary>
	/// 待加密文本.
	/// </summary>
	/// <returns>加密文本</returns>
	public static string Encrypt(this string text, string key, string iv) {
		// Mode is left at its default, CBC, which matches Decrypt; the key, iv and block size must
		// also match for a round trip.
		RijndaelManaged rijndaelCipher = new RijndaelManaged();
		rijndaelCipher.KeySize = 256;
		rijndaelCipher.BlockSize = 256;
		rijndaelCipher.Padding = PaddingMode.PKCS7;
		
		rijndaelCipher.Key = Encoding.UTF8.GetBytes(key);
		rijndaelCipher.IV = Encoding.UTF8.GetBytes(iv);
		
		ICryptoTransform transform = rijndaelCipher.CreateEncryptor(
			rijndaelCipher.Key, rijndaelCipher.IV);
		
		byte[] resultArray = null;
		using (MemoryStream memStreamEncryptor = new MemoryStream()) {
			using (CryptoStream encryptor = new CryptoStream(
				memStreamEncryptor, transform, CryptoStreamMode.Write)) {
				byte[] utf8Text = Encoding.UTF8.GetBytes(text);
				encryptor.Write(utf8Text, 0, utf8Text.Length);
			}
			
			// The buffer is read after the CryptoStream is disposed, so the final padded block is
			// included.
			resultArray = memStreamEncryptor.ToArray();
		}

		// The Base64 output is the form Decrypt expects.
		string base64Str = Convert.ToBase64String(resultArray);
		
		return base64Str;
	}
}
