/*
 * Passes presses on the trophies icon to the tooltip manager. Each click marks the user active; a
 * click the tooltip doesn't take plays the select sound and opens the trophies dialog at once.
 */
using UnityEngine;

public class TrophiesIconManager : MonoBehaviour
{
    public CampStoryTrophiesTooltips tooltipManager;

    private void OnPress(bool isDown)
    {
        tooltipManager.OnPress(isDown, base.gameObject);
    }

    private void OnClick()
    {
        GameController.Instance.UserActive();
        if (!tooltipManager.OnClick())
        {
            SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);
            TrophiesDialog dialog = DialogsController.Instance.GetDialog("TrophiesDialog") as TrophiesDialog;
            DialogsController.Instance.ShowImmediately(dialog.gameObject);
        }
    }
}
