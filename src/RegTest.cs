/*
 * Runs a sample regex over a test string at start, logging each match and then the string with
 * each matched text replaced by its match index.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class RegTest:MonoBehaviour {

	void Start () {
		Regex reg = new Regex (@"[a-zA-Z](\w+)+_(\d+)+");
		string str1 = "。。。asdf_asd_sdfff_111。。。asdf_asd_sdfff_22...asdf_asd_sdfff_133";
		MatchCollection matches = reg.Matches (str1);
		for(int i =0;i < matches.Count;i++){
			Debug.Log (matches[i].Value);
			Regex reg01 = new Regex(matches[i].Value);
			str1 = reg01.Replace(str1,string.Empty+i);
		}
		Debug.Log(str1);
	}
	
	void Update () {
	
	}
}
