/*
 * Keeps the dialogue history in one UILabel on Grid, appending each line and moving Grid's parent
 * as the text grows. Switch opens or closes the log panel based on its UIPanel alpha. While the
 * panel is visible, it hides the scene controls through AVGManager.Hide and turns off the
 * colliders behind the panel.
 */
using UnityEngine;

public class AVGLogController : MonoBehaviour 
{
	public GameObject Grid;
	/// <summary>
	/// Adds the log.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="name">Name.</param>
	/// <param name="info">Info.</param>
	public void AddLog(int index,string name ,string info) 
	{
		UILabel lab = Grid.GetComponent<UILabel>();
		if(lab !=null)
		{
			lab.text = lab.text  + "\n";
			lab.text = lab.text + "[FFCA03FF]" + StrUtil.GetText(name) + "[-]" + "\n";
			lab.text = lab.text + info+ "\n";
			// The offset follows half the printed height. A label 655 units tall puts the parent
			// at y = 0, and more text raises it further.
			Grid.transform.parent.localPosition = new Vector3(-1,lab.printedSize.y /2 -327.5f);
		}

		BoxCollider bc2 = Grid.GetComponent<BoxCollider>();
		if(bc2 != null)
			bc2.size = new Vector3(2000,bc2.size.y);
	}

	private void Switch()
    {
        AVGManager mAmanager =transform.GetComponentInParent<AVGManager> ();
        if (mAmanager == null)
            return;
        BoxCollider bc = mAmanager.bg.GetComponent<BoxCollider>();
        BoxCollider bc2 = mAmanager.bg2.GetComponent<BoxCollider>();
        if (bc == null)
            return;
        UIPanel pan = gameObject.GetComponent<UIPanel>();
        // An alpha other than 1 means the log is hidden, so this branch opens it and blocks clicks
        // on bg, bg2 and black.
        if (pan.alpha != 1)
        {
            mAmanager.Hide();
            bc.enabled = false;
            bc2.enabled = false;

			BoxCollider bc3 = transform.Find("black").GetComponent<BoxCollider>();
			bc3.enabled = false;

            pan.alpha = 1.0f;
        }
        else
        {
            mAmanager.UndoHide();

			BoxCollider bc3 = transform.Find("black").GetComponent<BoxCollider>();
			bc3.enabled = true;

            bc.enabled = true;
            bc2.enabled = true;
            pan.alpha = 0;
        }
    }
}
