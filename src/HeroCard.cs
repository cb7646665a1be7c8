/*
 * Models a hero card and derives its combat attributes from static tables for level, class, color,
 * star and rank, plus equipment, bond partners and gems. The indexer with fromCache false computes
 * a value from the helper methods. reloadData runs it for every HeroAttribute, applies the
 * attributeModifier fractions and stores the results in attributeCache, which the default indexer
 * reads. Setting star or attributeModifier triggers reloadData, but level, rank and equipment
 * changes do not, so the cache keeps old values until reloadData runs. Bond partners are looked up
 * in playerCards when it is set, otherwise in PlayerData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public static class HeroAttributeExtensions {
	/// <summary>
	/// Relies on the declaration order of HeroAttribute: members numbered 0 to 18 count as base
	/// attributes.
	/// </summary>
	public static bool isBaseAttribute(this HeroAttribute attr)
	{
		return (int)attr < 19;
	}
	/// <summary>
	/// Always returns the Value text, never the localized one; the table indexers in this file use
	/// it as the column key.
	/// </summary>
	public static string Name(this HeroAttribute attr)
	{
		return StringEnum.Name(attr, false);
	}
	/// <summary>
	/// Scans all members for the one whose display name equals str; the receiver is only the
	/// fallback returned when nothing matches, as in HeroAttribute.FromString.get(b).
	/// </summary>
	public static HeroAttribute get(this HeroAttribute attr, string str)
	{
		foreach (HeroAttribute a in Enum.GetValues(typeof(HeroAttribute)))
		{
			if (a.Name() == str)
			{
				return a;
			}
		}
		return attr;
	}
	/// <summary>
	/// Attributes without an entry here map to Effects.None through relatedEffect.
	/// </summary>
	static Dictionary<HeroAttribute, Effects> attributesToEffects = new Dictionary<HeroAttribute, Effects>{
		{ HeroAttribute.Attack,  Effects.Attack},
		{ HeroAttribute.PhysicalDefence,  Effects.Defence1},
		{ HeroAttribute.SpellDefence,  Effects.Defence2},
		{ HeroAttribute.Speed,  Effects.Speed},
		{ HeroAttribute.BackPower, Effects.BackPower},
		{ HeroAttribute.BackDefence, Effects.BackDefence},
		{ HeroAttribute.CirtExtraDamage, Effects.CritDamage},
		{ HeroAttribute.Crit, Effects.Crit},
		{ HeroAttribute.Evade, Effects.Evade},
		{ HeroAttribute.AntiEvade, Effects.AntiEvade},
		{ HeroAttribute.DamageTake, Effects.DamageReduce},
		{ HeroAttribute.TotalHp, Effects.Hp},
		{ HeroAttribute.Sp, Effects.Sp},
		{ HeroAttribute.AttackSpeed, Effects.AttackSpeed},
		{ HeroAttribute.Shield, Effects.Shield}
	};
	public static Effects relatedEffect(this HeroAttribute attr)
	{
		if(attributesToEffects.ContainsKey(attr)) return attributesToEffects[attr];
		return Effects.None;
	}
}

/// <summary>
/// Holds one entry per bond key of a card; the HeroCard.baseCard setter fills it.
/// </summary>
public class CardBondBonus
{
	public List<Attribute> attributes{get; private set;}
	public CardBondBonus()
	{
		attributes = new List<Attribute>();
	}
	public void add(HeroAttribute type, int card, float rate, float growth, int level)
	{
		attributes.Add(new Attribute(type, card, rate, growth, level));
	}
	/// <summary>
	/// Returns the first entry for the attribute, or null when there is none.
	/// </summary>
	public Attribute getBondAttribute(HeroAttribute type)
	{
		return attributes.Find((a)=>{return a.attribute == type;});
	}
	
	/// <summary>
	/// A bond bonus that grows linearly with the partner's level once that level reaches
	/// unlockLevel.
	/// </summary>
	public class Attribute
	{
		public HeroAttribute attribute;
		public float unlockLevel;
		public float growth;
		public float baseBonus;
		public int card;

		public Attribute(HeroAttribute type, int c, float rate, float g, int level)
		{
			attribute = type;
			baseBonus = rate;
			growth = g;
			unlockLevel = level; 
			card = c;
		}

		/// <summary>
		/// Example: baseBonus 5, growth 0.5 and unlockLevel 10 give 0 at level 9 and 5 + 12 × 0.5 =
		/// 11 at level 12.
		/// </summary>
		public float bonus(int level)
		{
			if(level < unlockLevel)
				return 0;
			return baseBonus + level * growth;
		}

	}
}



public class HeroCard : System.ICloneable
{
	public int playerID;
	public string playerName;
	public List<CommandDataObjects.HeroOneResponce> playerCards;
	/// <summary>
	/// Keys are attribute display names; each value is a fraction added to 1, so 0.1 raises that
	/// attribute by 10%. Assigning a new dictionary recomputes the cache.
	/// </summary>
	public Dictionary<string, float> attributeModifier
	{ 
		get{return _modifier;}
		set{_modifier = value; reloadData();}
	}
	/// <summary>
	/// Write-only. Replaces hero.skills with the card's active skill followed by each passive
	/// skill, all at the given level.
	/// </summary>
	public int skillLevel
	{
		set
		{
			hero.skills = new List<CommandDataObjects.Skill>();
			CommandDataObjects.Skill sk = new CommandDataObjects.Skill();
			sk.skill_key = baseCard.active_skill_id.ToString();
			sk.skilllv  = value;
			hero.skills.Add(sk);
			foreach(int i in baseCard.passive_skill_id)
			{
				sk = new CommandDataObjects.Skill();
				sk.skill_key = i.ToString();
				sk.skilllv  = value;
				hero.skills.Add(sk);
			}
		}
	}
	/// <summary>
	/// Rebuilds bondBonus from the card's bond keys. Positions 0–2 use partner card bond[0] and
	/// positions 3–5 use bond[1], and lvs gives each position its unlock level of 0, 10 or 20.
	/// </summary>
	public Data.Card baseCard
	{ 
		get{return _baseCard;}
		private set
		{
			_baseCard = value;
			bondBonus = new CardBondBonus();
			if(baseCard != null)
			{
				int i = 0;
				int[] lvs = new int[]{0, 10, 20, 0, 10, 20};
		        foreach(string b in baseCard.bond_key)
				{
					int sw = i <= 2 ? 0 : 1;
					// A key without a bond_attr entry adds nothing but still advances the
					// position.
					if (baseCard.bond_attr.ContainsKey(b)) {
						var attr = baseCard.bond_attr[b];
						// attr[0] becomes the base bonus and attr[1] the growth per partner level.
						bondBonus.add(HeroAttribute.FromString.get(b), baseCard.bond[sw], attr[0], attr[1], lvs[i]);
					}
					++i;
				}
			}
		}
	}
	public bool skeletonReady
	{
		get
		{
			return true;
		}
	}
    public bool isRemoteHero
    {
        get
        {
            // A hero counts as ranged when its class has an arrow or its class type is 6.
            return heroClass.arrow_id > 0 || classId == 6;
        }
    }
    public string cardDesc{get{ return baseCard.card_desc;}}
	public string cardName{get{ return baseCard.card_name;}}
    public int classId { get { return heroClass.class_type; } }
    public int typeId { get { return baseCard.pic; } }
    public CardBondBonus bondBonus
	{
		get;
		private set;
	}
	public Data.Class heroClass
	{
		get;
		private set;
	}
	/// <summary>
	/// Position of the class type in _sortClasses (5, 1, 6, 4, 2); any other class type gives -1.
	/// </summary>
	public int orderClass {
		get {
			return _sortClasses.FindIndex((one) => {
				return one == classId;
			});
		}
	}
	public DamageType damageType
	{
		get {
			// Class dmg_type 2 means spell damage; any other value means physical.
			return heroClass.dmg_type==2 ? DamageType.Spell : DamageType.Physical;
		}
	}
	public CommandDataObjects.HeroOneResponce hero
	{
		get;
		set;
	}
	public int exp
	{
		get{return hero.exp;}
		set{hero.exp = value;}
	}
	public int level
	{
		// Levels below 1 read as 1.
		get{return hero.lv < 1 ? 1 : hero.lv;}
		set{hero.lv = value;}
	}
    /// <summary>
    /// Averages four parts: the level, a rank part, the type-6 equipment level (its table level
    /// plus its own level) and a fifth of the summed table levels of the other equipment.
    /// </summary>
    public float generalLevel
    {
        get
        {
            float eqlv = 0;
            if(hero.equips != null)
            {
                CommandDataObjects.Equip e = hero.equips.Find((e7)=>{return e7!=null && e7.eqp_type == 6;});
                if(e != null)
                {
                    eqlv = Data.Equipment.create(int.Parse(e.eqp_key)).eqp_lv + e.eqplv;
                }
            }
			float equipLv = 0;
			if(hero.equips != null)
			{
				hero.equips.FindAll((e) => {
					return e != null && e.eqp_type != 6;
				}).ForEach((e)=>{
					equipLv += Data.Equipment.create(int.Parse(e.eqp_key)).eqp_lv;
				});
			}
			// Rank part: (rank - 1) × 10 for rank 1 and above, plus the number of loaded rank
			// items times rank_item_lv of the rank row (row 1 when rank is 0). Rank 3 with 2 items
			// at 5 gives 20 + 10 = 30.
			int r = (rank - (rank <= 0 ? 0 : 1)) * 10 +  (hero.ranks.FindAll ((item) => {
				return item.load == 1;
			}).Count * Data.RankName.create (rank == 0 ? 1 : rank).rank_item_lv);
                
			// Example: level 40, r 30, eqlv 12 and other equipment summing to 40 give (40 + 30 +
			// 12 + 8) / 4 = 22.5.
			return (level + r + eqlv + equipLv / 5.0f) / 4.0f;
        }
    }
	public int star
	{
		get{return hero.star;}
		// Refreshes the cache because starv and the rate-stat formula read the star.
		set
		{
			hero.star = value;
			reloadData();
		}
	}
	public int rank
	{
		get{return hero.rank_lv;}
		set{hero.rank_lv = value;}
	}
	public int color
	{
		get{return baseCard.color_id;}
	}
	List<int> _sortClasses = new List<int>{5, 1, 6, 4, 2};
    public List<int> skills{get; private set;}
	/// <summary>
	/// Filled by reloadData; the default indexer returns 0 for any attribute not in it.
	/// </summary>
	public Dictionary<HeroAttribute, float> attributeCache = new Dictionary<HeroAttribute, float>();
	public List<string> rankKeys = new List<string>(){"anti_evade", "def2", "def1" , "hp", "atk", "evade", "anti_critical", "critical" };
    
	/// <summary>
	/// This reloads before the shallow copy, so the copy shares the hero and the lists but has its
	/// own cache dictionary.
	/// </summary>
	public object Clone()
	{
		reloadData ();
		HeroCard copy = (HeroCard)this.MemberwiseClone();
		copy.attributeCache = new Dictionary<HeroAttribute, float>(attributeCache);
		return copy;
	}

	/// <summary>
	/// Builds a fresh level 1, one-star hero with an empty rank list from card table row id; the
	/// cache stays empty until reloadData runs.
	/// </summary>
	public HeroCard (int id)
	{
		hero = new CommandDataObjects.HeroOneResponce();
		hero.lv = 1;
		hero.star = 1;
		hero.ranks = new List<CommandDataObjects.Rank>();
		baseCard = Data.Card.create(id);
		heroClass = Data.Class.create(baseCard.class_id);
	}

	/// <summary>
	/// Wraps a server hero. When cards is given, bond partners are looked up there instead of in
	/// PlayerData.
	/// </summary>
	public HeroCard (CommandDataObjects.HeroOneResponce h, List<CommandDataObjects.HeroOneResponce> cards = null)
	{
		hero = h;
		baseCard = Data.Card.create(int.Parse(h.card_key));
		heroClass = Data.Class.create(baseCard.class_id);
		playerCards = cards;
	}

	Data.Card _baseCard;
	Dictionary<string, float> _modifier;
	public int ID
	{
		get
		{
			// Falls back to the card's pic (typeId) when the hero has no server id.
			return hero.heroid != 0 ?  hero.heroid :  typeId;
		}
	}
	
	/// <summary>
	/// With playerCards set, this builds new HeroCard instances with empty caches for the partners
	/// found there; otherwise it returns the existing instances from PlayerData.Instance.cards.
	/// Partners that are not found are left out.
	/// </summary>
	public List<HeroCard> bondedCards
	{
		get
		{
			List<HeroCard> cards = new List<HeroCard>();
			if(playerCards != null)
			{
				baseCard.bond.ForEach((c)=>{
					CommandDataObjects.HeroOneResponce bo = playerCards.Find ((b)=>{return b.card_key == c.ToString();});
					if(bo != null)
					{
						cards.Add(new HeroCard(bo, playerCards));
					}
				});
			}else{
                baseCard.bond.ForEach((c)=>{
                    HeroCard bo = PlayerData.Instance.cards.Find ((b)=>{return b.hero.card_key == c.ToString();});
                    if(bo != null)
                    {
                        cards.Add(bo);
                    }
                });
            }
			return cards;
		}
	}

	public List<int> bondedCardIds
	{
		get
		{
			return baseCard.bond;
		}
	}

	public float bondRate
	{
		get
		{
			// Example: star 3 gives 0.2 + 0.48 = 0.68; star 5 and above give 1.
			float ret = 0.2f + star * 0.16f;
			if(ret > 1)
				ret = 1;
			return ret;
		}
	}
	/// <summary>
	/// Finds the bond partner for the attribute and reads the BaseAttribute value at the partner's
	/// generalLevel. It multiplies that by the level-scaled bond bonus and the partner's color
	/// bonus. Returns 0 when the card has no bond entry for the attribute or the partner is not
	/// found.
	/// </summary>
	public float getBondBonus(HeroAttribute type)
	{
        CardBondBonus.Attribute bb = bondBonus.getBondAttribute(type);
        if(bb != null)
        {
			HeroCard bo = null;
			if(playerCards != null)
			{
				CommandDataObjects.HeroOneResponce boh = playerCards.Find ((c)=>{return c.card_key == bb.card.ToString();});
				if(boh != null)
				{
					bo = new HeroCard(boh, playerCards);
				}
			}else{
				bo = PlayerData.Instance.GetCardByTypeID(bb.card);
			}
            if(bo != null)
            {
                string l = type.Name();
                float glv = bo.generalLevel;
                float gllv = Mathf.Floor(glv);
                double glrv = Math.Ceiling(glv);
                
                // Interpolates between the rows at the floor and ceiling of generalLevel; a floor
                // of 0 uses 0 instead of reading row 0. For 12.25 with rows 100 and 120: 100 + 20
                // × 0.25 = 105.
                float glll = gllv != 0 ? Data.BaseAttribute.create((int)gllv)[l] : 0;
                float gllr = Data.BaseAttribute.create((int)glrv)[l];
                
                float hp = glll + (gllr - glll) * (glv - gllv);
                // Uses the partner's raw hero.lv, not the clamped level.
                float lv = bb.bonus(bo.hero.lv);

                float gcb = Data.ColorBonus.create(bo.color) [type.Name()];
                // Zero table values become 1 so they leave the product unchanged; lv is not
                // replaced, so a bond still locked by unlockLevel gives 0.
                if (hp == 0) {
                    hp = 1;
                }
                if (gcb == 0) {
                    gcb = 1;
                }
                return hp * lv * gcb;
                
            }
        }
		return 0;
	}
    /// <summary>
    /// Returns the list itself, so a caller's changes affect this card.
    /// </summary>
    public List<CardBondBonus.Attribute> bondBonusedAttributes()
    {
        return bondBonus.attributes;
    }

	/// <summary>
	/// Recomputes each HeroAttribute and stores it scaled by 1 plus its modifier; a value of 200
	/// with modifier 0.15 stores 230. It also copies hero.ce into ability and resets both gem
	/// caches so they are read again.
	/// </summary>
	public void reloadData()
	{

		foreach (HeroAttribute attr in Enum.GetValues(typeof(HeroAttribute)))
		{
			float v = this[attr, false];
            float am = 0;
			if (attributeModifier != null) {
				string str = attr.Name();
				// Attributes without a display name or a modifier entry get 0.
				am += (str != null && attributeModifier.ContainsKey(str)) ? attributeModifier[str] : 0;
			}

			attributeCache[attr] = v * (1 + am);
		}
		ability = hero != null ? hero.ce : 0;
        _gem_attack = -1;
        _gem_defence = -1;
	}

	/// <summary>
	/// With fromCache true (the default) this reads attributeCache; with false it computes the
	/// value now. temp adds the card's own value plus a level-scaled share of it: baseV 500 and
	/// cardV 40 give 500 × 40 × 0.002 + 40 = 80.
	/// </summary>
	public float this[HeroAttribute a, bool fromCache = true]
	{
		get
		{
			if (fromCache) {
				return attributeCache.ContainsKey (a) ? attributeCache [a] : 0;
			}
			float baseV = basev(a);
			float cardV = cardv (a);
			float temp = baseV * cardV * 0.002f + cardV;
			switch (a) {
			case HeroAttribute.TotalHp:
			case HeroAttribute.Attack:
			case HeroAttribute.PhysicalDefence:
			case HeroAttribute.SpellDefence:
				// Example: baseV 100, classv 1.2, rankv 30, colorv 1.5, equipv 50, bondv 20, starv
				// 2 and temp 10 give ((120 + 30) × 1.5 + 70) × 2 + 10 = 600.
				return ((baseV * classv(a) + rankv(a)) * colorv(a) + equipv(a) + bondv(a)) * starv(a) + temp;
			case HeroAttribute.Crit:
			case HeroAttribute.AntiCrit:
			case HeroAttribute.Evade:
			case HeroAttribute.AntiEvade:
				// Rate stats add up their parts instead of multiplying them.
				return classv(a) + Data.StarBonus.create(star).star_attribute + rankv(a) + equipv(a) + bondv(a) + baseV + temp;
			case HeroAttribute.BackPower:
			case HeroAttribute.BackDefence:
				return classv(a) + temp;
            case HeroAttribute.Speed:
	                // Speed comes only from the class, whatever the level or card.
	                return classv(a);
			case HeroAttribute.Damage:
				return baseV * colorv(a) * starv(a);
			// Attributes not listed above compute to 0.
			default:
				return 0;
			}
		}
	}

	float basev(HeroAttribute attr)
	{
		// Reads the BaseAttribute row for the clamped level.
		return Data.BaseAttribute.create (level) [attr.Name ()];
	}

	float classv(HeroAttribute attr)
	{
		return Data.Class.create (baseCard.class_id) [attr.Name ()];
	}
	
	float cardv(HeroAttribute attr)
	{
		return baseCard [attr.Name ()];
	}

	/// <summary>
	/// Adds each equip's value for this card id and color; returns 0 when card_key or the equip
	/// list is missing or empty.
	/// </summary>
	float equipv(HeroAttribute attr)
	{
		float sum = 0;
		if(hero.card_key != null && hero.equips != null && hero.equips.Count > 0)
		{
			foreach(CommandDataObjects.Equip e in hero.equips)
			{
				Equip eq = new Equip(e, baseCard.card_id);
				sum += eq.getAttribute(attr, color);
			}
		}
		return sum;
	}

	/// <summary>
	/// Sums two sources. The first is the items loaded in slots 1–6, read from Rank row rank_id +
	/// rank × 6. The second is, for each class rank id, the rows of all completed ranks at cr + i ×
	/// 6, so rank 2 with id 100 adds rows 100 and 106. Missing rows add nothing, and a null rank
	/// list gives 0.
	/// </summary>
	float rankv(HeroAttribute attr)
	{
		float ret = 0;
		if(hero.ranks != null)
		{
			string s = attr.Name ();
			for (int j = 1; j <= 6; j++) {
				// Only the first rank entry found for each slot counts.
				CommandDataObjects.Rank pos = hero.ranks.Find ((r) => {
					return r.pos_id == j;
				});
                if(pos != null && pos.load == 1)
                {
                    Data.Rank now = Data.Rank.create(pos.rank_id + rank*6);
                    if(now != null)
                    {
                        ret += now[s];
                    }
                }
			}
			foreach(int cr in heroClass.rank_id)
			{
				for(int i = 0; i < rank; ++i)
				{
					Data.Rank pR = Data.Rank.create(cr + i*6);
					if(pR != null)
					{
						ret += pR[s];
					}
				}
			}
		}
		return ret;
	}
	
	float starv(HeroAttribute attr)
	{
		float v = Data.StarBonus.create(star).star_bonus;
		// A zero in the table becomes 1 so the product is unchanged; colorv does the same.
		return v != 0 ? v : 1;
	}
	float colorv(HeroAttribute attr)
	{
		float v = Data.ColorBonus.create (color) [attr.Name ()];
		return v != 0 ? v : 1;
	}
	float bondv(HeroAttribute attr){
		return getBondBonus (attr);
	}


	/// <summary>
	/// Set only by reloadData, from the server's hero.ce.
	/// </summary>
	public float ability
	{
		get;
		private set;
	}
	/// <summary>
	/// Power score from cached values: a weighted sum of HP, attack and both defences, times base_A
	/// plus the rate stats over their divisors, times the back stats over their divisors plus
	/// base_B. Before reloadData the first factor is 0, so the result is 0.
	/// </summary>
	float calcAbility()
	{
		float a = (this[HeroAttribute.TotalHp,true] * Data.Power.create("hp").value + 
		           this[HeroAttribute.Attack,true] * Data.Power.create("atk").value + 
		           this[HeroAttribute.PhysicalDefence,true] * Data.Power.create("def1").value + 
		           this[HeroAttribute.SpellDefence,true] * Data.Power.create("def2").value) * 
			(Data.Power.create("base_A").value + this[HeroAttribute.AntiEvade,true] / Data.Power.create("anti_evade").value +
			this[HeroAttribute.Crit,true] / Data.Power.create("critical").value + this[HeroAttribute.Evade,true] / Data.Power.create("evade").value +
			this[HeroAttribute.AntiCrit,true] / Data.Power.create("anti_critical").value) *
			(this[HeroAttribute.BackPower,true] / Data.Power.create("back_power").value + this[HeroAttribute.BackDefence,true] / Data.Power.create("back_defence").value +
			Data.Power.create("base_B").value);
		return a;
	}
	/// <summary>
	/// Shows the skins whose star requirement equals the current star and is not 0, each as a goods
	/// item of type 7 with count 1. Returns early when SkinMgr has no skin list for the card's pic.
	/// </summary>
	public void ShowSKin()
	{
		List<Data.Skin> data = HelixSingleton<SkinMgr>.Instance.GetSkins(typeId);
		if(data == null)
			return;
		List<Data.Skin> list = data.FindAll((o) => {
			return o.star_require == star && o.star_require != 0;});
		List<CommandDataObjects.MailGoodsItem> items = new List<CommandDataObjects.MailGoodsItem>();
		list.ForEach((o) => {
			CommandDataObjects.MailGoodsItem t = new CommandDataObjects.MailGoodsItem();
			t.item_key = o.skin_id.ToString();
			t.item_num = 1;
			t.item_type = 7;
			items.Add(t);
		});
		Util.CardShowWithSkinid(items, false);
	}
    /// <summary>
    /// Slot (set_type) 1 holds the attack gem and slot 2 the defence gem. Each gem getter returns 0
    /// when the hero, its gem list, that slot or the gem row is missing.
    /// </summary>
    public int gem_att_type {
        get {
            if (hero == null) {
                return 0;
            }
            if (hero.gems == null) {
                return 0;
            }
            CommandDataObjects.GemOne g = hero.gems.Find(o => {
                return o.set_type == 1;
            });
            if (g != null) {
                Data.Gem tg = Data.Gem.create(g.gemid);
                if (tg != null) {
                    return tg.gem_type;
                }
            }
            return 0;
        }
    }
    public int gem_def_type {
        get {
            if (hero == null) {
                return 0;
            }
            if (hero.gems == null) {
                return 0;
            }
            CommandDataObjects.GemOne g = hero.gems.Find(o => {
                return o.set_type == 2;
            });
            if (g != null) {
                Data.Gem tg = Data.Gem.create(g.gemid);
                if (tg != null) {
                    return tg.gem_type;
                }
            }
            return 0;
        }
    }
    public int gem_attack_lv {
        get {
            if (hero == null) {
                return 0;
            }
            if (hero.gems == null) {
                return 0;
            }
            CommandDataObjects.GemOne g = hero.gems.Find(o => {
                return o.set_type == 1;
            });
            if (g != null) {
                Data.Gem tg = Data.Gem.create(g.gemid);
                if (tg != null) {
                    return tg.gem_lv;
                }
            }
            return 0;
        }
    }
    /// <summary>
    /// A value of -1 means not read yet; reloadData sets it back to -1. A missing gem caches 0.
    /// </summary>
    float _gem_attack = -1;
    public float gem_attack {
        get {
            if(_gem_attack < 0)
            {
                _gem_attack = 0;
                if (hero != null && hero.gems != null) {
                    CommandDataObjects.GemOne g = hero.gems.Find (o => {
                        return o.set_type == 1;
                    });
                    if (g != null) {
                        Data.Gem tg = Data.Gem.create(g.gemid);
                        if (tg != null) {
                            _gem_attack = tg.gem_attack;
                        }
                    }
                }
            }
            return _gem_attack;
        }
    }
    /// <summary>
    /// Cached the same way as _gem_attack, for the slot-2 gem.
    /// </summary>
    float _gem_defence = -1;
    public float gem_defence {
        get {
            if(_gem_defence < 0)
            {
                _gem_defence = 0;
                if (hero != null && hero.gems != null) {
                    CommandDataObjects.GemOne g = hero.gems.Find (o => {
                        return o.set_type == 2;
                    });
                    if (g != null) {
                        Data.Gem tg = Data.Gem.create(g.gemid);
                        if (tg != null) {
                            _gem_defence = tg.gem_defence;
                        }
                    }
                }
            }
            return _gem_defence;
        }
    }
    /// <summary>
    /// crys_lv_require[0] is passed on as the type and [1] as the rate. A null stage gives type 0,
    /// so the result is hero.ce unscaled, or 0 when there is no hero.
    /// </summary>
    public float ce_fix (Data.GemStage stage) {
        int lvr = 0;
        int rate = 0;
        if (stage != null) {
            lvr = stage.crys_lv_require [0];
            rate = stage.crys_lv_require [1];
        }
        return ce_fix (lvr, rate);
    }
    /// <summary>
    /// Types 1–5 sum the levels of gems whose gem_type equals the type, 6–8 those in slot (set_type)
    /// 1–3, and 9 sums every gem level; other types leave lv at 0.
    /// </summary>
    public float ce_fix (int type, int rate) {
        int lv = 0;
        // filter 1 matches gem_type, 2 matches slot set_type and 3 takes every gem; gems without a
        // table row are skipped.
        Func<int, int, int, int> f = (filter, gem_type, set_type) => {
            int lvs = 0;
            if (hero.gems == null) {
                return 0;
            }
            hero.gems.ForEach(o => {
                Data.Gem tg = Data.Gem.create(o.gemid);
                if(filter == 1) {
                    if (tg != null && tg.gem_type == gem_type) {
                        lvs += tg.gem_lv;
                    }
                }else if(filter == 2) {
                    if(tg != null && o.set_type == set_type) {
                        lvs += tg.gem_lv;
                    }
                }else if(filter == 3) {
                    if (tg != null) {
                        lvs += tg.gem_lv;
                    }
                }
            });
            return lvs;
        };
        if (hero == null) {
            return 0;
        }
        switch (type) {
            case 1:
                lv = f(1, 1, 1);
                break;
            case 2:
                lv = f(1, 2, 1);
                break;
            case 3:
                lv = f(1, 3, 1);
                break;
            case 4:
                lv = f(1, 4, 1);
                break;
            case 5:
                lv = f(1, 5, 1);
                break;
            case 6:
                lv = f(2, 1, 1);
                break;
            case 7:
                lv = f(2, 2, 2);
                break;
            case 8:
                lv = f(2, 3, 3);
                break;
            case 9:
                lv = f(3, 1, 1);
                break;
            default:
                break;
        }
        // With no matching gem levels, hero.ce is returned as is.
        if (lv == 0) {
            return hero.ce * 1f;
        }
        // Example: ce 1000, lv 6 and rate 30 give floor(1000 × 1.2) = 1200.
        return Mathf.Floor(hero.ce * (1 + 1f * lv / rate));
    }
}
