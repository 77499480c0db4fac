/*
 * Hosts tutorial overlays loaded by name from Resources under FUEPrefabs. LoadFUE destroys any
 * existing overlays and stores optional parameters. It then instantiates the named prefab under
 * fueObjectsRoot, caches it by name and calls its OnOpen. The overlay then drives the shared text
 * panel through ShowTextBox and HideTextBox. UnloadFUE destroys the overlays and closes the
 * window.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UIGameFUEWindow : UIBaseWindow
{
    public Transform fueObjectsRoot;

    public RectTransform textPanel;
    public TMP_Text textElement;

    private Dictionary<string, UIFUEObject> _fueObjects = new Dictionary<string, UIFUEObject>();

    public FUEParams FUEParams { get; private set; }

    public void LoadFUE(string stageName, FUEParams parameters = null)
    {
        // Clearing first leaves the cache empty, so the lookup below always creates a fresh
        // instance and at most one overlay exists.
        this.ClearFUEObjects();
        this.FUEParams = parameters;
        var fueObject = this.GetFUEGO(stageName);
        fueObject.OnOpen(this);
    }

    public void UnloadFUE(string stageName)
    {
        this.ClearFUEObjects();
        this.CloseWindow();
    }

    public void ShowTextBox(string localizationTextKey, RectTransform targetRect)
    {
        this.textPanel.gameObject.SetActive(true);
        this.textPanel.transform.position = targetRect.position;
        // Text comes from the FUE localization table, and the panel is moved to the target rect's
        // world position.
        this.textElement.text = Language.Get(localizationTextKey, "FUE");
    }

    public void HideTextBox()
    {
        this.textPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Escape has no effect on this window.
    /// </summary>
    public override void TryCloseWindowByEscapeButton()
    {
        
    }

    private UIFUEObject GetFUEGO(string fueObjectName)
    {
        if(!this._fueObjects.ContainsKey(fueObjectName))
        {
            this.CreateFUEGO(fueObjectName);
        }

        return this._fueObjects[fueObjectName];
    }

    private void CreateFUEGO(string fueObjectName)
    {
        // The prefab is expected to exist and to carry a UIFUEObject; the calls below depend on
        // both.
        var prefab = Resources.Load<GameObject>("FUEPrefabs/" + fueObjectName);
        var instance = Instantiate<GameObject>(prefab).GetComponent<UIFUEObject>();
        // Passing false keeps the prefab's local layout relative to the root rather than its world
        // position.
        instance.transform.SetParent(this.fueObjectsRoot, false);
        this._fueObjects.Add(fueObjectName, instance);
        this.SetRootDirty();
    }

    private void ClearFUEObjects()
    {
        foreach (var fueObject in this._fueObjects.Values)
        {
            Destroy(fueObject.gameObject);
        }
        this._fueObjects.Clear();
    }

    /// <summary>
    /// Toggling the root off and on disables and re-enables its children, so their enable handlers
    /// and layout run again with the new instance in place.
    /// </summary>
    private void SetRootDirty()
    {
        this.fueObjectsRoot.gameObject.SetActive(false);
        this.fueObjectsRoot.gameObject.SetActive(true);
    }
}
