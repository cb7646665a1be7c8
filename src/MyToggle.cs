/*
 * Runs a group of tabs as a radio set, each tab showing its selection through its Checkmark and
 * Background children. Clicking the selected tab clears it only when canCloseAll is true.
 * Subscribers to onTab get the tab just turned on, or null when all tabs are closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyToggle : MonoBehaviour
{

    public List<GameObject> tabs;
    public GameObject DefaultTab;
    GameObject onTabGo;
    public bool canCloseAll = true;

    public delegate void onTabHandel(GameObject go);
    private onTabHandel dfg;
    public event onTabHandel onTab
    {
        add { dfg += value; }

        remove { dfg -= value; }
    }

    public MyToggle()
    {

    }
    void Start()
    {
        initTab();

        // Start selects the default tab and records it as the current tab, so the next click
        // on another tab closes it.
        toggleTab(DefaultTab, true);
        onTabGo = DefaultTab;
    }

    void initTab()
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            GameObject tabGo = tabs[i];
            UIButton uiButton = tabs[i].GetComponent<UIButton>();
            // tabGo is declared inside the loop, so each callback keeps its own tab.
            EventDelegate.Callback del = () => { tabByGo(tabGo); };
            uiButton.onClick.Add(new EventDelegate(del));
        }
    }

    void tabByGo(GameObject go)
    {
        // Selection is read from the Checkmark's active state, not from onTabGo.
        bool isSel = go.transform.Find("Checkmark").gameObject.activeInHierarchy;
        if (isSel)
        {
            if (canCloseAll)
            {
                toggleTab(go, false);
                if (dfg != null)
                {
                    dfg(null);
                }
                onTabGo = null;
            }
        }
        else
        {
            // Turning the old tab off raises no event; only the new tab's activation notifies
            // subscribers.
            toggleTab(onTabGo, false);
            toggleTab(go, true);
            onTabGo = go;
        }
    }

    public void resetTab()
    {
        if (DefaultTab != null)
        {
            toggleTab(onTabGo, false);
            toggleTab(DefaultTab, true);
            onTabGo = DefaultTab;
        }
        else
        {
            toggleTab(onTabGo, false);
            onTabGo = null;
        }
    }

    public void ClearCbk()
    {
        // Drops every subscriber at once.
        dfg = null;
    }

    private void toggleTab(GameObject tab, bool on)
    {
        if(tab == null)
        {
            return;
        }

        if (on)
        {
            tab.transform.Find("Checkmark").gameObject.SetActive(true);
            tab.transform.Find("Background").gameObject.SetActive(false);
            if (dfg != null)
            {
                dfg(tab);
            }
        }
        else
        {
            tab.transform.Find("Checkmark").gameObject.SetActive(false);
            tab.transform.Find("Background").gameObject.SetActive(true);
        }
    }
}
