/*
 * Plays a card voice clip by id and name unless it is already playing; isSpecialCard matches three
 * fixed card ids.
 */
using System;
using System.Linq;
using UnityEngine;

public class KoreaCardVoicePlayer
{
    static int[] specialCards = new int[] { 60020, 60021, 60022 };
    public static bool isSpecialCard(int id)
    {
        return specialCards.Contains(id);
    }

    public static void play(int id, string name)
    {
        string path = "se/voice/jp/other/" + id + "_" + name;
        if(!EventAudioListener.Instance.isPlaying(path))
            EventAudioListener.Instance.PlayOneShotWithPath(path);
    }
}
