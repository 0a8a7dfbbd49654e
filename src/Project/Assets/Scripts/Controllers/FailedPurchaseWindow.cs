using UnityEngine;

public class FailedPurchaseWindow : WindowWithClose
{
	[SerializeField]
	private TextMeshController _message;

	[SerializeField]
	private tk2dUIItem _okButton;

	// Shows why the receipt of a paid purchase was not accepted: no answer from the check server, a purchase already used, or a purchase not confirmed.
	public void Init(PurchaseData data)
	{
		LangElement message = LangElement.FailedPurchaseWindowMessage1;
		if (data.CheckResult != null)
		{
			switch (data.CheckResult.GetCode())
			{
			case PaymentCheckResultCode.Timeout:
			case PaymentCheckResultCode.HttpError:
				message = LangElement.FailedPurchaseWindowMessage2;
				break;
			case PaymentCheckResultCode.ConsumptionStateError:
				message = LangElement.FailedPurchaseWindowMessage3;
				break;
			}
		}
		_message.SetText(LangManager.GetText(message));
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_okButton.OnClickUIItem += OnOkButtonPressed;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		_okButton.OnClickUIItem -= OnOkButtonPressed;
	}

	private void OnOkButtonPressed(tk2dUIItem obj)
	{
		CloseWithEvent();
	}
}
