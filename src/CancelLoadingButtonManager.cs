/*
 * Clears the loader's extra text and hides the loading screen when clicked.
 */
using UnityEngine;

public class CancelLoadingButtonManager : MonoBehaviour
{
	public LoaderManager lm;

	private void OnClick()
	{
		lm.additionalInfo = "";
		DialogsController.Instance.HideLoading();
	}
}
