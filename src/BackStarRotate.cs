/*
 * Spins a star without stopping once StartAnim places it on screen. StartAnim pops it from scale
 * 0.1 to 1 with an elastic iTween, and Update then pulses the scale.
 */
using UnityEngine;
using System.Collections;

public class BackStarRotate : MonoBehaviour
{
    private bool allowRotate = false;
    /// <summary>
    /// Negative, so the subtraction in Update first grows the scale.
    /// </summary>
    private float direction = -0.05f;

    public void StartAnim()
    {
        DialogsController.Instance.InitDialogToScreen(gameObject);

        transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        allowRotate = true;


        Hashtable hash = new Hashtable();
        hash.Add("scale", Vector3.one);
        hash.Add("islocal", true);
        hash.Add("time", 0.7f);
        hash.Add("easetype", iTween.EaseType.easeOutElastic);
        iTween.ScaleTo(gameObject, hash);
    }

	// Update is called once per frame
    void Update()
    {
        if (allowRotate)
        {
            transform.Rotate(0, 0, -80 * Time.deltaTime);
            transform.localScale -= Vector3.one * direction * Time.deltaTime;
            // For a uniform scale s the magnitude is s·√3, so 1.5 and 1.9 mean s ≈ 0.87 and ≈
            // 1.10.
            if (transform.localScale.magnitude < 1.5f)
            {
                direction *= -1;
            }
            if (transform.localScale.magnitude > 1.9f)
            {
                direction *= -1;
            }
        }
    }
}
