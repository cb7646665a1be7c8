/*
 * Maps a guild activity score to a fill fraction for a progress bar with five reward boxes, whose
 * thresholds come from the needpoint of the first five list entries. Scores between thresholds are
 * interpolated linearly within a segment, and a score exactly on a threshold snaps to that box's
 * marker.
 */
using System.Collections.Generic;
using CommandDataObjects;
using Data;
using UnityEngine;

public static class GuildExtension  {
    public static float ActivePersent(this Guild guild,int value, List<Activebox> boxs)
    {
        float percent = 0;
        // rpercent holds each box's marker position; lpercent starts each segment and rpercent_far
        // ends it, just short of the next marker.
        float[] rpercent = new float[] { 0.156f, 0.367f, 0.579f, 0.791f, 1f };
        float[] lpercent = new float[] { 0f, 0.184f, 0.401f, 0.616f, 0.827f };
        float[] rpercent_far = new float[] { 0.114f, 0.318f, 0.532f, 0.741f, 0.951f };
        int guild_one = boxs[0].needpoint;
        int guild_two = boxs[1].needpoint;
        int guild_three = boxs[2].needpoint;
        int guild_four = boxs[3].needpoint;
        int guild_five = boxs[4].needpoint;

        if (value < guild_one)
        {
            percent = value / (float)(guild_one - 1) * (rpercent_far[0] - lpercent[0]) + lpercent[0];
        }
        else if (value == guild_one)
        {
            percent = rpercent[0];
        }
        else if (value > guild_one && value < guild_two)
        {
            // With thresholds 10 and 20: value 11 gives 0.184, value 15 gives 4/8 of the span
            // (about 0.251), and value 19 gives 0.318.
            percent = (value - guild_one - 1) / (float)(guild_two - guild_one - 2) * (rpercent_far[1] - lpercent[1]) + lpercent[1];
        }
        else if (value == guild_two) {
            percent = rpercent[1];
        }
        else if (value > guild_two && value < guild_three)
        {
            percent = (value - guild_two - 1) / (float)(guild_three - guild_two - 2) * (rpercent_far[2] - lpercent[2]) + lpercent[2];
        }
        else if (value == guild_three) {
            percent = rpercent[2];
        }
        else if (value > guild_three && value < guild_four)
        {
            percent = (value - guild_three - 1) / (float)(guild_four - guild_three - 2) * (rpercent_far[3] - lpercent[3]) + lpercent[3];
        }
        else if (value == guild_four) {
            percent = rpercent[3];
        }
        else if(value > guild_four && value < guild_five){
            percent = (value - guild_four - 1) / (float)(guild_five - guild_four - 2) * (rpercent_far[4] - lpercent[4]) + lpercent[4];
        }
        else{
            // A value at or above the fifth threshold fills the bar.
            percent = rpercent[4];
        }

        UnityEngine.Debug.Log(percent);
        return percent;
    }
}
