/*
 * Shows a floating damage or heal number above a hero. SetString lifts the hero's active tips with
 * spring motion, stacks UIPanel depths so the newest tip draws on top, adds this tip to the hero's
 * tips list, then sets text, colour and crit scaling; OnDestroy takes it out of that list again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDamageTip : MonoBehaviour {

    public DamageType type;

    float time = 0;
    /// <summary>
    /// wait stays true until 1/60 of a second has built up in Update.
    /// </summary>
    float delay = 1f / 60;

    public bool wait {
        get {
            return time < delay;
        }
    }

    public float hight = 40;
    public Color NormalColor = Color.white;
    public Color CureColor = Color.green;
    public Color CritColor;
    public Color HeatColor;
    public Color SpellColor;
    public Color PosionColor;
    public Vector3 OffPosition = Vector3.zero;
    public float CritScale = 2.5f;

    public GameObject critGo;

    private bool senderIsSelf = false;

    private static List<UIDamageTip> tips = null;

    private HeroController parent;

    public void AlphaFinished() {
        Destroy(gameObject);
    }

    void OnDestroy() {
        if (parent != null && parent.tips != null)
            parent.tips.Remove(this);
    }

    void Start() {

    }

    void Update() {
        if (time <= delay)
            time += Time.deltaTime;
    }

    public void SetString(HeroController hero, int value, DamageType type, bool isSelf, bool crit) {

        if (hero == null)
            return;

        parent = hero;

        int count = 0;
        // Active tips get depths from 100 upward in list order and the new tip one more than the
        // last; with two active tips they get 100 and 101 and this one 102.
        parent.tips.ForEach((UIDamageTip one) => {
            if (one.isActiveAndEnabled) {
                Transform trans = one.transform;
                SpringPosition sp = trans.GetComponent<SpringPosition>();
                if (sp == null)
                    sp = trans.gameObject.AddComponent<SpringPosition>();
                // The target is set from the tip's current position, so older tips climb another
                // hight with every new tip.
                sp.target = new Vector3(trans.localPosition.x,
                    trans.localPosition.y + hight, 0);
                sp.strength = 10;
                sp.enabled = true;

                UIPanel panel = one.transform.GetComponent<UIPanel>();
                if (panel != null)
                    panel.depth = 100 + count;

                count++;
            }
        });

        transform.localPosition += OffPosition;

        UIPanel self = GetComponent<UIPanel>();
        if (self != null)
            self.depth = 101 + count;

        parent.tips.Add(this);

        Color color = NormalColor;
        this.senderIsSelf = isSelf;

        switch (type) {
            case DamageType.Cure:
                // A Cure with a negative value falls back to NormalColor; a crit overrides every
                // type's colour below.
                color = value >= 0 ? CureColor : NormalColor;
                break;
            case DamageType.Spell:
                color = SpellColor;
                break;
            case DamageType.Posion:
                color = PosionColor;
                break;
            case DamageType.Heat:
                color = HeatColor;
                break;
        }

        // Positive values get a leading "+", while zero and negatives print as they are, e.g. 25
        // shows "+25" and -7 shows "-7".
        GetComponentInChildren<UILabel>().text = value > 0 ? "+" + value : string.Empty + value;
        GetComponentInChildren<UILabel>().color = crit ? CritColor : color;

        TweenScale scale = GetComponentInChildren<TweenScale>();

        scale.from *= crit ? CritScale : 1;
        scale.to *= crit ? CritScale : 1;

        critGo.SetActive(crit);
    }
}
