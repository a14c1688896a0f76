/*
 * Asks the player to rate the game. The answer goes to Rater, which records it and opens the store
 * page for a good rating.
 */
public class RaterWindow : Window, IEscapeBackable
{
	void OnEnable()
	{
		EscapeButtonHandler.Register(this);
	}

	void OnDisable()
	{
		EscapeButtonHandler.Deregister(this);
	}

	public void EscapeButtonAction()
	{
		LaterAction();
	}

	void HighAction()
	{
		Hide();
		Rater.Instance.HighAction();
	}

	void LowAction()
	{
		Hide();
		Rater.Instance.LowAction();
	}

	void LaterAction()
	{
		Hide();
		Rater.Instance.NoAction();
	}
}
