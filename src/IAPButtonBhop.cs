using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// A re-usable component for wiring up UnityEvents
// with a Purchase Button and Purchaser.
public class IAPButtonBhop : MonoBehaviour
{

	// The ID of the product this button sells
	public string id;

	// A UnityEvent that triggers if the purchase succeeds
	public UnityEvent onSuccess;

	// A UnityEvent that triggers if the purchase fails
	public UnityEvent onError;
	
	// Title text label (Optional)
	public Text title;

	// Cost text label (Optional)
	public Text cost;

	// Cache a reference to the attached Button
	Button _button;

	// Fetch the Button attached to this GameObject
	Button m_Button {
		get {
			// Unity's null check also treats a destroyed Button as null, so the lookup reruns.
			// Without a Button attached this stays null and Start throws.
			if(_button == null)
				_button = GetComponent<Button>();
			return _button;
		}
	}

	/// <summary>
	/// RemoveAllListeners drops only script-added listeners, so onClick entries set in the
	/// Inspector still fire with the purchase.
	/// </summary>
	void Start()
	{

		// Register this button with the shop manager
		shopManager.RegisterButton(this);

		// Ensure that any existing Button listeners are
		// cleared to avoid double-send.
		m_Button.onClick.RemoveAllListeners();

		// Initiate the purchase when the button is clicked
		m_Button.onClick.AddListener(delegate {
				shopManager.DoPurchase(this);
				});
	}
}
