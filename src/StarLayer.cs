/*
 * Draws a star rating for an integer value as a row of small and big star prefabs laid out by an
 * NGUI UIGrid. Setting star clears the grid, looks up a comma-separated pattern for the value,
 * adds one child per token, gives each child the depth starDepth and asks the grid to reposition.
 * OnEnable raises starDepth to the highest widget depth under the parent. Awake sets the stored
 * value to -1, so the first assignment always builds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StarLayer : MonoBehaviour
{
 
    private Dictionary<int, string> starDict;
 
    /// <summary>
    /// Calls GetComponent on every access; the first access adds a UIGrid with 35 by 35 cells and
    /// smooth animation off.
    /// </summary>
    private UIGrid grid{get{

        var g=GetComponent<UIGrid>();
        if(g==null){
        g=gameObject.AddComponent<UIGrid>();
                       
         g.cellWidth = 35;
        g.cellHeight = 35;
        g.animateSmoothly = false;
        }
        return g;
        }
    }
    [SetPropertyAttribute("arrangement")]
    [UnityEngine.SerializeField]
    private UIGrid.Arrangement _arrangement;
    public UIGrid.Arrangement arrangement
    {
        get { return _arrangement; }
        set
        {
            _arrangement = value;
            // Pushes the value to the grid and re-enables it, so the grid picks up the new
            // arrangement.
            grid.arrangement =value;
                grid.enabled=true;
               
            
        }
    }
    [SetPropertyAttribute("star")]
    [UnityEngine.SerializeField]
    private int _star;
    public int star
    {
        get { return _star; }
        set
        {
            // Unchanged values skip the rebuild; because Awake stores -1, the first real
            // assignment, including 0, always passes.
            if(_star==value)
                return;

            _star=value;

            // Built on the first change. Each key maps to a token list: "1" adds star_small and
            // "2" adds star_big. For example, 7 maps to "2,1,1", giving one big star and two small
            // ones.
            if (starDict == null)
            {
                starDict = new Dictionary<int, string>()
                {
                    {0,string.Empty},
                    {1,"1"},//xiaoxing
                    {2,"1,1"},
                    {3,"1,1,1"},
                    {4,"1,1,1,1"},
                    {5,"2"},//boda
                    {6,"2,1"},
                    {7,"2,1,1"},
                    {8,"2,1,1,1"},
                    {9,"2,1,1,1,1"},
                    {10,"2,2"}
                };
            }
          
            // Clears the previous stars first, so repeated assignments don't stack children.
            Util.RemoveChildren(grid.transform);
            grid.animateSmoothly = false;
            // A value outside 0 to 10 leaves the grid empty. Value 0 splits into one empty token,
            // which matches neither branch, so no star is added.
            if (starDict.ContainsKey(value))
            {
                var keys = starDict[value].Split(',');
                foreach (var s in keys)
                {
                    if (s == "1")
                    {
                        var go= NGUITools.AddChild(grid.gameObject,ResLoader.Load<GameObject>("UI/CardDetail/star_small"));
                        // Puts each star at or above every widget depth found under the parent in
                        // OnEnable.
                        go.GetComponent<UIWidget>().depth=starDepth;
                        go.transform.localPosition =Vector3.zero;
                    }
                    else if (s == "2")
                    {
                        var go= NGUITools.AddChild(grid.gameObject,ResLoader.Load<GameObject>("UI/CardDetail/star_big"));
                        go.GetComponent<UIWidget>().depth=starDepth;
                        go.transform.localPosition =Vector3.zero;
                    }
                    
                    // Unity can't start a coroutine on an inactive object, so the delayed grid
                    // enable happens only while active.
                    if(this.gameObject.activeInHierarchy){
                    StartCoroutine(late());
                    }
                }
                grid.repositionNow = true;
            }
            
           
        }
    }
    
    public int starDepth=30;

    /// <summary>
    /// Waits until a later frame, then enables the grid after the new children exist.
    /// </summary>
    IEnumerator late(){

    yield return new WaitForSeconds(0.0f);
         grid.enabled = true;
    
    
    }

    void OnEnable()
    {
        var list = transform.parent.GetComponentsInChildren<UIWidget>();
        foreach (var widget in list)
        {
            // Only raises starDepth, never lowers it. For example, starting at 30 with widgets at
            // depths 12 and 45 gives 45.
            starDepth = widget.depth < starDepth ? starDepth : widget.depth;
        }
    }
    void Awake()
    {
        _star = -1;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
