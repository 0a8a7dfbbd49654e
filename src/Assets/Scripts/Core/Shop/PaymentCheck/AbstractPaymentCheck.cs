/*
 * Base for payment checkers: subclasses set up in Init, verify in CheckPayment, and report each
 * result through the protected helper.
 */
using UnityEngine;
using System;

public abstract class AbstractPaymentCheck : MonoBehaviour {

	public abstract void Init ();

	public abstract void CheckPayment (IPaymentCheckItem data);

	public event Action<IPaymentCheckResult> OnPaymentCheckFinished;

	protected void FireOnPaymentCheckFinishedEvent (IPaymentCheckResult result)
	{
		if (OnPaymentCheckFinished != null)
			OnPaymentCheckFinished (result);
	}
}
