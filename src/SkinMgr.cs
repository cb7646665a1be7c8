/*
 * Builds, from the Skin table, a list of skins for each card plus two maps of the selected skin
 * per card. skinsSelect holds the working choice and skinsSelectOri holds the confirmed one.
 * SetSelectSkin changes the working choice, and ConfirmSelectSkin copies it into the confirmed
 * map. Init seeds both maps with the owned card's hero skin when that is set, and with the table
 * skin otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Data;
public class SkinMgr : HelixSingleton<SkinMgr>
{
	//key : card_id
	private Dictionary<int, List<Skin>> skins;
	private Dictionary<int, int> skinsSelect;
	private Dictionary<int, int> skinsSelectOri;

	public SkinMgr()
	{
        // Loads the Skin table so that Init can enumerate Skin.items.
        if (Skin.items == null)
            Skin.create(0);

		Init();
	}

	public void Init()
	{
		skins = new Dictionary<int, List<Skin>>();
		skinsSelect = new Dictionary<int, int>();
		skinsSelectOri = new Dictionary<int, int>();

		Skin.items.ToList().ForEach(one=>{
			var info = one.Value;
			if(skins.ContainsKey(info.card_id)){
				var skin = skins[info.card_id];
				// Duplicate skin_id rows for the same card are added only once.
				if(!skin.Exists(o=>o.skin_id == info.skin_id)){
					skins[info.card_id].Add(Skin.create(info.skin_id));
				}
			}
			else{
				skins.Add(info.card_id, new List<Skin>(){
					Skin.create(info.skin_id)
					});
			}

            var card = PlayerData.Instance.originCards.Find(o => o.typeId == info.card_id);
            // If the card is not owned, the result is 0, and the table skin_id is used instead.
            var skinId = card != null ? (card.hero.skin_id != 0 ? card.hero.skin_id : info.skin_id) : 0;
			// Selection entries come only from rows whose card_id equals resource_id, and the
			// first such row wins.
			if(!skinsSelect.ContainsKey(info.card_id) && info.card_id == info.resource_id){
				skinsSelect.Add(info.card_id, skinId != 0 ? skinId : info.skin_id);
			}

			if(!skinsSelectOri.ContainsKey(info.card_id) && info.card_id == info.resource_id){
				skinsSelectOri.Add(info.card_id, skinId != 0 ? skinId : info.skin_id);
			}
		});
	}

    public Skin GetSkinData(int id)
    {
        int skinId= HelixSingleton<SkinMgr>.Instance.GetSelectSkin(id);
        if (skinId ==0)
            return null;

        return Skin.create(skinId);
    }

    public int GetSkinReq(int id)
    {
        var s = GetSkinData(id);
        // Returns 99 when the card has no selected skin.
        return s == null ?99: s.star_require;
    }

	public void ConfirmSelectSkin(int cardid){
		var id = GetSelectSkin(cardid);
		// Only cards seeded by Init can be confirmed. Other ids are ignored.
		if(!skinsSelectOri.ContainsKey(cardid))
			return;

		skinsSelectOri[cardid] = id;
	}

	public void SetSelectSkin(int cardid, int skinid){
		if(!skinsSelect.ContainsKey(cardid))
			return;
		
		skinsSelect[cardid] = skinid;
	}

	public int GetSelectSkin(int cardid){
		if(!skinsSelect.ContainsKey(cardid))
			return 0;

		return skinsSelect[cardid];
	}

	public Skin GetSelectSkinDetail(int cardid){
		return Skin.create(GetSelectSkin(cardid));
	}

	public int GetOriginSkin(int cardid){
		if(!skinsSelectOri.ContainsKey(cardid))
			return 0;
		
		return skinsSelectOri[cardid];
	}

	public List<Skin> GetSkins(int id){
		if(skins.ContainsKey(id))
			return skins[id];
		
		return new List<Skin>();
	}

	public Skin GetDefaultSkin(int id)
    {
		if(skins.ContainsKey(id)){
			// The default skin is the entry whose resource_id equals the card id. Null is returned
			// if there is none.
			return skins[id].Find(o=>o.resource_id == id);
		}
		
		return null;
	}
}
