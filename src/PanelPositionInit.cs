/*
 * Waits until the shared game controller reports a nonzero screen height, then rescales every
 * descendant of this panel once, by a factor built from the controller's multiplier, dialog
 * resolution and pixel size. Positions and texture scales are rounded, other scales are multiplied
 * and made pixel perfect, and sprite, label and collider sizes follow the same factor.
 */
using UnityEngine;
using System.Collections;

public class PanelPositionInit : MonoBehaviour
{
    /// <summary>
    /// Set before scaling so the coroutine applies the factor at most once.
    /// </summary>
    private bool inited = false;

    void Start()
    {
        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        do
        {
            // Checks once per frame end; if the height never becomes nonzero, scaling never
            // happens.
            yield return new WaitForEndOfFrame();
        } 
        while (GameController.Instance.screenHeight == 0);

        if (!inited)
        {
            inited = true;
            InitPositionsToScreen();
        }
    }

    public void InitPositionsToScreen()
    {
        // Evaluated left to right: multy 2, dialogsResolution 1, pixelSize 1 gives 2, so a child
        // at (15, -7) moves to (30, -14).
        float mult = GameController.Instance.multy / GameController.Instance.dialogsResolution * GameController.Instance.pixelSize;

        // A factor of exactly 1 would change nothing.
        if (mult == 1)
            return;

        Vector3 zeroPos = new Vector3(0, 0, 0);

        var childrens = gameObject.GetComponentsInChildren<Transform>();

        foreach (var child in childrens)
        {
            // The panel's own transform is included in the results, so it is skipped to keep its
            // placement.
            if (child.transform == this.transform)
                continue;

            // Magnitudes are compared, so only children sitting exactly at the origin take the
            // else branch.
            if (child.transform.localPosition.magnitude != zeroPos.magnitude)
            {
                Vector3 pos = child.transform.localPosition;
                pos.x = Mathf.Round(pos.x * mult);
                pos.y = Mathf.Round(pos.y * mult);
                child.transform.localPosition = pos;

                UITexture t = child.transform.gameObject.GetComponent<UITexture>();
                if (t != null)
                {
                    pos = child.transform.localScale;
                    pos.x = Mathf.Round(pos.x * mult);
                    pos.y = Mathf.Round(pos.y * mult);
                    child.transform.localScale = pos;
                }
                else
                {
                    // A scale whose length equals that of (1,1,1) is left alone.
                    if (child.transform.localScale.magnitude != Vector3.one.magnitude)
                        child.transform.localScale *= mult;
                    NGUITools.MakePixelPerfect(child.transform);
                }
            }
            else
            {
                if (child.transform.localScale.magnitude != Vector3.one.magnitude)
                    child.transform.localScale *= mult;
                NGUITools.MakePixelPerfect(child.transform);
            }

            UISprite sprite = child.transform.gameObject.GetComponent<UISprite>();
            if (sprite != null)
            {
                // Sprites with this flag set keep their width and height.
                if (!sprite.mAllowCorrection)
                {
                    sprite.width = Mathf.RoundToInt(sprite.width * mult);
                    sprite.height = Mathf.RoundToInt(sprite.height * mult);
                }
            }

            BoxCollider cllider = child.transform.gameObject.GetComponent<BoxCollider>();
            if (cllider != null)
            {
                cllider.size *= mult;
            }

            UILabel label = child.transform.gameObject.GetComponent<UILabel>();
            if (label != null)
            {
                // Label sizes are truncated but the font size is rounded: at 1.5, width 25 becomes
                // 37 and font 14 becomes 21.
                label.width = (int)(label.width * mult);
                label.height = (int)(label.height * mult);
                label.fontSize = Mathf.RoundToInt(label.fontSize * mult);
            }
        }
    }
}
