/*
 * Recolours this object's child sprites every frame to show whether it lies on the tower panel's
 * current or next route. Children whose sprite name starts with "road" take a TowerPanel.loadicon
 * entry and all others a TowerPanel.arrowicon entry: index 1 if the object's name is in
 * panel.steps, 2 if it is only in panel.nextsteps, and 0 otherwise or whenever the status is not
 * Enemy.
 */
using UnityEngine;

public class TowerPath : MonoBehaviour {

    UISprite[] _childs;
    /// <summary>
    /// Caches the child sprites but scans again while the cached array is empty, so children that
    /// appear later are still found.
    /// </summary>
    UISprite[] childs {
        get {
            if (_childs == null)
                _childs = transform.GetComponentsInChildren<UISprite>();
            if (_childs.Length == 0)
                _childs = transform.GetComponentsInChildren<UISprite>();
            return _childs;
        }
    }

    TowerPanel panel;

    void Start() {
        // Looked up once; if no panel exists at start, Update returns early on every frame.
        panel = FindObjectOfType<TowerPanel>();
    }

    void Update() {

        if (panel == null)
            return;

        if(TowerPanel.status != TowerPanel.TowerStatus.Enemy) {
            foreach (var concern in childs) {
                // The road-or-arrow test reads the current sprite name each frame, so a road
                // sprite stays classed as road only if the loadicon entry it receives also starts
                // with "road".
                if (concern.spriteName.StartsWith("road"))
                    concern.spriteName = TowerPanel.loadicon[0];
                else {
                    concern.spriteName = TowerPanel.arrowicon[0];
                }
            }
        } else {

            bool isConcern = panel.steps.Contains(name);
            bool isNextConcern = panel.nextsteps.Contains(name);
            
            bool isNormal = !isConcern && !isNextConcern;

            // steps is checked first, so a name in both lists gets index 1.
            if (isConcern) {
                foreach (var concern in childs) {
                    if (concern.spriteName.StartsWith("road"))
                        concern.spriteName = TowerPanel.loadicon[1];
                    else {
                        concern.spriteName = TowerPanel.arrowicon[1];
                    }
                }
            } else if (isNextConcern) {
                foreach (var concern in childs) {
                    if (concern.spriteName.StartsWith("road"))
                        concern.spriteName = TowerPanel.loadicon[2];
                    else {
                        concern.spriteName = TowerPanel.arrowicon[2];
                    }
                }
            } else if (isNormal) {
                foreach (var concern in childs) {
                    if (concern.spriteName.StartsWith("road"))
                        concern.spriteName = TowerPanel.loadicon[0];
                    else {
                        concern.spriteName = TowerPanel.arrowicon[0];
                    }
                }
            }
        }
    }
}
