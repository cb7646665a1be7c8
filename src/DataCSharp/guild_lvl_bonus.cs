/*
 * Holds a per-level guild table as one JSON string literal, and nothing in this class parses it,
 * so callers read the static field and decode it themselves. Entries are keyed by level as a
 * string, "0" through "10", and each repeats its level in its lvl field. Every value, fractional
 * ones included, is a JSON string rather than a number, so consumers must convert it.
 */
using UnityEngine;

namespace DataCSharp
{
    class guild_lvl_bonus
    {
        /// <summary>
        /// The constructor sets nothing, and the table is static, so no instance is needed to reach
        /// it.
        /// </summary>
        public guild_lvl_bonus()
        {

        }

		/// <summary>
		/// Level 0 holds zero in every field. From level 1, guildTask and guildBattle rise by 0.05
		/// per level (level 4 gives 0.2). activity_bonusPoint and activity_buildPoint rise by 40
		/// per level, from 155 and 145 at level 1 to 515 and 505 at level 10. guild_member goes 15,
		/// 18, 22, then rises by 4 per level to 50, and activity_guildCoin stays at 30. There are
		/// no keys past "10". The field is public and not readonly, so any code can replace it.
		/// </summary>
		public static string txt = "{\"0\":{\"lvl\":\"0\",\"guild_member\":\"0\",\"guildTask\":\"0\",\"guildBattle\":\"0\",\"activity_bonusPoint\":\"0\",\"activity_buildPoint\":\"0\",\"activity_guildCoin\":\"0\"},\"1\":{\"lvl\":\"1\",\"guild_member\":\"15\",\"guildTask\":\"0.05\",\"guildBattle\":\"0.05\",\"activity_bonusPoint\":\"155\",\"activity_buildPoint\":\"145\",\"activity_guildCoin\":\"30\"},\"2\":{\"lvl\":\"2\",\"guild_member\":\"18\",\"guildTask\":\"0.1\",\"guildBattle\":\"0.1\",\"activity_bonusPoint\":\"195\",\"activity_buildPoint\":\"185\",\"activity_guildCoin\":\"30\"},\"3\":{\"lvl\":\"3\",\"guild_member\":\"22\",\"guildTask\":\"0.15\",\"guildBattle\":\"0.15\",\"activity_bonusPoint\":\"235\",\"activity_buildPoint\":\"225\",\"activity_guildCoin\":\"30\"},\"4\":{\"lvl\":\"4\",\"guild_member\":\"26\",\"guildTask\":\"0.2\",\"guildBattle\":\"0.2\",\"activity_bonusPoint\":\"275\",\"activity_buildPoint\":\"265\",\"activity_guildCoin\":\"30\"},\"5\":{\"lvl\":\"5\",\"guild_member\":\"30\",\"guildTask\":\"0.25\",\"guildBattle\":\"0.25\",\"activity_bonusPoint\":\"315\",\"activity_buildPoint\":\"305\",\"activity_guildCoin\":\"30\"},\"6\":{\"lvl\":\"6\",\"guild_member\":\"34\",\"guildTask\":\"0.3\",\"guildBattle\":\"0.3\",\"activity_bonusPoint\":\"355\",\"activity_buildPoint\":\"345\",\"activity_guildCoin\":\"30\"},\"7\":{\"lvl\":\"7\",\"guild_member\":\"38\",\"guildTask\":\"0.35\",\"guildBattle\":\"0.35\",\"activity_bonusPoint\":\"395\",\"activity_buildPoint\":\"385\",\"activity_guildCoin\":\"30\"},\"8\":{\"lvl\":\"8\",\"guild_member\":\"42\",\"guildTask\":\"0.4\",\"guildBattle\":\"0.4\",\"activity_bonusPoint\":\"435\",\"activity_buildPoint\":\"425\",\"activity_guildCoin\":\"30\"},\"9\":{\"lvl\":\"9\",\"guild_member\":\"46\",\"guildTask\":\"0.45\",\"guildBattle\":\"0.45\",\"activity_bonusPoint\":\"475\",\"activity_buildPoint\":\"465\",\"activity_guildCoin\":\"30\"},\"10\":{\"lvl\":\"10\",\"guild_member\":\"50\",\"guildTask\":\"0.5\",\"guildBattle\":\"0.5\",\"activity_bonusPoint\":\"515\",\"activity_buildPoint\":\"505\",\"activity_guildCoin\":\"30\"}}";
	}
}
