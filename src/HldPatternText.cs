/*
 * Shows a text activity: its banner, then its time text and localized content in Panel/Table. It
 * optionally moves the table to a fixed position, then resizes the box to fit.
 */
using UnityEngine;
using CommandDataObjects;

public class HldPatternText : HldPattern
{

	public override void Show (GameActivity gameActivity, bool rePos = false)
	{
		updateBanner (gameActivity.bannerPath, gameActivity.bannerUrl);
		updateText(transform.Find("Panel/Table"),gameActivity.GetTimeContent(),StrUtil.GetText(gameActivity.content));
		if (rePos)
			Reposition ();
		updateBoxSize (transform.Find ("Panel/Table"));
	}

	public override void Reposition ()
	{
		Transform table = transform.Find ("Panel/Table");
		if (table != null) {
			table.localPosition = new Vector2 (-5, 139);
		}
	}
}
