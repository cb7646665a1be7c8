/*
 * Plain data shapes for a notify response: numeric counters, several string fields, the current
 * floor and a marquee holding a bc string and an act list; myguildid starts at -1.
 */
using System.Collections.Generic;
using CommandDataObjects;
public class MyMarquee
{
    public string bc;
    public List<string> act;
}

public class NotifyResponce
{
    public int feed;
    public int feed_fund;
    public int feed_gift;
    public int mail;
    public int active;
    public int achievement;
    public int demon;
    public int friend;
    public string resumeaptm;
    public string raidboss;
    public string raidboss_over;
    public string raidbosspvp;
    public string raidbosspvp_over;
    public int current_floor;
    public MyMarquee marquee;
    public int myguildid = -1;
}
