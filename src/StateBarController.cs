/*
 * Shows a row of buff icons under the child object named "grid". Assigning icons compares the new
 * names with the names of the current grid children and rebuilds only when they differ. On a
 * rebuild it clears the children, adds one BuffIcon per name with texture "skill/" plus the name,
 * and re-enables the grid on a later frame.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class StateBarController : MonoBehaviour
{

    /// <summary>
    /// Set to 1 on each rebuild and lowered every frame in Update.
    /// </summary>
    private float delay = 0;
    [SetPropertyAttribute("icons")]
    [UnityEngine.SerializeField]
    private List<string> _icons;
    public List<string> icons
    {
        get { return _icons; }
        set
        {
            _icons = value;
            if (needUpdate(value))
            {
                delay = 1;
                UpdateGrid();
            }
        }
    }
    private UIGrid _grid;
    private UIGrid grid
    {
        get
        {
            if (_grid == null)
            {
                
                _grid= transform.Find("grid").GetComponent<UIGrid>();
            }
            return _grid;
        }
    }

    /// <summary>
    /// A count mismatch returns true, and two empty lists return false. Otherwise it returns true
    /// if any new name is missing among the child names. For example, ["a","b"] against children a
    /// and c gives true; ["a","a"] against a and b gives false, because only presence is checked.
    /// </summary>
    private bool needUpdate(List<string> dest)
    {
        var source = grid.GetChildList();
        
        if (dest.Count != source.Count)
            return true;
        if (dest.Count == 0)
            return false;

        var ostnames = new List<string>();
        foreach (var o in source)
        {
              ostnames.Add(o.name);
        }
        var resout = false;
        dest.ForEach(o => {

            if (!ostnames.Exists(oo => oo == o))
            {   
                resout = true;
                return ;
            }
           
        });
        return resout;
    }
    private void UpdateGrid()
    {
        
        Util.RemoveChildren(grid.transform);
        icons.ForEach(one =>
        {
            var iconObj = NGUITools.AddChild(grid.gameObject, ResLoader.Load<GameObject>("BuffIcon"));
            Util.DoTexture(iconObj.transform, "skill/" + one, false, false);
            // Naming the object after its entry lets needUpdate match children by name.
            iconObj.name = one;
        });
        StartCoroutine(reloadGrid());
    }
    IEnumerator reloadGrid()
    {

        yield return new WaitForSeconds(0.0f);
        grid.enabled = true;
    }
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        delay -= Time.deltaTime;
    }
}
