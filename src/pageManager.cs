/*
 * Keeps a current page within minPage and maxPage. Out-of-range values wrap around when isLoop is
 * set and are clamped otherwise. changePg is raised on every assignment to curPage, even when the
 * value does not change.
 */
using UnityEngine;

public class PageManager
{
    public delegate void changePgHandler();
    public event changePgHandler changePg;

    private int _curPage = 1;
    public int curPage {
        get
        {
            return _curPage;
        }
        set
        {
            _curPage = value;
            // With pages 1 to 5, setting 0 gives 5 when looping and 1 when not. Setting 6 gives 1
            // or 5.
            if(value < minPage)
            {
              if (isLoop) {
                    _curPage = maxPage;
                }else{
                    _curPage = minPage;
                }
            }

            if (value > maxPage) {
                if (isLoop) {
                    _curPage = minPage;
                }else{
                    _curPage = _maxPage;
                }
            }
            if (changePg != null)
                changePg();
        }
    }

    private int _maxPage = 1;
    public int maxPage {
        get
        {
            return _maxPage;
        }
        set
        {
            // A value below minPage is raised to minPage. curPage is not re-checked against the
            // new maximum.
            _maxPage = value;
            if (value < minPage)
                _maxPage = minPage;

        }
    }

    private int _minPage = 1;
    public int minPage {
        get
        {
            return _minPage;
        }
        set
        {
            // Neither maxPage nor curPage is adjusted here.
            _minPage = value;
        }
    }


    public bool isLoop;

    public PageManager(bool loop=false,int minPg=1,int curPg=1,int maxPg=1)
    {
        isLoop = loop;
        minPage = minPg;
        // maxPage is set first, so the starting page is clamped or wrapped against it.
        maxPage = maxPg;
        // No handler can be attached yet, so this assignment only normalises the starting page.
        curPage = curPg;

    }

    public bool isMaxPage{
        get{
            return curPage >= maxPage;
        }
    }

    public bool isMinPage{
        get{
            return curPage <= minPage;
        }
    }


}
