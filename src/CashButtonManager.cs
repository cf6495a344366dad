using UnityEngine;
using System.Collections;

/// <summary>
/// This class for handling animation and user input for
/// coins area
/// </summary>
public class CashButtonManager : MonoBehaviour 
{
	public UILabel label;

	/// <summary>
	/// This value uses for animation
	/// </summary>
	private int _counter;

	/// <summary>
	/// Is this button is in operation of changing balance value
	/// </summary>
	private bool inAnimation;

	/// <summary>
	/// Gets or sets the counter.
	/// </summary>
	/// <value>
	/// The counter.
	/// </value>
	public int Counter
	{
		get
		{
			return _counter;
		}
		
		set
		{
			// Setting the same value does nothing. Any other value starts a coroutine that clamps
			// negatives to 0.
			if (value != _counter)
			{
				StartCoroutine(UpdateCountTo(value));
			}
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		GameController.Instance.cashButton = this;

		StartCoroutine(Init());
		NGUITools.MakePixelPerfect(label.transform);
	}

	/// <summary>
	/// Inits button
	/// needed to fix coins counter start delay
	/// </summary>
	/// <returns>
	/// The init.
	/// </returns>
	private IEnumerator Init()
	{
		// The cash value is read after a short delay, so UserController has time to load its data.
		yield return new WaitForSeconds(0.01f);
		Counter = UserController.Instance.Cash;
	}

	/// <summary>
	/// Updates counter
	/// </summary>
	/// <returns>
	/// The count to.
	/// </returns>
	/// <param name='newValue'>
	/// New value.
	/// </param>
	private IEnumerator UpdateCountTo(int newValue)
	{
		if(newValue < 0)
		{
			newValue = 0;
		}

		// Pending updates wait until one frame is free. The update itself finishes within the same
		// frame.
		while (inAnimation)
		{
			yield return new WaitForEndOfFrame();
		}
		inAnimation = true;
		
		_counter = newValue;
		label.text = _counter.ToString();
		inAnimation = false;
	}

	/// <summary>
	/// handling click on cash button
	/// </summary>
	private void OnClick()
	{
		if (DialogsController.Instance.OpenedDialogs > 0)
		{
			return;
		}
		
		BuyExtraDialog dialog = DialogsController.Instance.GetDialog("BuyExtraDialog") as BuyExtraDialog;
		dialog.buyType = "cash";
		DialogsController.Instance.Show(dialog.gameObject);
	}
}
