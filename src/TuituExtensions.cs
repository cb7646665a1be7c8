/*
 * Turns a stage record's four reward id lists into rows for the UI and the award logic. Both
 * methods walk cards, materials, equipment and other items in that order. Each list is skipped
 * when its first entry is 0. displayItems looks up each id to fill in icon and colour, while
 * awards emits plain type/id/count triples.
 */
using Data;
using System.Collections.Generic;

public static class TuituExtensions
{
    public static List<int[]> displayItems(this TuituStageinfo info)
    {
        List<int[]> result = new List<int[]>();

        // Only the first element is checked, so a list starting with 0 is treated as empty as a
        // whole.
        if (info.card_display[0] != 0)
        {
            info.card_display.ForEach(line =>
            {
                var card = Card.create(line);
                // Row layout is {icon, colour, third field, type code, source id}. Cards use their
                // own id as the icon, 0 as the third field and type 4. Card lookups are not
                // null-checked, unlike the other three kinds.
                result.Add(new int[] { line, card.color_id, 0, 4, line });
            });
        }

        if (info.item_display[0] != 0)
        {
            info.item_display.ForEach(line =>
            {
                var cost = Material.create(line);
                // Ids whose lookup returns null are dropped without adding a row.
                if (cost != null)
                {
                    // Materials take the icon from pic and put fragment in the third field, with
                    // type code 1.
                    result.Add(new int[] { cost.pic, cost.material_color, cost.fragment, 1, line });
                }
            });
        }

        if (info.eqp_display[0] != 0)
        {
            info.eqp_display.ForEach(line =>
            {
                var eqp = Equipment.create(line);
                if (eqp != null)
                {
                    result.Add(new int[] { line, eqp.eqp_color, 0, 5, line });
                }
            });
        }

        if (info.other_item_display[0] != 0)
        {
            info.other_item_display.ForEach(line =>
            {
                var otherItem = OtherItem.create(line);
                if (otherItem != null)
                {
                    result.Add(new int[] { line, otherItem.color_id, 0, 3, line });
                }
            });
        }


        return result;
    }

    //输出list，item_type,item_id,count
    public static List<List<int>> awards(this TuituStageinfo info, bool custom = false)
    {
        // Each triple's count is always 1. Materials get type 2 here, whereas displayItems tags
        // them 1.
        List<List<int>> result = new List<List<int>>();
        if (info.card_display[0] != 0)
        {
            info.card_display.ForEach(line =>
            {
                result.Add(new List<int>() { 4, line, 1 });
            });
        }

        if (info.item_display[0] != 0)
        {
            info.item_display.ForEach(line =>
            {
                result.Add(new List<int>() { 2, line, 1 });
            });
        }

        if (info.eqp_display[0] != 0)
        {
            info.eqp_display.ForEach(line =>
            {
                result.Add(new List<int>() { 5, line, 1 });
            });
        }

        if (info.other_item_display[0] != 0)
        {
            info.other_item_display.ForEach(line =>
            {
                result.Add(new List<int>() { 3, line, 1 });
            });
        }


        return result;
    }
}
