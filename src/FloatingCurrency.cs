/*
 * Spawns a short-lived text popup over a target object that shows a currency gain or loss, floats
 * it upward, and then raises an earned or spent event. Show loads the prefab and passes the values
 * to InternalShow. The coroutine started from OnEnable waits on m_setup before moving, because
 * OnEnable runs during Instantiate, before InternalShow has filled in the text. Trigger is called
 * both when the animation ends and from OnDisable, and m_triggered keeps the event to one firing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FloatingCurrency : MonoBehaviour {
	[SerializeField]
	private Text m_text;
	
	/// <summary>
	/// Set last in InternalShow; animate polls it every frame, so the start position is read only
	/// after the popup has been moved onto the target.
	/// </summary>
	private bool m_setup = false;
	private bool m_isSpending = false;
	/// <summary>
	/// Guards Trigger so the event fires once, even though both animate and OnDisable call it.
	/// </summary>
	private bool m_triggered = false;
	private string m_currency = string.Empty;

	/// <summary>
	/// A null target returns before anything is spawned, so no popup or event results.
	/// </summary>
	public static void Show(string currency, int amount, bool spend, GameObject target) {
		if (target == null) {
			return;
		}


		GameObject newMessage = (GameObject)Instantiate(Resources.Load ("FloatingCurrency", typeof(GameObject)));
		if (newMessage != null) {
			FloatingCurrency floatie = newMessage.GetComponent<FloatingCurrency>();

			floatie.InternalShow(currency, amount, spend, target);
		}
	}
	
	private void InternalShow(string currency, int amount, bool spend, GameObject target) {
		transform.parent = target.transform;
		transform.position = target.transform.position;
		m_isSpending = spend;
		
		m_currency = currency;
		// Codes match case-insensitively. A code with no case keeps the prefab's own text and
		// colour, but m_currency still carries it to Trigger. Amounts above 1 take the plural
		// word, so 1 gives "+1 plank" and 5 gives "+5 planks".
		switch (currency.ToLower()) {
			case "s1":
				m_text.color = new Color(0.9f, 0.6f, 0.16f);
				m_text.text = ((spend) ? "-" : "+") + Utils.NumberFormat(amount) + " " + ((amount > 1) ? "planks" : "plank");
				break;
			case "en":
				m_text.color = new Color(0, 0.5f, 1);
				m_text.text = ((spend) ? "-" : "+") + Utils.NumberFormat(amount) + " energy";
				break;
			case "ca":
				m_text.color = Color.yellow;
				m_text.text = ((spend) ? "-" : "+") + Utils.NumberFormat(amount) + " cash";
				break;
			case "h1":
				m_text.color = Color.white;
				m_text.text = ((spend) ? "-" : "+") + Utils.NumberFormat(amount) + " " + ((amount > 1) ? "cameras" : "camera");
				break;
			case "h2":
				m_text.color = Color.white;
				m_text.text = ((spend) ? "-" : "+") + Utils.NumberFormat(amount) + " " + ((amount > 1) ? "magnets" : "magnet");
				break;
			case "h3":
				m_text.color = Color.white;
				m_text.text = ((spend) ? "-" : "+") + Utils.NumberFormat(amount) + " " + ((amount > 1) ? "x-rays" : "x-ray");
				break;
		}
		
		m_setup = true;
	}

	private IEnumerator animate() {
		while (!m_setup) {
			yield return null;
		}

		var original = transform.position;
		// The popup rises 50 world units over 2 seconds; at 1 second the lerp factor is 0.5, so it
		// sits 25 units up.
		var dest = original + new Vector3(0f, 50f, 0f);
		var started = Time.time;
		var length = 2f;
		
		while (Time.time - started <= length) {
			transform.position = Vector3.Lerp(original, dest, (Time.time - started) / length);
			yield return null;
		}
		
		Trigger();
		Destroy(gameObject);
	}
	
	private void Trigger() {
		if (m_triggered) {
			return;
		}
		m_triggered = true;
		// The earned or spent event is raised only when CanTriggerEventForCurrency returns false
		// for this code.
		if (!CurrencyDisplay.CanTriggerEventForCurrency(m_currency)) {
			if (m_isSpending) {
				EventManager.System.OnCurrencySpent(m_currency);
			} else {
				EventManager.System.OnCurrencyEarned(m_currency);
			}
		}
	}

	/// <summary>
	/// A popup disabled early still raises its currency event; after a normal finish, Destroy also
	/// triggers OnDisable, but the event is raised only once.
	/// </summary>
	void OnDisable() {
		Trigger();
		Destroy(gameObject);
	}

	void OnEnable() {
		StartCoroutine(animate());
	}
}
