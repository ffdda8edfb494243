// Stands in for the Google Play billing helper: it verifies no purchase, so every payment stays unpaid.
public class GooglePlayPaymentHelper
{
	static GooglePlayPaymentHelper instance;

	public static GooglePlayPaymentHelper Instance
	{
		get
		{
			if (instance == null)
				instance = new GooglePlayPaymentHelper();
			return instance;
		}
	}

	public void VerifyPayment(string rawJson)
	{
	}

	public void GetQueryVerify(string rawJson)
	{
	}

	public void PaymentVerified(string token)
	{
	}

	public void VerifyLastPayment()
	{
	}
}
