// Stand-in for the Etcetera Android plug-in: the e-mail composer and the review prompt only
// record what they were asked (no mail is sent, no store opens).
using UnityEngine;

public static class EtceteraAndroid
{
	public static string lastEmailTo, lastEmailSubject, lastEmailBody;
	public static bool lastEmailIsHTML;
	public static bool reviewAsked;
	public static string reviewTitle, reviewMessage;

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		lastEmailTo = toAddress;
		lastEmailSubject = subject;
		lastEmailBody = text;
		lastEmailIsHTML = isHTML;
		Debug.Log("[EtceteraAndroid] e-mail to " + toAddress + ": " + subject + "\n" + text);
	}

	public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
	{
		reviewAsked = true;
		reviewTitle = title;
		reviewMessage = message;
		Debug.Log("[EtceteraAndroid] review asked: " + title + " - " + message);
	}
}
