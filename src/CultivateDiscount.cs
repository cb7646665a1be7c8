/*
 * Parses the activity's json_info into a map from an integer key to three discount values: hero,
 * skill and equip. The text is stripped of quotes, the word reduction, colons and braces. It is
 * then split on ';' into records of four ','-separated integers, and the first integer of each
 * record is the key.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CultivateDiscount : GameActivity
{
    public Dictionary<int, DiscountInf> discountInfs;



    public CultivateDiscount(CommandDataObjects.ActiveInfo info)
        : base(info)
    {
        try
        {
            discountInfs = new Dictionary<int, DiscountInf>();

            json_info = json_info.Replace("\"", string.Empty).Replace("reduction", string.Empty).Replace(":", string.Empty).Replace("{", string.Empty).Replace("}", string.Empty);

            string[] array = json_info.Split(';');
            foreach (string it in array)
            {
                string[] inf = it.Split(',');
                DiscountInf newInf = new DiscountInf();
                newInf.hero = int.Parse(inf[1]);
                newInf.skill = int.Parse(inf[2]);
                newInf.equip = int.Parse(inf[3]);
                discountInfs.Add(int.Parse(inf[0]), newInf);
            }

        }
        catch (Exception ex)
        {
            // A parse failure is only logged, and discountInfs keeps whatever records were added
            // before the failing one.
            Debug.Log(ex);
        }
    }

    public class DiscountInf
    {
        public int hero;
        public int skill;
        public int equip;
        public DiscountInf()
        {
        }
    }
}
